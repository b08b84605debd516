/*
 * Shows a video on a tracked image: the found and lost events create the video plane on first
 * sight, then play, pause and hide the loading indicator, while m_found, m_player and m_fullScreen
 * carry the state between them and DoubleClick. The player is opened once per load and kept
 * through loss and return; UnLoadVideo tears it down so the next sighting opens it again. AutoPlay
 * is the one hook the manual subclass overrides, and it decides both whether the player starts on
 * open and whether a return resumes it.
 */
using UnityEngine;
using EasyAR;

namespace EasyARSample
{
    /// <summary>
    /// An image target made at run time by Main.CreateImageTargets. When it is found, a child video
    /// plane opens the video, sized by m_ratio and laid flat (pose 1) or upright (pose 2), and plays
    /// at once; a double click takes the video to full screen in front of the UI camera and back.
    /// </summary>
    public class ImageTarget_DynamicLoad_AutoPlay : ImageTargetBehaviour, IPlayable
    {
        /// <summary>
        /// Absolute file path of the video, handed to the player as is.
        /// </summary>
        public string video;
        /// <summary>
        /// Video height over width; the plane's depth is its width times this.
        /// </summary>
        public float m_ratio = 1f;
        public int m_pose = 1;
        public InputController m_ctrl;
        public GameObject m_Loading;
        public Main m_main;
        public Camera m_camera;
        public GameObject m_ARCamera;

        /// <summary>
        /// Null until the first found event, and again after UnLoadVideo.
        /// </summary>
        protected VideoPlayerBehaviour m_player;
        protected bool m_found;
        bool m_fullScreen;

        protected virtual bool AutoPlay { get { return true; } }

        protected virtual void Awake()
        {
            // The handlers are hooked in Awake, before any tracking event can arrive.
            TargetFound += OnTargetFound;
            TargetLost += OnTargetLost;
        }

        void OnTargetFound(ImageTargetBaseBehaviour behaviour)
        {
            m_found = true;
            if (m_player == null)
            {
                LoadVideo();
            }
            else if (AutoPlay)
            {
                m_player.Play();
            }
            m_ctrl.VisibleFullScreenToggle(true);
        }

        void OnTargetLost(ImageTargetBaseBehaviour behaviour)
        {
            m_found = false;
            if (m_player != null)
            {
                m_player.Pause();
            }
            // Loss also hides the loading indicator, even while the video is still opening.
            m_Loading.SetActive(false);
            m_ctrl.VisibleFullScreenToggle(false);
        }

        void LoadVideo()
        {
            GameObject obj = new GameObject("Video");
            obj.transform.SetParent(transform);
            PlaceOnTarget(obj.transform);
            m_player = obj.AddComponent<VideoPlayerBehaviour>();
            m_player.Storage = StorageType.Absolute;
            m_player.Path = video;
            m_player.EnableAutoPlay = AutoPlay;
            m_player.EnableLoop = true;
            m_player.VideoReadyEvent += OnVideoReady;
            // The error event uses the same handler, so the indicator is hidden on failure too.
            m_player.VideoErrorEvent += OnVideoReady;
            m_Loading.SetActive(true);
            m_player.Open();
        }

        void OnVideoReady(object sender, System.EventArgs e)
        {
            m_Loading.SetActive(false);
        }

        void PlaceOnTarget(Transform t)
        {
            float width = ConfigData.m_videoWidth;
            // With a width of 1 and a ratio of 0.75 the scale is (1, 1, 0.75); upright, the plane
            // turns -90 degrees about x and rises by half its depth, 0.375.
            t.localScale = new Vector3(width, 1f, width * m_ratio);
            if (m_pose == 2)
            {
                t.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                t.localPosition = new Vector3(0f, width * m_ratio / 2f, 0f);
            }
            else
            {
                t.localRotation = Quaternion.identity;
                t.localPosition = Vector3.zero;
            }
        }

        public void DoubleClick(Transform parent)
        {
            // Full screen can always be left, but entered only while the target is seen.
            if (m_player == null || (!m_found && !m_fullScreen))
            {
                return;
            }
            m_fullScreen = !m_fullScreen;
            if (m_fullScreen)
            {
                // The holder goes one unit along world z from the UI camera.
                parent.position = m_camera.transform.position + new Vector3(0f, 0f, 1f);
                m_player.transform.SetParent(parent);
                m_player.transform.localPosition = Vector3.zero;
                m_player.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                FitScreen();
                m_ARCamera.SetActive(false);
                m_camera.gameObject.SetActive(true);
                m_main.m_nav.NavigationGUIVisible(false);
            }
            else
            {
                m_player.transform.SetParent(transform);
                PlaceOnTarget(m_player.transform);
                m_main.m_nav.NavigationGUIVisible(true);
                // Leaving restores the GUI and hands the camera choice to Main.SwitchCamera
                // instead of reactivating ARCamera here.
                m_main.SwitchCamera();
            }
        }

        public void OnScreenOrientationChange()
        {
            if (m_fullScreen)
            {
                FitScreen();
            }
        }

        /// <summary>The largest size of the video's shape that fits the screen's shape.</summary>
        void FitScreen()
        {
            float screenRatio = (float)Screen.height / Screen.width;
            // The screen ratio is height over width: at 1080 wide and 1920 high it is about 1.78,
            // so a 2.0 video gets width 0.89 and depth 1.78, filling the height, while a 0.75
            // video keeps width 1.
            float width = m_ratio > screenRatio ? screenRatio / m_ratio : 1f;
            m_player.transform.localScale = new Vector3(width, 1f, width * m_ratio);
        }

        public void UnLoadVideo()
        {
            if (m_player == null)
            {
                return;
            }
            if (m_found)
            {
                // A seen target first goes through the lost path, which pauses the player and
                // hides the indicator and the full-screen toggle.
                OnTargetLost(this);
            }
            m_player.Close();
            Destroy(m_player.gameObject);
            m_player = null;
            // Cleared so the next video starts out of full screen.
            m_fullScreen = false;
        }
    }
}
