// Stands in for the app's scene and prefabs (engine assets): builds "Main" with every script and the
// UI they are wired to, the AR and UI cameras, and the prefabs that the scripts instantiate.
using UnityEngine;
using UnityEngine.UI;
using EasyAR;

/// <summary>
/// Builds the whole scene in code: the prefabs that scripts instantiate, the cameras, the Canvas
/// and the Main object, setting each script's public fields to the objects made for it. The roots
/// are made inactive and switched on only once every field is set.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The object that carries all the scripts; Player resolves specs without a path against it and
    /// leaves it out of the printed screen.
    /// </summary>
    public static GameObject Main;

    /// <summary>
    /// A null parent makes a root object; the flag is the object's own, so children made under an
    /// inactive parent keep activeSelf true and show once the parent is switched on.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Each component gets its own child object of that name, so the printed tree has one line per
    /// component made here.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    static Toggle MakeToggle(string name, GameObject parent, bool isOn)
    {
        // Background and Checkmark become the toggle's graphics before isOn is set; Player.Print
        // leaves these images out, so a toggle prints as one line with its state.
        Toggle t = Add<Toggle>(name, parent);
        t.targetGraphic = Add<Image>("Background", t.gameObject);
        t.graphic = Add<Image>("Checkmark", t.gameObject);
        t.isOn = isOn;
        return t;
    }

    static Dropdown MakeDropdown(string name, GameObject parent)
    {
        Dropdown d = Add<Dropdown>(name, parent);
        // The caption Label is a child; Print skips a dropdown's children and shows captionText on
        // the dropdown's own line.
        d.captionText = Label("Label", d.gameObject);
        return d;
    }

    static RectTransform Grid(string name, GameObject parent, float cellHeight)
    {
        GameObject go = Obj(name, parent);
        RectTransform rt = go.AddComponent<RectTransform>();
        // Cells are as wide as the 640 grid, so each row holds one item, with 10 between rows; the
        // height starts at 0.
        rt.sizeDelta = new Vector2(640, 0);
        GridLayoutGroup grid = go.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(640, cellHeight);
        grid.spacing = new Vector2(0, 10);
        return rt;
    }

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        // Each prefab object goes to Engine.MakePrefab as soon as it exists, before any child or
        // component is added.
        Engine.MakePrefab(go);
        return go;
    }

    public static void Build()
    {
        // Prefabs: outside the scene, instantiated by the scripts.
        GameObject panel = Prefab("MessagePanel");
        // MessagePanel and Loading are also registered under a name; Album and PhotoEditItem reach
        // their scripts only through fields set further down, m_albumPrefab and m_photoItemPrefab.
        Engine.MakePrefab(panel, "MessagePanel");
        MessagePanel mp = panel.AddComponent<MessagePanel>();
        mp.title = Label("Title", panel);
        mp.text = Label("Text", panel);
        // The OK and Cancel buttons are bare objects; Player's dialog command calls
        // MessagePanel.OK and Cancel directly.
        Obj("Button OK", panel);
        Obj("Button Cancel", panel);

        GameObject loading = Prefab("Loading");
        Engine.MakePrefab(loading, "Loading");
        loading.AddComponent<Image>();
        Label("Text", loading, "视频加载中...");

        // Album: a label row with View and Edit buttons and three texts, and an Image holder with
        // four slots, RawImage1 to RawImage4.
        GameObject album = Prefab("Album");
        GameObject lable = Obj("Album Lable", album);
        Obj("Button View", lable);
        Obj("Button Edit", lable);
        Label("AlbumName", lable);
        Label("AlbumDescription", lable);
        Label("AlbumTime", lable);
        GameObject images = Obj("Image", album);
        for (int i = 1; i <= 4; i++) Add<RawImage>("RawImage" + i, images);

        GameObject photoItem = Prefab("PhotoEditItem");
        // PhotoEditItem: its Edit and Delete buttons are children of the RawImage, not of the item
        // root.
        GameObject raw = Add<RawImage>("RawImage", Obj("Image", photoItem)).gameObject;
        Obj("Button Edit", raw);
        Obj("Button Delete", raw);

        // Cameras.
        GameObject uiCamera = Obj("UICamera", null, false);
        Camera camera = uiCamera.AddComponent<Camera>();
        GameObject arCamera = Obj("ARCamera", null, false);
        arCamera.AddComponent<CameraDeviceBehaviour>();
        arCamera.AddComponent<TrackerBehaviour>();
        arCamera.AddComponent<AugmenterBehaviour>();
        arCamera.AddComponent<RenderCameraBehaviour>();
        StereoCamera stereo = Obj("StereoCamera", arCamera).AddComponent<StereoCamera>();
        stereo.singleCamera = Add<Camera>("SingleCamera", stereo.gameObject).gameObject;
        // The single camera has a 45 degree field of view; the Stereo group with Left and Right
        // starts inactive, and the reality plane hangs under the single camera.
        stereo.singleCamera.GetComponent<Camera>().fieldOfView = 45f;
        stereo.stereoCamera = Obj("Stereo", stereo.gameObject, false);
        stereo.liftStereoCamera = Add<Camera>("Left", stereo.stereoCamera).gameObject;
        stereo.rightStereoCamera = Add<Camera>("Right", stereo.stereoCamera).gameObject;
        stereo.realityPlane = Add<RealityPlaneBehaviour>("RealityPlane", stereo.singleCamera).gameObject;

        // The UI.
        GameObject canvas = Obj("Canvas", null, false);
        // Main is created after the cameras so its script can hold the ARCamera object and the UI
        // Camera from the start.
        Main = Obj("Main", null, false);

        Main main = Main.AddComponent<Main>();
        main.Key = "===PLEASE ENTER YOUR KEY HERE===";
        main.m_ARCamera = arCamera;
        main.m_camera = camera;
        // Every script sits on the one Main object, in this order; Player specs such as
        // "UserLogin.m_inputName" find them by type name without a path.
        Main.AddComponent<ConfigLoad>();
        Main.AddComponent<ImageLoad>();
        Main.AddComponent<CodeScanner>();
        InputController input = Main.AddComponent<InputController>();
        Navigation nav = Main.AddComponent<Navigation>();
        AlbumManager albums = Main.AddComponent<AlbumManager>();
        Main.AddComponent<Verifyer>();
        Main.AddComponent<CloudStorage>();
        Main.AddComponent<WebAccessManager>();
        Main.AddComponent<WebResponseHandler>();
        UserHome home = Main.AddComponent<UserHome>();
        UploadPhotoManager upload = Main.AddComponent<UploadPhotoManager>();
        Loading ring = Main.AddComponent<Loading>();
        PhotoEditListManager photoList = Main.AddComponent<PhotoEditListManager>();
        Main.AddComponent<MediaPickingManager>();
        FindView find = Main.AddComponent<FindView>();
        UserLogin login = Main.AddComponent<UserLogin>();
        EditUserPassword password = Main.AddComponent<EditUserPassword>();
        Main.AddComponent<ApplicationManager>();
        EyeGlassController glasses = Main.AddComponent<EyeGlassController>();
        PresetCateManager preset = Main.AddComponent<PresetCateManager>();
        Logger logger = Main.AddComponent<Logger>();

        // Bottom buttons.
        nav.m_panelMainButton = Obj("PanelMainButton", canvas);
        string[] buttons = { "Photo", "Find", "My" };
        nav.m_mainToggleArray = new Toggle[3];
        nav.m_mainBtnArray = new Image[3];
        nav.m_mainBtnSpriteArray = new Sprite[6];
        // Three toggles with Photo on; sprite slots 0 to 2 hold the normal names and 3 to 5 the
        // selected ones, so Find has "find_normal" at 1 and "find_selected" at 4. These sprites
        // carry only a name.
        for (int i = 0; i < 3; i++)
        {
            Toggle t = MakeToggle("Toggle " + buttons[i], nav.m_panelMainButton, i == 0);
            t.gameObject.AddComponent<Switch>();
            nav.m_mainToggleArray[i] = t;
            // The Icon image is the one toggle image that Print shows, with its sprite name.
            nav.m_mainBtnArray[i] = Add<Image>("Icon", t.gameObject);
            nav.m_mainBtnSpriteArray[i] = new Sprite { name = buttons[i].ToLower() + "_normal" };
            nav.m_mainBtnSpriteArray[i + 3] = new Sprite { name = buttons[i].ToLower() + "_selected" };
        }

        // Photos: the album list.
        nav.m_panelPhoto = Obj("PanelPhoto", canvas);
        nav.m_userName0 = Label("UserName", nav.m_panelPhoto);
        albums.m_albumPrefab = album;
        // Album rows are 300 high.
        albums.m_content = Grid("Content", nav.m_panelPhoto, 300);

        // AR view: top bar, album switch, glasses.
        nav.m_panelTop = Obj("PanelTop", canvas);
        // A second UserName label for the AR top bar; m_userName0 is the one on PanelPhoto.
        nav.m_userName1 = Label("UserName", nav.m_panelTop);
        nav.m_DropDown = MakeDropdown("Dropdown", nav.m_panelTop);
        nav.m_eyeglass = Obj("Eyeglass", canvas);
        Obj("Button Glasses", nav.m_eyeglass);
        // The Eyeglass holder and the full-screen button sit directly under Canvas, outside the
        // panels.
        input.m_fullScreen = Obj("Button FullScreen", canvas);

        // Find: a scanned user's card.
        nav.m_panelFind = Obj("PanelFind", canvas);
        find.m_componeyName1 = Label("Name1", nav.m_panelFind);
        find.m_componeyName2 = Label("Name2", nav.m_panelFind);
        find.m_desc = Label("Desc", nav.m_panelFind);
        // Load and Close are bare objects with no click handler.
        Obj("Button Load", nav.m_panelFind);
        Obj("Button Close", nav.m_panelFind);

        // My: user home and login.
        nav.m_panelMy = Obj("PanelMy", canvas);
        home.m_userInfo = Obj("UserInfo", nav.m_panelMy);
        string[] infos = { "Nick", "Sign", "Mobile", "Sex", "Area", "Address" };
        home.m_textList = new Text[6];
        // Labels Nick, Sign, Mobile, Sex, Area and Address fill m_textList 0 to 5 in that order.
        for (int i = 0; i < 6; i++) home.m_textList[i] = Label(infos[i], home.m_userInfo);
        home.m_diskSpace = Obj("DiskSpace", nav.m_panelMy);
        home.m_btnEdit = Obj("Button Edit", nav.m_panelMy);
        home.m_btnSave = Obj("Button Save", nav.m_panelMy);
        home.m_btnQuit = Obj("Button Quit", nav.m_panelMy);
        home.m_inputUserName = Obj("InputUserName", nav.m_panelMy, false);
        home.m_inputSignature = Obj("InputSignature", nav.m_panelMy, false);
        home.m_infoEdit = Obj("InfoEdit", nav.m_panelMy, false);
        // Inputs: 0 user name, 1 signature, then 2 Mobile, 3 Address and 4 Area under InfoEdit, an
        // order unlike the labels'; the three containers start inactive.
        home.m_inputList = new InputField[5];
        home.m_inputList[0] = Add<InputField>("InputField", home.m_inputUserName);
        home.m_inputList[1] = Add<InputField>("InputField", home.m_inputSignature);
        home.m_inputList[2] = Add<InputField>("Mobile", home.m_infoEdit);
        home.m_inputList[3] = Add<InputField>("Address", home.m_infoEdit);
        home.m_inputList[4] = Add<InputField>("Area", home.m_infoEdit);
        string[] sexes = { "Secret", "Male", "Female" };
        home.m_sexToggleList = new Toggle[3];
        // Secret starts on.
        for (int i = 0; i < 3; i++) home.m_sexToggleList[i] = MakeToggle("Sex " + sexes[i], home.m_infoEdit, i == 0);

        nav.m_panelLogin = Obj("PanelLogin", canvas);
        login.m_inputName = Add<InputField>("InputName", nav.m_panelLogin);
        login.m_inputPsw = Add<InputField>("InputPassword", nav.m_panelLogin);

        // The password panel starts inactive.
        password.m_panelGO = Obj("PanelEditPassword", canvas, false);
        password.m_oldPassword = Add<InputField>("OldPassword", password.m_panelGO);
        password.m_password1 = Add<InputField>("Password1", password.m_panelGO);
        password.m_password2 = Add<InputField>("Password2", password.m_panelGO);

        // New album.
        nav.m_panelNewAlbum = Obj("PanelNewAlbum", canvas);
        albums.m_inputAlbumName = Add<InputField>("AlbumName", nav.m_panelNewAlbum);
        albums.m_inputAlbumDesc = Add<InputField>("AlbumDesc", nav.m_panelNewAlbum);
        // PresetCateManager gets the same InputField as the album name, so both scripts read and
        // write one text.
        preset.m_inputfield = albums.m_inputAlbumName;

        // New or edited photo.
        nav.m_panelNewPhoto = Obj("PanelNewPhoto", canvas);
        // Base starts on and PanelAdvance inactive; each group below starts with its first toggle
        // on, and m_ratioArr runs Image, 3:4, 9:16, 10:16 from 0 to 3.
        upload.m_toggleArr = new[] { MakeToggle("Toggle Base", nav.m_panelNewPhoto, true), MakeToggle("Toggle Advance", nav.m_panelNewPhoto, false) };
        upload.m_panelBase = Obj("PanelBase", nav.m_panelNewPhoto);
        upload.m_txtTitle = Add<InputField>("Title", upload.m_panelBase);
        upload.m_desc = Add<InputField>("Desc", upload.m_panelBase);
        upload.m_combCate = MakeDropdown("Album", upload.m_panelBase);
        upload.m_txtPercent1 = Label("Percent Photo", upload.m_panelBase);
        upload.m_imgPercent1 = Add<Image>("Progress Photo", upload.m_panelBase);
        upload.m_txtPercent2 = Label("Percent Video", upload.m_panelBase);
        upload.m_imgPercent2 = Add<Image>("Progress Video", upload.m_panelBase);
        upload.m_panelAdvance = Obj("PanelAdvance", nav.m_panelNewPhoto, false);
        upload.m_modeArr = new[] { MakeToggle("Mode AutoPlay", upload.m_panelAdvance, true), MakeToggle("Mode ManualPlay", upload.m_panelAdvance, false) };
        upload.m_poseArr = new[] { MakeToggle("Pose Flat", upload.m_panelAdvance, true), MakeToggle("Pose Upright", upload.m_panelAdvance, false) };
        upload.m_ratioArr = new Toggle[4];
        string[] ratios = { "Ratio Image", "Ratio 3:4", "Ratio 9:16", "Ratio 10:16" };
        for (int i = 0; i < 4; i++) upload.m_ratioArr[i] = MakeToggle(ratios[i], upload.m_panelAdvance, i == 0);
        upload.m_toggleAuth = MakeToggle("Toggle Publish", upload.m_panelAdvance, false);

        // An album's photo list.
        nav.m_panelPhotoList = Obj("PanelPhotoList", canvas);
        photoList.m_title = Label("Title", nav.m_panelPhotoList);
        photoList.m_desc = Label("Desc", nav.m_panelPhotoList);
        photoList.m_date = Label("Date", nav.m_panelPhotoList);
        photoList.m_photoItemPrefab = photoItem;
        // Photo rows are 320 high.
        photoList.m_container = Grid("Container", nav.m_panelPhotoList, 320);

        // The menu starts inactive; its four entries are bare objects.
        nav.m_menu = Obj("Menu", canvas, false);
        string[] entries = { "New Album", "New Photo", "Photo List", "Edit Photo" };
        foreach (string e in entries) Obj(e, nav.m_menu);

        // The loading ring lives under an inactive PanelLoading; the log label and the stereo
        // camera for the glasses script are wired last.
        ring.m_image = Add<Image>("Ring", Obj("PanelLoading", canvas, false));
        logger.m_text = Label("Log", canvas);
        glasses.m_stearoCamera = stereo;

        // Switched on only now, Main last, so every field above is already set when its scripts
        // become active.
        uiCamera.SetActive(true);
        arCamera.SetActive(true);
        canvas.SetActive(true);
        Main.SetActive(true);
    }
}
