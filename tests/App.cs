// Test helper: runs the app as the player does (its scene, frames and commands) against the server
// stand-in on loopback, which the app's HttpClient reaches through http_proxy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every field is static and shared by all tests, which is why test parallelization is turned off
/// for the assembly. StartServer has to run before Api or Http, and Start and NewUser both call it
/// for you.
/// </summary>
public static class App
{
    /// <summary>
    /// The running server process. It is null before the first StartServer and after StopServer,
    /// and StartServer uses that null to decide whether to launch one.
    /// </summary>
    static Process s_server;
    static string s_serverDir;
    /// <summary>
    /// The port is picked only once and then kept. A server that is stopped and started again
    /// listens on the port that http_proxy already names.
    /// </summary>
    static int s_port;
    static HttpClient s_http;
    /// <summary>
    /// A snapshot of every settable static field in the app's assembly, taken on the first Start.
    /// Each later Start writes these values back.
    /// </summary>
    static readonly Dictionary<FieldInfo, object> s_statics = new Dictionary<FieldInfo, object>();
    /// <summary>
    /// Holds what went to Console since the last Start. Every read, write and clear locks it.
    /// </summary>
    static readonly StringBuilder s_log = new StringBuilder();
    /// <summary>
    /// A counter that keeps every name from NewUser different within this process.
    /// </summary>
    static int s_users;

    public static string Data;

    /// <summary>
    /// Copies each character or string into s_log and then passes it on to the wrapped writer. Log
    /// sees the app's output, and the output still reaches the test console.
    /// </summary>
    class Tee : TextWriter
    {
        readonly TextWriter m_out;
        public Tee(TextWriter o) { m_out = o; }
        public override Encoding Encoding { get { return Encoding.UTF8; } }
        public override void Write(char c) { lock (s_log) s_log.Append(c); m_out.Write(c); }
        public override void Write(string s) { lock (s_log) s_log.Append(s); m_out.Write(s); }
    }

    /// <summary>What the app printed since its start.</summary>
    public static string Log { get { lock (s_log) return s_log.ToString(); } }

