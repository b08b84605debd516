/*
 * Coordinates the scene. Awake hands the Key to EasyAR and builds the AR setup, then Start gathers
 * the sibling components, wires them to one shared AlbumsCollection and UserData, shows loading,
 * starts verification and scanning, and defers the first navigation by a frame. Components call
 * back in as loading progresses: a scanned code triggers a user lookup, and LoadConfig starts the
 * config load. ConfigLoaded and ImageLoaded then choose between the owner's album view and AR
 * target creation. CreateImageTargets turns parallel ConfigData lists into tracked targets, which
 * ClearTargetList tears down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EasyAR;
using System.Collections.Generic;


public class Main : MonoBehaviour {
    /// <summary>
    /// Passed to EasyAR in Awake. The placeholder check only logs an error, and initialisation
    /// still runs with whatever text is present.
    /// </summary>
    [TextArea (1,10)]
    public string Key;
    const string title = "Pleaser enter KEY first!";
    const string boxtitle = "===PLEASE ENTER YOUR KEY HERE===";
    const string keyMessage =
"Steps to create the key for this sample:\n"
+ "  1. login www.easyar.com\n"
+ "  2. create app with\n"
+ "      Name: HelloARVideo (Unity)\n"
+ "      Bundle ID: cn.easyar.samples.unity.helloarvideo\n"
+ "  3. find the created item in the list and show key\n"
+ "  4. replace all text in TextArea with your key";

    private CodeScanner m_codeScanner;

    private ConfigLoad m_configLoader;
    private ImageLoad m_imageLoader;
    private InputController m_inputController;
    public Navigation m_nav;
    public AlbumManager m_albumManager;
    private Verifyer m_verfyer;
    private CloudStorage m_cloudStorage;
    private WebAccessManager m_webAccessManager;
    private WebResponseHandler m_responseHandler;
    private UserHome m_userHome;
    public UploadPhotoManager m_uploadManager;
    public PhotoEditListManager m_photoEditListManager;

    public GameObject m_ARCamera;
    public Camera m_camera;

    private AlbumsCollection m_albumCollection;
    private Loading m_LoadingCtrl;

    /// <summary>
    /// m_targetList owns the created GameObjects. The two typed lists hold the target components on
    /// them, so ClearTargetList can unload video and unbind each target before its object is
    /// destroyed.
    /// </summary>
    private List<GameObject> m_targetList = new List<GameObject>();
    private List<EasyARSample.ImageTarget_DynamicLoad_AutoPlay> m_autoPlayTargets = new List<EasyARSample.ImageTarget_DynamicLoad_AutoPlay>();
    private List<EasyARSample.ImageTarget_DynamicLoad_ManualPlay> m_manualPlayTargets = new List<EasyARSample.ImageTarget_DynamicLoad_ManualPlay>();
    private EasyAR.TrackerBehaviour tracker;
    public GameObject m_Loading;

    //------for matching only------
    private UserData m_userData;

    /// <summary>
    /// Awake runs before any Start in the scene, so EasyAR is initialised and built before the
    /// components below are wired.
    /// </summary>
    private void Awake()
    {

        if (Key.Contains(boxtitle))
        {
            Debug.LogError(title + " " + keyMessage);
        }
        ARBuilder.Instance.InitializeEasyAR(Key);

        ARBuilder.Instance.EasyBuild();
    }

    void Start () {
        // Disables the screen sleep timeout so the device does not dim or lock while the camera
        // view is left untouched.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // User data is loaded before wiring, so the response handler and UserHome receive the
        // already-read object.
        m_userData = new UserData();
        m_userData.ReadUserInfo();

        m_albumCollection = new AlbumsCollection();
        // All of these are fetched from this same GameObject, so each component must be attached
        // alongside Main.
        m_configLoader = GetComponent<ConfigLoad>();
        m_imageLoader = GetComponent<ImageLoad>();
        m_codeScanner = GetComponent<CodeScanner>();
        m_inputController = GetComponent<InputController>();
        m_nav = GetComponent<Navigation>();
        m_albumManager = GetComponent<AlbumManager>();
        m_verfyer = GetComponent<Verifyer>();
        m_cloudStorage = GetComponent<CloudStorage>();
        m_webAccessManager = GetComponent<WebAccessManager>();
        m_responseHandler = GetComponent<WebResponseHandler>();
        m_userHome = GetComponent<UserHome>();
        m_uploadManager = GetComponent<UploadPhotoManager>();
        m_LoadingCtrl = GetComponent<Loading>();
        m_photoEditListManager = GetComponent<PhotoEditListManager>();

        // Navigation, AlbumManager and the upload manager get the same AlbumsCollection instance,
        // so album changes made through one are seen by the others.
        m_nav.Init(m_albumCollection, this);
        m_albumManager.Init(m_albumCollection, this);

        m_responseHandler.m_userData = m_userData;
        m_webAccessManager.Init(m_responseHandler);

        m_userHome.SetUserData(m_userData);
        m_uploadManager.Init(m_albumCollection);
        m_uploadManager.SwitchPanel(0);
        m_photoEditListManager.Init(this);

        // Loaded from the Resources prefab named Loading and kept inactive. This single instance
        // is later handed to every image target.
        m_Loading = Instantiate(Resources.Load("Loading", typeof(GameObject))) as GameObject;
        m_Loading.SetActive(false);

        m_verfyer.CheckVerfy();
        m_codeScanner.StartScanner();
        // The loading indicator is turned on here and turned off by VerfyHandler, ImageLoaded or
        // CreateImageTargets.
        CtrlLoadingAtMain(true);
        StartCoroutine(InitNavigation());
    }

    /// <summary>
    /// Waits to the end of the first frame, then opens index 0 for a logged-in user, or index 2,
    /// the login view, otherwise.
    /// </summary>
    IEnumerator InitNavigation()
    {
        yield return new WaitForEndOfFrame();

        if (NetData.m_isLogin)
        {
            m_nav.Navigate(0);
        } else
        {
            m_nav.Navigate(2);
        }
    }

    /// <summary>
    /// Forwards the data to CloudStorage and hides the loading indicator shown in Start.
    /// </summary>
    public void VerfyHandler(string[] data)
    {
        m_cloudStorage.SendCloudKey(data);
        CtrlLoadingAtMain(false);
    }

    /// <summary>
    /// Navigation ignores a new code while an earlier scanned id is still pending.
    /// </summary>
    public void BarCodeSuccess(string barcode)
    {
        m_nav.NavigationReqUserInfo(barcode);
    }

    /// <summary>
    /// The config user id is set first. Coroutines on both loaders are then stopped, so an earlier
    /// config or image load still in flight does not keep running alongside the new one.
    /// </summary>
    public void LoadConfig(string strcode)
    {
        Logger.Log("load config...");
        ConfigData.userID = strcode;

        m_configLoader.StopAllCoroutines();
        m_imageLoader.StopAllCoroutines();

        m_configLoader.Load();
    }

    public void StopImageLoad()
    {
        m_imageLoader.StopLoad();
    }

    /// <summary>
    /// When the user is logged in, viewing their own id and on index 0, this shows their albums and
    /// loads the photos. Any other case, such as a scanned id, fills the dropdown instead.
    /// </summary>
    public void ConfigLoaded()
    {
        Logger.Log("ConfigLoaded...");
        if (NetData.m_isLogin && NetData.m_userId == ConfigData.userID && m_nav.NavIndex() == 0)
        {
            m_albumManager.ShowAlbumAll();    
            m_albumManager.StartAlbumPhotosLoad();
        } else
        {
            m_nav.GenOptionData();
        }
    }

    public void StartImageLoad()
    {
        m_imageLoader.LoadStart();
    }

    /// <summary>
    /// Uses the same condition as ConfigLoaded. The owner's album page hands completion to
    /// AlbumManager; otherwise the loading indicator is hidden and the loaded images become AR
    /// targets.
    /// </summary>
    public void ImageLoaded()
    { 
        if (NetData.m_isLogin && NetData.m_userId == ConfigData.userID && m_nav.NavIndex() == 0)
        {
            m_albumManager.AlbumPhotosLoaded();
        } else
        {
            Logger.Log("ImageLoaded. " + m_nav.NavIndex());
            CtrlLoadingAtMain( false );
            CreateImageTargets();
        }
    }

    public void CtrlLoadingAtMain(bool value)
    {
        m_LoadingCtrl.CtrlLoading(value);
    }

    /// <summary>
    /// Index 1 is the AR view, so only the AR camera is active there; every other index activates
    /// only the normal camera. Active state is checked first, so SetActive is called only on a
    /// change.
    /// </summary>
    public void SwitchCamera()
    {
        if (m_nav.NavIndex() == 1)
        {
            if (m_camera.gameObject.activeSelf)
            {
                m_camera.gameObject.SetActive(false);
            }

            if (!m_ARCamera.activeSelf)
            {
                m_ARCamera.SetActive(true);
            }
        } else
        {
            if (m_ARCamera.activeSelf)
            {
                m_ARCamera.SetActive(false);
            }
            if (!m_camera.gameObject.activeSelf)
            {
                m_camera.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Unloads AR targets first, then destroys album objects and the shared collection, then clears
    /// login state in NetData. StopAllCoroutines stops only coroutines started on Main, such as
    /// InitNavigation.
    /// </summary>
    public void Exit()
    {
        ClearTargetList();
        m_albumManager.DestroyAll();
        m_albumCollection.Destroy();

        NetData.m_userId = string.Empty;
        NetData.m_isLogin = false;
        NetData.m_username = string.Empty;
        NetData.m_usernameBackup = string.Empty;
        NetData.m_password = string.Empty;
        NetData.m_passwordBackup = string.Empty;

        StopAllCoroutines();

        m_userData.Init();
    }

    /// <summary>
    /// Builds one target per entry of ConfigData.m_nameList, reading the same index from the thumb,
    /// video, ratio, pose and mode lists, so those lists must be at least as long. Mode 1 makes an
    /// auto-play target and mode 2 a manual-play one. Any other mode leaves a bare GameObject that
    /// stays in m_targetList until the next clear.
    /// </summary>
    private void CreateImageTargets()
    {
        // The tracker is looked up once and cached. ClearTargetList also uses it to unbind
        // targets.
        if (tracker == null)
        {
            tracker = GameObject.FindObjectOfType<TrackerBehaviour>();
        }

        // An empty name list returns before clearing, so targets from an earlier load remain.
        if (ConfigData.m_nameList.Count == 0)
        {
            return;
        }


        ClearTargetList();


        for (int i = 0; i < ConfigData.m_nameList.Count; ++i)
        {
            GameObject target = new GameObject("ImageTarget-" + ConfigData.m_nameList[i]);
            m_targetList.Add(target);

            if (ConfigData.m_modeList[i] == 1)
            {
                Logger.Log("CreateImageTargets. " + i + " , " + ConfigData.m_modeList[i] ); 
                EasyARSample.ImageTarget_DynamicLoad_AutoPlay target1 = target.AddComponent<EasyARSample.ImageTarget_DynamicLoad_AutoPlay>();
                // Each target is loaded into the tracker and bound before its image is set up. It
                // then receives the shared controller, loading object, cameras and this Main.
                target1.LoadIntoTrackerBehaviour(tracker);
                target1.Bind(tracker);
                target1.SetupWithImage(ConfigData.m_thumbPathList[i], StorageType.Absolute, ConfigData.m_nameList[i], new Vector2());
                target1.video = ConfigData.m_VideoList[i];
                Debug.Log(target1.video);
                target1.m_ratio = ConfigData.m_RatioList[i];
                target1.m_pose = ConfigData.m_poseList[i];
                target1.m_ctrl = m_inputController;
                target1.m_Loading = m_Loading;
                target1.m_main = this;
                target1.m_camera = m_camera;
                target1.m_ARCamera = m_ARCamera;
                m_inputController.AddPlayable(target1);

                target1.gameObject.SetActive(true);
                m_autoPlayTargets.Add(target1);
            }
            else if (ConfigData.m_modeList[i] == 2)
            {
                EasyARSample.ImageTarget_DynamicLoad_ManualPlay target2 = target.AddComponent<EasyARSample.ImageTarget_DynamicLoad_ManualPlay>(); 
                target2.LoadIntoTrackerBehaviour(tracker);
                target2.Bind(tracker);
                target2.SetupWithImage(ConfigData.m_thumbPathList[i], StorageType.Absolute, ConfigData.m_nameList[i], new Vector2());
                target2.video = ConfigData.m_VideoList[i];
                target2.m_ratio = ConfigData.m_RatioList[i];
                target2.m_pose = ConfigData.m_poseList[i];
                target2.m_ctrl = m_inputController;
                target2.m_Loading = m_Loading;
                target2.m_main = this;
                target2.m_camera = m_camera;
                target2.m_ARCamera = m_ARCamera;
                m_inputController.AddPlayable(target2);

                target2.gameObject.SetActive(true);
                m_manualPlayTargets.Add(target2);
            }
        }

        CtrlLoadingAtMain(false);
    }

    /// <summary>
    /// Called by Navigate on every screen change. Each target's video is unloaded and the target is
    /// unbound and unloaded from all trackers before its GameObject is destroyed. All three lists
    /// are then emptied so the next CreateImageTargets starts fresh. With empty lists, only
    /// InputController.Destroy runs.
    /// </summary>
    public void ClearTargetList()
    {

        m_inputController.Destroy();

        foreach (EasyARSample.ImageTarget_DynamicLoad_AutoPlay target1 in m_autoPlayTargets)
        {
            target1.UnLoadVideo();
            target1.UnBind(tracker);
            target1.UnloadFromAllTrackers();
        }
        m_autoPlayTargets.Clear();


        foreach (EasyARSample.ImageTarget_DynamicLoad_ManualPlay target2 in m_manualPlayTargets)
        {
            target2.UnLoadVideo();
            target2.UnBind(tracker);
            target2.UnloadFromAllTrackers();
        }
        m_manualPlayTargets.Clear();


        foreach (GameObject target in m_targetList)
        {
            Destroy(target);
        }
        m_targetList.Clear();
    }
        
}
