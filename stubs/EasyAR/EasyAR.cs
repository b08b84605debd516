// Stand-in for the EasyAR SDK (1.x Unity plugin), written from the app's callers and EasyAR's
// documentation. It can verify no licence key: InitializeEasyAR refuses every key and EasyBuild starts
// no camera, so no code is ever scanned and no target is ever found by a camera frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The scanner's and targets' events are raised only by the camera, which never starts here.
#pragma warning disable CS0067

namespace EasyAR
{
    public enum StorageType { App, Assets, Absolute }

    public class ARBuilder
    {
        public static readonly ARBuilder Instance = new ARBuilder();
        bool m_initialized;

        public bool InitializeEasyAR(string key)
        {
            Debug.LogError("EasyAR: the key is not valid; EasyAR is not initialized.");
            m_initialized = false;
            return m_initialized;
        }

        public bool EasyBuild()
        {
            if (!m_initialized) Debug.Log("EasyAR: not initialized, no camera started.");
            return m_initialized;
        }
    }

    public class AugmenterBaseBehaviour : MonoBehaviour { }
    public class CameraDeviceBaseBehaviour : MonoBehaviour { }
    public class RealityPlaneBaseBehaviour : MonoBehaviour { }
    public class RenderCameraBaseBehaviour : MonoBehaviour { }

    public class BarCodeScannerBaseBehaviour : MonoBehaviour
    {
        public bool EnableOnStart;
        /// <summary>Raised when the camera reads a code; without a camera, never.</summary>
        public event Action<BarCodeScannerBaseBehaviour, string> BarCodeUpdate;
    }

    public class TrackerBaseBehaviour : MonoBehaviour
    {
        readonly List<ImageTargetBaseBehaviour> m_loaded = new List<ImageTargetBaseBehaviour>();
        public List<ImageTargetBaseBehaviour> LoadedTargetBehaviours { get { return m_loaded; } }
    }

    public class ImageTargetBaseBehaviour : MonoBehaviour
    {
        public string Name;
        public string Path;
        public Vector2 Size;
        public StorageType Storage;
        readonly List<TrackerBaseBehaviour> m_binds = new List<TrackerBaseBehaviour>();
        readonly List<TrackerBaseBehaviour> m_loaders = new List<TrackerBaseBehaviour>();

        /// <summary>Raised by the tracker when a camera frame finds or loses the target.</summary>
        public event Action<ImageTargetBaseBehaviour> TargetFound;
        public event Action<ImageTargetBaseBehaviour> TargetLost;

        public void LoadIntoTrackerBehaviour(TrackerBaseBehaviour tracker)
        {
            if (tracker == null || tracker.LoadedTargetBehaviours.Contains(this)) return;
            tracker.LoadedTargetBehaviours.Add(this);
            m_loaders.Add(tracker);
        }

        public void Bind(TrackerBaseBehaviour tracker)
        {
            if (tracker == null) return;
            m_binds.Add(tracker);
            if (Path != null) LoadIntoTrackerBehaviour(tracker);
        }

        public void UnBind(TrackerBaseBehaviour tracker) { m_binds.Remove(tracker); }

        public void UnloadFromAllTrackers()
        {
            foreach (TrackerBaseBehaviour t in m_loaders) t.LoadedTargetBehaviours.Remove(this);
            m_loaders.Clear();
        }

        public bool SetupWithImage(string path, StorageType storageType, string targetname, Vector2 size)
        {
            Path = path;
            Storage = storageType;
            Name = targetname;
            Size = size;
            foreach (TrackerBaseBehaviour t in m_binds) LoadIntoTrackerBehaviour(t);
            return true;
        }
    }

    public class VideoPlayerBaseBehaviour : MonoBehaviour
    {
        public StorageType Storage;
        public string Path;
        public bool EnableAutoPlay;
        public bool EnableLoop;
        bool m_playing;
        bool m_ready;

        public event EventHandler VideoReadyEvent;
        public event EventHandler VideoErrorEvent;

        public bool IsPlaying { get { return m_playing; } }
        public bool IsReady { get { return m_ready; } }

        /// <summary>Fetches the file at Path, then raises the ready or the error event.</summary>
        public void Open()
        {
            m_ready = false;
            StartCoroutine(_Open());
        }

        IEnumerator _Open()
        {
            string url = Storage == StorageType.Absolute && !Path.Contains("://") ? "file:///" + Path : Path;
            WWW www = new WWW(url);
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("Video open failed: " + www.error + ", " + Path);
                VideoErrorEvent?.Invoke(this, EventArgs.Empty);
                yield break;
            }
            m_ready = true;
            VideoReadyEvent?.Invoke(this, EventArgs.Empty);
            if (EnableAutoPlay) Play();
        }

        public bool Play() { m_playing = m_ready; return m_playing; }
        public bool Pause() { m_playing = false; return true; }
        public void Close() { m_playing = false; m_ready = false; StopAllCoroutines(); }
    }
}
