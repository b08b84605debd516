// Stand-in for the Unity player's loop: the frame (queued main-thread messages, Start, Update,
// coroutines, end of frame, destroys), message dispatch, cloning and the settings that the player
// and the tests give. Written from Unity's documented order of execution.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal object m_wait;
        internal int m_yieldFrame;
        internal float m_resumeTime;
        internal bool m_done;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> s_mainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        internal static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysPending = new HashSet<KeyCode>();
        static HttpClient s_http;

        public static int FrameCount { get; private set; }
        /// <summary>
        /// Each frame advances Time.time by this fixed 1/30 s, whereas in Unity Time.deltaTime is
        /// the measured length of the previous frame.
        /// </summary>
        public const float DeltaTime = 1f / 30f;
        public static bool QuitRequested { get; internal set; }
        public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "album-app");
        public static string LoadedLevelName = string.Empty;

        /// <summary>One HttpClient for the app; it takes http_proxy from the environment.</summary>
        public static HttpClient Http
        {
            get { lock (s_mainThread) return s_http ?? (s_http = new HttpClient()); }
        }

        /// <summary>Forgets the scene and the state of a run, as a new start of the app.</summary>
        public static void Reset()
        {
            s_objects.Clear(); s_destroyQueue.Clear(); s_coroutines.Clear(); s_prefabs.Clear();
            s_keysUp.Clear(); s_keysPending.Clear();
            while (s_mainThread.TryDequeue(out _)) { }
            QuitRequested = false;
            Time.time = 0;
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = false;
            PlayerPrefs.s_values = null;
        }

        /// <summary>Keeps a prefab out of the scene; with a name, Resources.Load finds it.</summary>
        public static GameObject MakePrefab(GameObject go, string resourceName = null)
        {
            go.m_isAsset = true;
            if (resourceName != null) s_prefabs[resourceName] = go;
            return go;
        }

        internal static GameObject FindPrefab(string name)
        {
            GameObject go;
            return s_prefabs.TryGetValue(name, out go) ? go : null;
        }

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) { s_mainThread.Enqueue(action); }

        /// <summary>The key was released: Input.GetKeyUp sees it during the next frame.</summary>
        public static void KeyUp(KeyCode key) { s_keysPending.Add(key); }

        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_objects) if (go.InScene) list.Add(go);
            return list;
        }

        /// <summary>The scene's objects that have no parent, in the order they were made.</summary>
        public static List<GameObject> SceneRoots()
        {
            List<GameObject> list = SceneObjects();
            list.RemoveAll(go => go.transform.parent != null);
            return list;
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.enabled && !mb.m_destroyed) list.Add(mb);
            return list;
        }

        /// <summary>
        /// A frame here calls only Start and Update on behaviours, while Unity also calls
        /// FixedUpdate, LateUpdate and other per-frame messages that this loop does not call.
        /// </summary>
        public static void Frame()
        {
            FrameCount++;
            Time.time += DeltaTime;
            s_keysUp.Clear();
            s_keysUp.UnionWith(s_keysPending);
            s_keysPending.Clear();
            Action action;
            while (s_mainThread.TryDequeue(out action)) Guard(action);

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.m_started = true;
                CallLifecycle(mb, "Start");
            }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_started && mb.enabled && mb.gameObject.activeInHierarchy) CallLifecycle(mb, "Update");

            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_wait is WaitForEndOfFrame) continue;
                if (Ready(co)) Step(co);
            }
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && co.m_wait is WaitForEndOfFrame) Step(co);
            s_coroutines.RemoveAll(c => c.m_done);

            ProcessDestroys();
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_wait;
            if (w is WaitForSeconds) return Time.time >= co.m_resumeTime;
            if (w is WWW www) return www.isDone;
            if (w is Coroutine other) return other.m_done;
            return FrameCount > co.m_yieldFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.m_routine.MoveNext()) { co.m_done = true; return; }
            }
            catch (Exception e)
            {
                co.m_done = true;
                PrintException(e);
                return;
            }
            co.m_wait = co.m_routine.Current;
            co.m_yieldFrame = FrameCount;
            if (co.m_wait is WaitForSeconds ws) co.m_resumeTime = Time.time + ws.m_seconds;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_coroutines)
                if (co.m_owner == (object)owner && (methodName == null || co.m_methodName == methodName)) co.m_done = true;
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine co in s_coroutines)
                if (!co.m_owner.gameObject.activeInHierarchy) co.m_done = true;
        }

        /// <summary>
        /// Waking calls Awake alone. Unity follows Awake with OnEnable for an enabled behaviour,
        /// but this stub's lifecycle calls no OnEnable or OnDisable, not even from SetActive.
        /// </summary>
        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.m_awoken) return;
            mb.m_awoken = true;
            CallLifecycle(mb, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy || !go.InScene) return;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb) Awake(mb);
            foreach (Transform child in go.m_transform.m_children.ToArray())
                if (child.gameObject.m_active) AwakeTree(child.gameObject);
        }

        static void CallLifecycle(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { PrintException(e.InnerException); }
        }

        /// <summary>A method of this name, public or not, declared on the type or a base type.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (paramCount < 0 || m.GetParameters().Length == paramCount)) return m;
            return null;
        }

        internal static void Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            int received = 0;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo target = null;
                object[] args = null;
                for (Type t = c.GetType(); t != null && target == null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != methodName) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        {
                            target = m; args = new object[] { value }; break;
                        }
                        if (ps.Length == 0 && target == null) { target = m; args = null; }
                    }
                }
                if (target == null) continue;
                received++;
                try { target.Invoke(c, args); }
                catch (TargetInvocationException e) { PrintException(e.InnerException); }
            }
            if (received == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Exceptions from callbacks, coroutines and posted actions are written to standard output
        /// here, whereas Unity reports them in its own log.
        /// </summary>
        public static void PrintException(Exception e)
        {
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { PrintException(e); }
        }

        internal static void SendToAll(string methodName)
        {
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy) Send(go, methodName, null, false, SendMessageOptions.DontRequireReceiver);
        }

        static void ProcessDestroys()
        {
            Object[] queue = s_destroyQueue.ToArray();
            s_destroyQueue.Clear();
            foreach (Object o in queue)
            {
                // A Transform given to Destroy falls to the last branch: it is only flagged
                // destroyed and stays the object's transform. Unity refuses to destroy a Transform
                // and logs an error.
                if (o is GameObject go) DestroyTree(go, true);
                else if (o is Component c && !(c is Transform))
                {
                    c.m_destroyed = true;
                    c.gameObject.m_components.Remove(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                }
                else o.m_destroyed = true;
            }
        }

        /// <summary>
        /// Destroyed behaviours get no OnDestroy call here, while Unity calls OnDestroy on the
        /// behaviours of a destroyed object that was once active.
        /// </summary>
        static void DestroyTree(GameObject go, bool detach)
        {
            foreach (Transform child in go.m_transform.m_children.ToArray()) DestroyTree(child.gameObject, false);
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
            }
            go.m_destroyed = true;
            if (detach && go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
            s_objects.Remove(go);
        }

        /// <summary>Deep clone of a GameObject; fields that pointed inside the original now point at the clone's parts.</summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            AwakeTree(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.m_active = source.m_active;
            if (source.m_transform is RectTransform) go.AddComponent<RectTransform>();
            Transform st = source.m_transform, t = go.m_transform;
            t.position = st.position; t.localPosition = st.localPosition; t.rotation = st.rotation;
            t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform srt) ((RectTransform)t).sizeDelta = srt.sizeDelta;
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.m_components)
            {
                if (c is Transform) continue;
                Component cc = c.CloneShallow();
                cc.m_gameObject = go;
                if (cc is MonoBehaviour mb) { mb.m_awoken = false; mb.m_started = false; }
                cc.OnCloned();
                go.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st.m_children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.m_transform.m_parent = t;
                t.m_children.Add(cc.m_transform);
            }
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    Object o = v as Object;
                    if (!ReferenceEquals(o, null) && map.ContainsKey(o)) f.SetValue(c, map[o]);
                    else if (v is Object[] arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array copy = Array.CreateInstance(f.FieldType.GetElementType(), arr.Length);
                        for (int i = 0; i < arr.Length; i++)
                            copy.SetValue(!ReferenceEquals(arr[i], null) && map.ContainsKey(arr[i]) ? map[arr[i]] : arr[i], i);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        internal static void Quit()
        {
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
