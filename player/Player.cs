// Stands in for the Unity player on the phone: builds the scene, runs about 30 frames a second, takes
// the user's taps and typing as commands on standard input, and prints the screen.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EasyAR;

/// <summary>
/// Drives the app from standard input: Main interleaves at most one command with each engine frame,
/// and the command helpers reach scripts by reflection through specs of the form
/// "path/Type.member", or "Type.member" for a component on Scene.Main.
/// </summary>
public static class Player
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // The loop stops one short of the end, so a trailing "--data" with no value is ignored;
        // when the flag repeats, the last value wins.
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--data") Engine.PersistentDataPath = args[i + 1];
        // Start runs before the reader thread, so the scene already exists when the first command
        // is taken.
        Start();

        BlockingCollection<string> lines = new BlockingCollection<string>();
        // ReadLine blocks on this background thread, which lets the main loop keep running frames
        // while no input arrives; IsBackground keeps the thread from holding the process open
        // after Main returns.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            // IsCompleted turns true only when adding is complete and the queue is also empty, so
            // lines already read still run after input ends.
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        while (!Engine.QuitRequested && !lines.IsCompleted)
        {
            string line;
            // TryTake does not wait, so each pass runs at most one command before its frame: three
            // queued lines take three frames, about 0.1 s.
            if (lines.TryTake(out line)) Run(line);
            Frame();
        }
        // When input ran out without a quit command, the app is still quit through
        // Application.Quit before the process exits with 0.
        if (!Engine.QuitRequested) Application.Quit();
        return 0;
    }

    /// <summary>A new start of the app: the scene loaded as "Main".</summary>
    public static void Start()
    {
        // Start is public, so each call begins from Engine.Reset; the data folder is created
        // before Scene.Build, so it exists before any script of the new scene is added.
        Engine.Reset();
        Directory.CreateDirectory(Engine.PersistentDataPath);
        Engine.LoadedLevelName = "Main";
        Scene.Build();
    }

    static void Frame()
    {
        // One engine frame, then 33 ms of sleep, which gives the roughly 30 frames a second that
        // the wait command counts on.
        Engine.Frame();
        Thread.Sleep(33);
    }

    /// <summary>Runs one command line; answers false for an unknown or failed command.</summary>
    public static bool Run(string line)
    {
        line = line.Trim();
        // Blank lines and "#" comments count as success and are not echoed.
        if (line.Length == 0 || line.StartsWith("#")) return true;
        Console.WriteLine("> " + line);
        // At most three words: the command, a target, and the remainder kept whole, so "type
        // UserLogin.m_inputName a b" types "a b"; words[0] always exists because the trimmed line
        // is not empty.
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // Everything after the command word, spaces included, for click paths and pick arguments
        // that may contain spaces.
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            // A missing word throws IndexOutOfRangeException here, which the catch turns into a
            // printed exception and false.
            switch (words[0])
            {
                case "tap": return Tap(words[1], words.Length > 2 ? words[2] : null);
                // A target with nothing after it sets the empty string.
                case "type": Field<InputField>(words[1]).text = words.Length > 2 ? words[2] : string.Empty; return true;
                // Any word other than "on" switches the toggle off.
                case "toggle": Field<Toggle>(words[1]).isOn = words[2] == "on"; return true;
                case "select": Field<Dropdown>(words[1]).value = int.Parse(words[2]); return true;
                case "click": return Click(rest);
                case "dialog": return Dialog(words[1]);
                // Only "escape" sends a key; any other key name is accepted and does nothing.
                case "key": if (words[1] == "escape") Engine.KeyUp(KeyCode.Escape); return true;
                // Fail always answers false, so the command reports failure when Pick finds no
                // open picker.
                case "pick": return AppActivity.Current.Pick(rest) || Fail("no media picker is open");
                case "wait":
                    // Seconds times 30 frames, truncated: "wait 1.5" runs 45 frames and "wait
                    // 0.02" none; InvariantCulture reads "1.5" the same under any locale, and a
                    // quit stops the count early.
                    for (int i = (int)(float.Parse(words[1], CultureInfo.InvariantCulture) * 30); i > 0 && !Engine.QuitRequested; i--) Frame();
                    return true;
                case "screen": Console.Write(Screen()); return true;
                case "quit": Application.Quit(); return true;
            }
        }
        catch (Exception e)
        {
            // Tap calls methods through MethodInfo.Invoke, which wraps their exceptions in
            // TargetInvocationException; unwrapping prints the script's own exception.
            Engine.PrintException(e is TargetInvocationException ? e.InnerException : e);
            return false;
        }
        return Fail("unknown command: " + words[0]);
    }

    /// <summary>
    /// Returns false so callers can write "ok || Fail(...)" and still report the reason.
    /// </summary>
    static bool Fail(string message)
    {
        Console.WriteLine("player: " + message);
        return false;
    }

    /// <summary>
    /// The split is at the last slash, so the path part may itself hold slashes; with no slash the
    /// object is Scene.Main, as in "UploadPhotoManager.m_ratioArr". The type test walks base types
    /// by short name, so "ImageTargetBehaviour" also matches an ImageTarget_DynamicLoad_AutoPlay,
    /// and the first match in GetComponents order wins.
    /// </summary>
    static Component FindComponent(string spec, out string member)
    {
        int slash = spec.LastIndexOf('/');
        GameObject go = slash < 0 ? Scene.Main : GameObject.Find(spec.Substring(0, slash));
        string[] parts = spec.Substring(slash + 1).Split('.');
        // parts[1] is read before the object check, so a spec without a dot throws
        // IndexOutOfRangeException.
        member = parts[1];
        if (go == null) throw new ArgumentException("no object " + spec.Substring(0, slash));
        foreach (Component c in go.GetComponents<Component>())
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                if (t.Name == parts[0]) return c;
        throw new ArgumentException("no component " + parts[0] + " on " + go.name);
    }

    /// <summary>A button: the method on that component, ARG an int when it reads as one.</summary>
    static bool Tap(string spec, string arg)
    {
        string name;
        Component c = FindComponent(spec, out name);
        // Each type is scanned with DeclaredOnly, so private methods of base classes are found
        // too; derived types come first, and the first fitting method of that name wins.
        System.Collections.Generic.List<MethodInfo> methods = new System.Collections.Generic.List<MethodInfo>();
        for (Type t = c.GetType(); t != null; t = t.BaseType)
            methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
        foreach (MethodInfo m in methods)
        {
            if (m.Name != name) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            // With ARG and one parameter, a string parameter takes ARG as written, a number is
            // converted to the parameter type ("2" becomes 2f for a float), a non-numeric word
            // gives true for a bool only when it is "true", and any other overload is skipped;
            // without ARG, a method taking the component's own type gets the component and a
            // parameterless one gets null args.
            if (arg != null && ps.Length == 1)
            {
                int n;
                Type pt = ps[0].ParameterType;
                if (pt == typeof(string)) args = new object[] { arg };
                else if (int.TryParse(arg, out n)) args = new object[] { Convert.ChangeType(n, pt) };
                else if (pt == typeof(bool)) args = new object[] { arg == "true" };
                else continue;
            }
            else if (arg == null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(c)) args = new object[] { c };
            else if (arg != null || ps.Length != 0) continue;
            m.Invoke(c, args);
            return true;
        }
        // No method of that name fitted the arguments.
        return Fail("no method " + spec + (arg == null ? "" : " taking " + arg));
    }

    /// <summary>
    /// Reads a field, public or not, looked up on the component's runtime type only; a "[n]" suffix
    /// picks element n of an array field, so "UploadPhotoManager.m_ratioArr[2]" gives the "Ratio
    /// 9:16" toggle. A missing field makes GetField return null and GetValue throw, which Run
    /// reports.
    /// </summary>
    static T Field<T>(string spec) where T : Component
    {
        string name;
        int index = -1;
        if (spec.EndsWith("]"))
        {
            int open = spec.IndexOf('[');
            // The text between "[" and the closing "]", so the bracket must end the spec.
            index = int.Parse(spec.Substring(open + 1, spec.Length - open - 2));
            spec = spec.Substring(0, open);
        }
        Component c = FindComponent(spec, out name);
        object v = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
        return index < 0 ? (T)v : ((T[])v)[index];
    }

    /// <summary>
    /// Calls OnPointerClick on every IPointerClickHandler of the object, each with a fresh
    /// PointerEventData, and fails only when there is none.
    /// </summary>
    static bool Click(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) return Fail("nothing to click at " + path);
        IPointerClickHandler[] handlers = go.GetComponents<IPointerClickHandler>();
        foreach (IPointerClickHandler h in handlers) h.OnPointerClick(new PointerEventData());
        return handlers.Length > 0 || Fail(path + " does not respond to a click");
    }

    /// <summary>The button of the message panel shown last (panels are instantiated as root objects).</summary>
    static bool Dialog(string button)
    {
        MessagePanel open = null;
        // Roots keeps the order of Engine.SceneRoots, and the loop keeps the last panel it meets.
        foreach (GameObject root in Roots())
            if (root.GetComponent<MessagePanel>() != null) open = root.GetComponent<MessagePanel>();
        if (open == null) return Fail("no dialog is open");
        // "ok" and "cancel" choose those buttons; any other word calls Ignore.
        if (button == "ok") open.OK();
        else if (button == "cancel") open.Cancel();
        else open.Ignore();
        return true;
    }

    /// <summary>The active root objects, "Main" (which shows nothing) left out.</summary>
    static System.Collections.Generic.List<GameObject> Roots()
    {
        System.Collections.Generic.List<GameObject> roots = Engine.SceneRoots();
        // Dropping inactive roots here keeps hidden trees out of both Screen and Dialog.
        roots.RemoveAll(go => !go.activeSelf || go == Scene.Main);
        return roots;
    }

    /// <summary>Every active object of the UI with what it shows, and each image target.</summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        Navigation nav = Scene.Main.GetComponent<Navigation>();
        sb.Append("== screen: navigation ").Append(nav.NavIndex()).Append(" ==\n");
        foreach (GameObject root in Roots()) Print(root, 0, sb);
        return sb.ToString();
    }

    static void Print(GameObject go, int depth, StringBuilder sb)
    {
        // An inactive object hides its whole subtree, whatever its children's own flags.
        if (!go.activeSelf) return;
        Transform parent = go.transform.parent;
        // && binds before ||, so this skips the Background and Checkmark images that MakeToggle
        // adds to toggles (but not the Icon) and every child of a dropdown, whose state is printed
        // on the parent's line instead.
        if (parent != null && (parent.GetComponent<Toggle>() != null && go.GetComponent<Image>() != null && go.name != "Icon"
            || parent.GetComponent<Dropdown>() != null)) return;
        // Two spaces of indent per level.
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        Text text = go.GetComponent<Text>();
        if (text != null) sb.Append(" \"").Append(text.text).Append('"');
        InputField input = go.GetComponent<InputField>();
        if (input != null) sb.Append(" [").Append(input.text).Append(']');
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) sb.Append(toggle.isOn ? " (on)" : " (off)");
        Dropdown dropdown = go.GetComponent<Dropdown>();
        if (dropdown != null)
        {
            // Caption in angle brackets, then all options: "Album <Trip> {Trip | Home}".
            sb.Append(" <").Append(dropdown.captionText.text).Append("> {");
            for (int i = 0; i < dropdown.options.Count; i++) sb.Append(i > 0 ? " | " : "").Append(dropdown.options[i].text);
            sb.Append('}');
        }
        RawImage raw = go.GetComponent<RawImage>();
        // The texture is tested as an object through Unity's implicit bool, and its size is
        // printed as "texture 640x480".
        if (raw != null && raw.texture) sb.Append(" texture ").Append(raw.texture.width).Append('x').Append(raw.texture.height);
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite) sb.Append(" sprite ").Append(image.sprite.name);
        ImageTargetBaseBehaviour target = go.GetComponent<ImageTargetBaseBehaviour>();
        if (target != null) sb.Append(" target ").Append(target.GetType().Name).Append(" image ").Append(target.Path);
        VideoPlayerBaseBehaviour video = go.GetComponent<VideoPlayerBaseBehaviour>();
        if (video != null)
            sb.Append(" video ").Append(video.Path).Append(video.IsReady ? (video.IsPlaying ? " playing" : " paused") : " loading")
              .Append(" scale ").Append(go.transform.localScale);
        sb.Append('\n');
        for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1, sb);
    }
}