    /// <summary>
    /// Returns at once while a server is running. The proxy, console and client setup happens only
    /// on the first call, when s_port is still zero.
    /// </summary>
    public static void StartServer()
    {
        if (s_server != null) return;
        if (s_port == 0)
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped right
            // away so the server can bind that port.
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start(); s_port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            s_serverDir = NewDir();
            // With http_proxy set in this process, the app's HttpClient sends every request, even
            // for hosts such as arlivephoto.oss.example, to the local server. Clearing no_proxy
            // leaves no host that skips it.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + s_port);
            Environment.SetEnvironmentVariable("no_proxy", null);
            // This runs once, so the console is never wrapped in a second Tee that would log each
            // write twice.
            Console.SetOut(new Tee(Console.Out));
            // The test client names the proxy explicitly, so Api and Http reach the same server
            // the app does.
            s_http = new HttpClient(new HttpClientHandler { Proxy = new System.Net.WebProxy("http://127.0.0.1:" + s_port), UseProxy = true });
        }
        // Walks up from the test binaries to the folder that holds AlbumApp.slnx. That folder is
        // the working directory, so the relative server dll path resolves.
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "AlbumApp.slnx"))) dir = Path.GetDirectoryName(dir);
        // The server build comes from the same configuration as the tests, chosen by whether the
        // test path contains /Release/.
        string config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
        ProcessStartInfo psi = new ProcessStartInfo("dotnet", "stubs/AlbumServer/bin/" + config + "/net10.0/AlbumServer.dll --port " + s_port + " --data " + s_serverDir)
        { WorkingDirectory = dir, RedirectStandardOutput = true, UseShellExecute = false };
        // The child process does not inherit the proxy variable that this process just set.
        psi.Environment.Remove("http_proxy");
        s_server = Process.Start(psi);
        string line;
        // Blocks until the server prints a line containing "listening", or until its output ends.
        // Requests then don't race its startup.
        while ((line = s_server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
        // The handler is added on every start. Extra calls are harmless because StopServer returns
        // once s_server is null.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
    }

    public static void StopServer()
    {
        if (s_server == null) return;
        try { s_server.Kill(); s_server.WaitForExit(); } catch (Exception) { }
        s_server = null;
    }

    public static string NewDir()
    {
        // A GUID in "N" format is 32 hex digits, so every call makes a fresh, empty folder.
        string d = Path.Combine(Path.GetTempPath(), "album-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    /// <summary>A new start of the app, as a new process would be, on its own data folder unless one is given.</summary>
    public static void Start(string data = null)
    {
        StartServer();
        Assembly app = typeof(Main).Assembly;
        // The snapshot is taken only once, before the app has run, so it holds the fields' first
        // values. Constants and readonly fields are skipped because they can't be set. Generic
        // type definitions are skipped because their statics can't be read without type arguments.
        if (s_statics.Count == 0)
            foreach (Type t in app.GetTypes())
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && !t.IsGenericTypeDefinition) s_statics[f] = f.GetValue(null);
        foreach (KeyValuePair<FieldInfo, object> p in s_statics)
        {
            // A list in the snapshot is the same object the field held. Clearing it empties
            // whatever the previous run added, and then the reference is put back.
            if (p.Value is IList list) list.Clear();
            p.Key.SetValue(null, p.Value);
        }
        lock (s_log) s_log.Clear();
        Data = data ?? NewDir();
        // Set before Player.Start so the app reads and writes under Data. Passing an earlier
        // folder acts as a restart with saved data.
        Engine.PersistentDataPath = Data;
        Player.Start();
        // The start counts as done when the base URL contains "oss", the loading ring is hidden
        // and the navigation index is zero or more.
        Assert.True(Until(() => ConfigData.m_baseUrl.Contains("oss") && !Ring.gameObject.activeInHierarchy && Get<Navigation>().NavIndex() >= 0), "the start ends");
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) { Engine.Frame(); Thread.Sleep(1); }
    }

    /// <summary>Runs frames until the condition holds, at most about ten seconds.</summary>
    public static bool Until(Func<bool> condition)
    {
        // Up to 2000 tries with a 5 ms sleep is about ten seconds plus frame time. The condition
        // is checked once more after the loop, and a timeout returns false rather than throwing.
        for (int i = 0; i < 2000 && !condition(); i++) { Engine.Frame(); Thread.Sleep(5); }
        return condition();
    }

    /// <summary>A player command, then a frame.</summary>
    public static void Do(string command)
    {
        // Player.Run answers false for a command it can't carry out, and the command text becomes
        // the failure message.
        Assert.True(Player.Run(command), command);
        Frames(1);
    }

    public static T Get<T>() { return Scene.Main.GetComponent<T>(); }
    public static UnityEngine.UI.Image Ring { get { return Get<Loading>().m_image; } }
    /// <summary>
    /// GameObject.Find finds only active objects, so a hidden panel counts as not shown.
    /// </summary>
    public static bool Shown(string path) { return GameObject.Find(path) != null; }
    public static string Text(string path) { return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text; }

    /// <summary>A request straight to the server stand-in, for what no job of the app sends.</summary>
    public static string Api(string action, string form)
    {
        StringContent content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
        // Blocks on the result. The URL is NetData.m_url plus the action, the same base the app
        // uses.
        return s_http.PostAsync(NetData.m_url + action, content).Result.Content.ReadAsStringAsync().Result;
    }

    public static HttpResponseMessage Http(HttpMethod method, string url, byte[] body = null)
    {
        HttpRequestMessage r = new HttpRequestMessage(method, url);
        if (body != null) r.Content = new ByteArrayContent(body);
        // The response comes back whatever its status, and callers check StatusCode themselves.
        return s_http.SendAsync(r).Result;
    }

    /// <summary>A new user on the server; answers its id.</summary>
    public static string NewUser(out string name, string password = "123456")
    {
        StartServer();
        // For example user4321x1, then user4321x2: the process id and the counter keep names from
        // clashing.
        name = "user" + Process.GetCurrentProcess().Id + "x" + (++s_users);
        Api("register", "username=" + name + "&email=a@b.c&password=" + password);
        // The register answer is ignored. The id is the "userid" field of the login answer's JSON.
        return LitJson.JsonMapper.ToObject(Api("login", "username=" + name + "&password=" + password))["userid"].ToString();
    }

    /// <summary>Logs in through the login panel.</summary>
    public static void Login(string name, string password = "123456")
    {
        Do("type UserLogin.m_inputName " + name);
        Do("type UserLogin.m_inputPsw " + password);
        Do("tap UserLogin.StartLogin");
        Assert.True(Until(() => NetData.m_isLogin && Get<UserHome>().m_btnQuit.activeSelf), "logged in");
    }

    /// <summary>A new logged-in user on a new start, with the album list shown.</summary>
    public static string StartLoggedIn()
    {
        string name;
        string id = NewUser(out name);
        Start();
        Login(name);
        Do("tap Navigation.Navigate 0");
        // Waits for a logged "_NetAccess: [" line and a hidden ring, then runs two more frames.
        Assert.True(Until(() => Log.Contains("_NetAccess: [") && !Ring.gameObject.activeInHierarchy));
        Frames(2);
        return id;
    }

    public static byte[] Image(int width, int height)
    {
        Texture2D tex = new Texture2D(width, height);
        Color[] pixels = tex.GetPixels(0);
        // The red channel rises with the column: at width 4 the columns get 0, 0.25, 0.5 and 0.75.
        // Green and blue stay fixed, which lets scaling checks compare the left and right sides.
        for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color((i % width) / (float)width, 0.5f, 0.2f, 1f);
        tex.SetPixels(pixels, 0);
        return tex.EncodeToJPG();
    }

    public static string SaveFile(string name, byte[] bytes)
    {
        // Each file goes into its own new folder, so repeated names such as photo.jpg never
        // overwrite each other.
        string path = Path.Combine(NewDir(), name);
        System.IO.File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>Makes an album through the new-album panel; answers its id.</summary>
    public static string NewAlbum(string name)
    {
        Do("tap Navigation.MenuVisible");
        Do("tap Navigation.OnMenuSelect 0");
        Do("type AlbumManager.m_inputAlbumName " + name);
        // The count is taken before the tap so the wait can see it grow. The new album is expected
        // at index 0.
        int count = AlbumCount();
        Do("tap AlbumManager.NewAlbum");
        Assert.True(Until(() => AlbumCount() > count));
        return Albums()[0].m_albumCateId;
    }

    public static AlbumsCollection Collection
    {
        // Reads a private field through reflection. It can be null before any list has loaded, and
        // AlbumCount treats null as zero.
        get { return (AlbumsCollection)typeof(AlbumManager).GetField("m_albumCollection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Get<AlbumManager>()); }
    }

    public static List<Album> Albums() { return Collection.AlbumList(); }
    static int AlbumCount() { return Collection == null ? 0 : Albums().Count; }

    /// <summary>A new item through the picker and the cloud; toggles as "mode pose ratio auth", e.g. "1 1 1 0".</summary>
    public static void Upload(int width, int height, string toggles = "1 1 1 0", string title = "")
    {
        Do("tap Navigation.OnMenuSelect 1");
        Do("tap UploadPhotoManager.PickMedia 1");
        Do("pick " + SaveFile("photo.jpg", Image(width, height)));
        Assert.True(Until(() => Get<UploadPhotoManager>().m_txtPercent1.text == "上传完毕。"), "photo uploaded");
        Do("tap UploadPhotoManager.PickMedia 2");
        Do("pick " + SaveFile("video.mp4", new byte[] { 0, 0, 0, 24, 102, 116, 121, 112 }));
        Assert.True(Until(() => Get<UploadPhotoManager>().m_txtPercent2.text == "上传完毕。"), "video uploaded");
        if (title.Length > 0) Do("type UploadPhotoManager.m_txtTitle " + title);
        SetToggles(toggles);
        Do("tap UploadPhotoManager.SubmitPhotoInfo");
        Assert.True(Until(() => Get<Navigation>().NavIndex() == 0 && !Ring.gameObject.activeInHierarchy), "back at the album list");
    }

    public static void SetToggles(string toggles)
    {
        // The first three numbers are 1-based positions of the toggle to turn on in each array,
        // and the fourth is 1 for auth on.
        string[] c = toggles.Split(' ');
        string[] arrays = { "m_modeArr", "m_poseArr", "m_ratioArr" };
        int[] sizes = { 2, 2, 4 };
        for (int a = 0; a < 3; a++)
            for (int i = 0; i < sizes[a]; i++)
                Do("toggle UploadPhotoManager." + arrays[a] + "[" + i + "] " + (i + 1 == int.Parse(c[a]) ? "on" : "off"));
        Do("toggle UploadPhotoManager.m_toggleAuth " + (c[3] == "1" ? "on" : "off"));
    }

    public static string ServerPhotos(string userid, string checkSign = "0")
    {
        // Always asks for the first 100 photos, with order 1.
        return Api("get_photo_list", "userid=" + userid + "&start=0&length=100&order=1&check_sign=" + checkSign);
    }
}
