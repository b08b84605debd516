// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject) and for the app's
// Android activity, whose native plugin picks media and talks to the cloud bucket. It answers as the
// plugin does: a message to the GameObject named "Main", delivered on the main thread. Written from
// the callers (CloudStorage, MediaPickingManager).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>
        /// The body is empty, so a call reaches no Java code, unlike Unity, where Call invokes the
        /// named Java method through JNI; only AppActivity overrides it here.
        /// </summary>
        public virtual void Call(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_className;

        public AndroidJavaClass(string className) { m_className = className; }

        /// <summary>
        /// Only UnityPlayer's currentActivity gives a value in this stub; every other class or
        /// field yields default(T) instead of the Java static field that Unity reads.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (m_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (T)(object)AppActivity.Current;
            return default(T);
        }
    }

    /// <summary>The app's activity and its native cloud and picker plugin.</summary>
    public class AppActivity : AndroidJavaObject
    {
        public static readonly AppActivity Current = new AppActivity();

        string m_bucket = string.Empty;
        string m_pickType;

        string BucketAddress { get { return "http://" + m_bucket + ".oss.example"; } }

        /// <summary>The user's choice in the media picker that PickMedia opened.</summary>
        public bool Pick(string path)
        {
            if (m_pickType == null) return false;
            Answer("OnPickMedia", m_pickType + "," + path);
            m_pickType = null;
            return true;
        }

        public override void Call(string methodName, params object[] args)
        {
            Console.WriteLine("(activity) " + methodName + "(" + string.Join(", ", args) + ")");
            switch (methodName)
            {
                case "SetCloudKey":
                    m_bucket = (string)args[2];
                    Answer("OnCloudStateChange", "setKeySuccess");
                    break;
                case "GetMediaUrl":
                    Answer("OnPickMediaUrl", args[0] + "," + BucketAddress);
                    break;
                case "PickMedia":
                    m_pickType = (string)args[0];
                    Console.WriteLine("(media picker open: pick PATH chooses a file)");
                    break;
                case "Save":
                    Transfer(HttpMethod.Put, (string)args[0], (string)args[1], "upload");
                    break;
                case "Load":
                    Transfer(HttpMethod.Get, (string)args[0], (string)args[1], "download");
                    break;
                case "Delete":
                    Transfer(HttpMethod.Delete, null, (string)args[0], null);
                    break;
            }
        }

        void Transfer(HttpMethod method, string localPath, string key, string state)
        {
            string url = BucketAddress + "/" + key;
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage request = new HttpRequestMessage(method, url);
                    if (method == HttpMethod.Put) request.Content = new ByteArrayContent(File.ReadAllBytes(localPath));
                    using (HttpResponseMessage response = await Engine.Http.SendAsync(request))
                    {
                        response.EnsureSuccessStatusCode();
                        if (method == HttpMethod.Get) File.WriteAllBytes(localPath, await response.Content.ReadAsByteArrayAsync());
                    }
                    if (state == null) return;
                    Answer("OnCloudStateChange", state + "Progress,1");
                    Answer("OnCloudStateChange", state + "Success");
                }
                catch (Exception e)
                {
                    Console.WriteLine("(activity) " + method + " " + url + ": " + e.Message);
                    if (state != null) Answer("OnCloudStateChange", state + "Fail,0");
                }
            });
        }

        static void Answer(string method, string arg)
        {
            Engine.Post(() =>
            {
                Console.WriteLine("(activity) answers " + method + "(" + arg + ")");
                GameObject main = GameObject.Find("Main");
                if (main) main.SendMessage(method, arg);
            });
        }
    }
}
