/*
 * Coordinates the album list screen. It requests category and photo data through
 * SendMessage("NetAccess", ...), fills the shared AlbumsCollection, builds one AlbumItem tile per
 * album, and passes each album's photos to Main through ConfigData's parallel lists. Data loading
 * is a callback chain: GetAlbumCateList, AlbumCateConfigLoaded, LoadAlbumPhotosConfig,
 * GetPhotoListConfig, then AlbumPhotosAdded, which advances m_index album by album. For
 * thumbnails, LoadImages hands one album to Main.StartImageLoad, AlbumPhotosLoaded calls that
 * tile's ShowPhotos, and AlbumPhotosShowComplete moves m_albumIndex on. m_isAlbumDataLoading
 * blocks overlapping requests and is cleared only in AlbumCateConfigLoaded, AlbumPhotosAdded and
 * OnNetRequestError.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class AlbumManager : MonoBehaviour
{
    public GameObject m_albumPrefab;
    public Transform m_content;
    public UnityEngine.UI.InputField m_inputAlbumName;
    public UnityEngine.UI.InputField m_inputAlbumDesc;

    AlbumsCollection m_albumCollection;
    Main m_main;

    bool m_isAlbumDataLoading = false; //相册和图片的数据加载
    bool m_isAlbumImageLoading = false; //相册图片加载
    List<AlbumItem> m_albumList = new List<AlbumItem>();
    int m_pattern = -1;// 插画/3d模型/视频

    int m_index = 0; //配置文件的索引
    int m_albumIndex = 0;  //每个相册图片加载索引

    string m_albumName;
    string m_albumDesc;
    
    // Use this for initialization
    void Start()
    {
    }

    public void Init(AlbumsCollection value, Main main)
    {
        m_albumCollection = value;
        m_main = main;
    }

    #region New Button Handler

    /// <summary>
    /// 相册新建回调
    /// </summary>
    public void NewAlbum()
    {
        // The name is kept in a field because AlbumCreated, run after the add_cate response, uses
        // it.
        m_albumName = m_inputAlbumName.text;
        m_albumDesc = m_inputAlbumDesc.text;

        if(string.IsNullOrEmpty(m_albumName))
        {
            Debug.Log("please input album name.");
            StartCoroutine(ShowMessBox());
            return;
        }

        // Nothing is sent while logged out or while a data request is in flight; the request
        // carries the user id, name and description.
        if (NetData.m_isLogin && !m_isAlbumDataLoading)
        {
            object[] albumRequestData = new object[] {NetData.m_userId,  m_albumName, m_albumDesc};
            object[] param = new object[] { "add_cate",  albumRequestData};
            SendMessage("NetAccess", param);
        }
    }

    IEnumerator ShowMessBox()
    {
        var mp = MessageBox.Show("警告！", "请输入影集名称。");
        // Polls every frame until the box leaves WaitClick, then destroys it on OK or Cancel.
        while (mp.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }

        if (null != mp)
        {
            if(mp.dialog == DialogResult.Cencel || mp.dialog == DialogResult.OK)
            {
                GameObject.Destroy(mp.gameObject);
            }
        }

        yield return null;
    }


    /// <summary>
    /// 新增相册网络请求完成后的记录ALDB操作
    /// </summary>
    public void AlbumCreated(string cateid)
    {
        if (NetData.m_isLogin && !m_isAlbumDataLoading)
        {
            m_albumCollection.AddNewAlbum(m_albumName, cateid);
            //切换到心相册
            NetData.m_currentAlbumIndex = 0;
            //提交后转入影集列表
            m_main.m_nav.ShowOrHideNewAlbumView(false);
        }
    }

    public void AddAlbum(Album album)
    {
        m_albumCollection.AddAlbum(album);
    }

    #endregion

    public void ShowAlbumAll()
    {
        // Tiles are rebuilt from scratch each time, so the old objects and their textures are
        // released first.
        DestroyAll();
        var count = m_albumCollection.AlbumList().Count;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                AddAlbumObj(m_albumCollection.AlbumList()[i]);
            }
            SetContentHeight(m_albumCollection.AlbumList().Count);
        }
    }

    #region Prev Button Handler

    //点击相册中的Prev,进入preview经过一次Main的主流程
    /// <summary>
    /// 浏览影集按钮的回调
    /// </summary>
    public void PrevAlbumHandler(string id)
    {
        if (m_isAlbumDataLoading)
            return;

        // Acts only when the logged-in user is viewing their own albums, that is, when
        // NetData.m_userId equals ConfigData.userID.
        if (NetData.m_isLogin && NetData.m_userId == ConfigData.userID)
        {
            m_albumIndex = m_albumCollection.FindAlbum(id);
            NetData.m_currentAlbumIndex = m_albumIndex;
            Logger.Log("PrevAlbumHandler ........." + m_albumIndex + " , " + m_main.m_nav.NavIndex());

            // A negative index means no album matched, so navigation is skipped.
            if (m_albumIndex > -1)
            {
                m_main.m_nav.Navigate(1);
                //Preview mode
                m_main.m_nav.GenOptionData();
                DestroyAll();
            }
        }
    }
    #endregion

    #region Edit Button Handler
    /// <summary>
    /// 打开当前相册资源的编辑器
    /// </summary>
    public void EditAlbumHandler(string id)
    {
        Logger.Log(id);

        /**调整内容到5,ListAdd-View */
        m_main.m_nav.Navigate(5);
        m_main.m_photoEditListManager.ShowPhotoEditList(m_albumCollection, id);
    }
    #endregion

    #region Load ConfigData List of images

    /// <summary>
    /// 导航状态完成的回调
    /// </summary>
    public void OnCompleteUpdateNavigationState()
    {
        //图片预览只显示其中一个影集的内容
        if (NetData.m_isLogin && NetData.m_userId == ConfigData.userID && m_main.m_nav.NavIndex() == 1)
        {
            // Runs only in navigation state 1 and only for the user's own albums, and loads images
            // for the current album alone.
            m_isAlbumImageLoading = true;
            m_albumIndex = NetData.m_currentAlbumIndex;
            LoadImages();
        }
    }


    /// <summary>
    /// 接收get_photo_list网络响应后的回调
    /// </summary>
    public void SetAlbumImageLoading(bool value)
    {
        m_isAlbumImageLoading = value;
    }

    #endregion

    #region //获取相册中图片配置文件
    public void GetAlbumCateList(string userid)
    {
        if (m_isAlbumDataLoading)
            return;

        m_main.CtrlLoadingAtMain(false);
        ConfigData.userID = userid;
        // Cached category data for this user skips the get_cate_list request. The flag set here is
        // cleared by AlbumCateConfigLoaded or OnNetRequestError.
        if (!m_albumCollection.HasAlbumData(ConfigData.userID))
        {
            object[] albumRequestData = new object[] { ConfigData.userID, 0, 100 };
            object[] param = new object[] { "get_cate_list", albumRequestData };
            m_isAlbumDataLoading = true;
            SendMessage("NetAccess", param);
            return;
        }

        AlbumCateConfigLoaded();
    }

    //接收get_cate_list网络响应后的回调
    public void AlbumCateConfigLoaded()
    {
        // Restarts the per-album walk at the first album and clears the busy flag so that
        // GetPhotoListConfig is not blocked.
        m_index = 0;
        m_isAlbumDataLoading = false;
        LoadAlbumPhotosConfig();
    }

    /// <summary>
    /// m_index walks the album list; with no album the ring is hidden and nothing is loaded. Albums
    /// with cached photos skip the request.
    /// </summary>
    private void LoadAlbumPhotosConfig()
    {
        if (m_albumCollection.AlbumList().Count == 0)
        {
            m_main.CtrlLoadingAtMain(false);
            return;
        }
        //Check the album cache before starting the load photos
        if (m_albumCollection.AlbumList()[m_index].m_photoList.Count > 0)
        {
            AlbumPhotosAdded();
        }
        else
        {
            string userid = m_albumCollection.AlbumList()[m_index].m_userId;
            string id = m_albumCollection.AlbumList()[m_index].m_albumCateId;
            // Arguments are the user id, the category id, then 1 and 0, which GetPhotoListConfig
            // forwards as the last two request fields.
            GetPhotoListConfig(new object[] { userid, id, 1, 0 });
        }
    }
    #endregion #获取相册中图片配置文件

    #region //获取Photos中的配置文件
    public void GetPhotoListConfig(object[] param)
    {
        // Returns silently while another request is in flight, so chaining to the next album has
        // to wait for AlbumPhotosAdded.
        if (m_isAlbumDataLoading)
            return;

        m_isAlbumDataLoading = true;
        // Switches ConfigData.userID to the requested owner. AddAlbumPhotos builds file paths from
        // it, and AlbumPhotosAdded compares it with the logged-in user.
        ConfigData.userID = param[0].ToString();
        Album album = m_albumCollection.FindAlbum(param[0].ToString(), param[1].ToString());
        // Cached photos skip the request and go straight to AlbumPhotosAdded, which also clears
        // the busy flag.
        if(album != null && album.m_photoList.Count > 0)
        {
            AlbumPhotosAdded();
        }
        else
        {
            //type -- 1=>get all content else 2
            object[] _param = new object[] { param[0].ToString(), 0, 100, param[1].ToString(), 1, param[2].ToString(), param[3].ToString() };
            object[] init_param = new object[] { "get_photo_list", _param };
            SendMessage("NetAccess", init_param);
        }
    }

    /// <summary>
    /// Unpacks one photo record of twelve positional fields; the Parse calls throw on non-numeric
    /// mode, pose, ratio or publish values.
    /// </summary>
    public void AddAlbumPhotos(object[] data)
    {
        string userid = (string) data[0];
        string url = data[1].ToString();
        string videoUrl = data[2].ToString();
        string albumId = data[3].ToString();
        string name = data[4].ToString();
        string authRule = data[5].ToString();
        int mode = int.Parse(data[6].ToString());
        int pose = int.Parse(data[7].ToString());
        float ratio = float.Parse(data[8].ToString());
        string desc = data[9].ToString();
        string photoid = data[10].ToString();
        int isPublish = int.Parse(data[11].ToString());

        // The file name is everything after the last slash: "a/b/c.jpg" gives "c.jpg", and a URL
        // with no slash is used whole because -1 + 1 is 0.
        int index = url.LastIndexOf("/")+1;
        int len = url.Length;
        string filename = url.Substring(index, len - index);
        string imageFileName = Application.persistentDataPath + "/" + ConfigData.userID + "/" + filename;
        string thumbFileName = Application.persistentDataPath + "/thumb/" + ConfigData.userID + "/" + filename;
        // Records whose full path resolves outside the data folder or its thumb folder, such as a
        // user id containing "..", are logged and skipped.
        if (!IsInsideFolder(imageFileName, Application.persistentDataPath) ||
            !IsInsideFolder(thumbFileName, Application.persistentDataPath + "/thumb"))
        {
            Logger.Log("AddAlbumPhotos invalid file path: " + ConfigData.userID + "/" + filename);
            return;
        }
        // Both URLs get the m_baseUrl1 prefix when the video URL contains "Uploads", and the
        // m_baseUrl prefix otherwise.
        if (videoUrl.IndexOf("Uploads") >= 0)
        {
            videoUrl = ConfigData.m_baseUrl1 + "/" + videoUrl;
            url = ConfigData.m_baseUrl1 + "/" + url;
        }
        else
        {
            videoUrl = ConfigData.m_baseUrl + "/" + videoUrl;
            url = ConfigData.m_baseUrl + "/" + url;
        }

        // For a logged-in session, unpublished photos are written into the matching album, reusing
        // or creating the entry by id, and a record with no matching album is dropped. Anything
        // else is appended to ConfigData's parallel lists.
        if (NetData.m_isLogin && isPublish == 0)
        {
            Album album = m_albumCollection.FindAlbum(userid, albumId);
            if (album != null)
            {
                Photo item = album.FindPhoto(photoid);

                item.m_photoId = photoid;
                item.m_imgUrl = url;
                item.m_localPath = imageFileName;
                item.m_thumbPath = thumbFileName;
                item.m_videoUrl = videoUrl;
                item.m_name = name;
                item.m_desc = desc;
                item.m_authRule = authRule;
                item.m_ratio = ratio;
                item.m_pose = pose;
                item.m_mode = mode;
            }
        }
        else
        {
            ConfigData.m_imgUrlList.Add(url);
            ConfigData.m_nameList.Add(photoid);
            ConfigData.m_imgLocalPathList.Add(imageFileName);
            ConfigData.m_thumbPathList.Add(thumbFileName);
            ConfigData.m_VideoList.Add(videoUrl);
            ConfigData.m_RatioList.Add(ratio);
            ConfigData.m_poseList.Add(pose);
            ConfigData.m_modeList.Add(mode);
        }
    }

    /// <summary>
    /// Compares resolved full paths ordinally. The root gets exactly one trailing separator, so a
    /// folder "/p/thumb" does not accept "/p/thumbnails/a.jpg".
    /// </summary>
    private static bool IsInsideFolder(string path, string folder)
    {
        string fullPath = Path.GetFullPath(path);
        string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return fullPath.StartsWith(root, System.StringComparison.Ordinal);
    }

    //接收get_photo_list网络响应后的回调
    public void AlbumPhotosAdded()
    {
        // Clears the busy flag before chaining, so the next GetPhotoListConfig is allowed to run.
        m_isAlbumDataLoading = false;
        
        // In the album list (navigation index 0) for the user's own albums, this steps m_index
        // through every album and calls Main.ConfigLoaded after the last one; in any other state
        // it starts thumbnail loading at once.
        if (NetData.m_isLogin && NetData.m_userId == ConfigData.userID && m_main.m_nav.NavIndex() == 0)
        {
            if (m_index < m_albumCollection.AlbumList().Count - 1)
            {
                m_index++;
                LoadAlbumPhotosConfig();
            }
            else
            {
                m_main.CtrlLoadingAtMain(false);
                m_main.ConfigLoaded();
            }
        }
        else
        {
            /**Load thumb images for display */
            SetAlbumImageLoading(true);
            m_main.StartImageLoad();
        }
    }
    #endregion #获取Photos中的配置文件

    #region//创建相册和照片对象
    public void StartAlbumPhotosLoad()
    {
        // Resets to the first album; AlbumPhotosShowComplete advances from there.
        SetAlbumImageLoading(true);
        m_albumIndex = 0;
        LoadImages();
    }

    public void AlbumPhotosLoaded()
    {
        // Copies ConfigData's local paths and ratios back onto the album's photos by position,
        // relying on LoadImages having filled those lists in m_photoList order.
        List<Photo> arrayList = m_albumCollection.AlbumList()[m_albumIndex].m_photoList;
        for (int i = 0; i < ConfigData.m_imgLocalPathList.Count; i++)
        {
            arrayList[i].m_localPath = ConfigData.m_imgLocalPathList[i];
            arrayList[i].m_ratio = ConfigData.m_RatioList[i];
        }

        // m_albumList and the collection share indexes, so the tiles must already have been built
        // by ShowAlbumAll.
        m_albumList[m_albumIndex].ShowPhotos();
    }

    /// <summary>
    /// Show ALBumItem 回调
    /// </summary>
    public void AlbumPhotosShowComplete()
    {
        //Show All Album
        if (m_albumIndex < m_albumCollection.AlbumList().Count - 1)
        {
            // Moves to the next album tile; after the last one, image loading is switched off.
            m_albumIndex++;
            LoadImages();
        }
        else
        {
            //set off
            SetAlbumImageLoading(false);
        }
    }

    //Connect Net-Server error
    public void OnNetRequestError()
    {
        // Both flags are reset so a failed request does not block later ones.
        m_isAlbumDataLoading = false;
        SetAlbumImageLoading(false);
    }

    ////Start Generate-Scene
    private void LoadImages()
    {
        // The shared lists are emptied first, so only the current album's photos are handed to
        // Main.
        ConfigData.ClearConfigData();

        Logger.Log("LoadImages ........." + m_albumIndex + " , " + m_main.m_nav.NavIndex());

        // With no albums or an empty album, StartImageLoad still runs, with empty lists.
        if (m_albumCollection.AlbumList().Count > 0 && m_albumCollection.AlbumList()[m_albumIndex].m_photoList.Count > 0)
        {
            for (int i=0; i< m_albumCollection.AlbumList()[m_albumIndex].m_photoList.Count; i++)
            {
                var photo = m_albumCollection.AlbumList()[m_albumIndex].m_photoList[i];
                ConfigData.m_imgUrlList.Add(photo.m_imgUrl);
                ConfigData.m_imgLocalPathList.Add(photo.m_localPath);
                ConfigData.m_thumbPathList.Add(photo.m_thumbPath);
                ConfigData.m_nameList.Add(photo.m_photoId);
                ConfigData.m_VideoList.Add(photo.m_videoUrl);
                ConfigData.m_RatioList.Add(photo.m_ratio);
                ConfigData.m_poseList.Add(photo.m_pose);
                ConfigData.m_modeList.Add(photo.m_mode);
            }
        }
        m_main.StartImageLoad();
    }

    #endregion #创建相册和照片对象

    #region//控制相册的添加，更新图片
    private void AddAlbumObj(Album album)
    {
        GameObject go = (GameObject)Instantiate(m_albumPrefab, this.transform.position, Quaternion.identity);
        // The object name embeds the category id; AlbumItem finds its children by paths that begin
        // with this name.
        go.name = "Album_" + album.m_albumCateId;
        go.transform.SetParent(m_content);
        go.transform.localScale = Vector3.one;

        AlbumItem item = go.AddComponent<AlbumItem>();
        item.Init(this, album);
        m_albumList.Add(item);
    }

    public void DestroyAll()
    {
        foreach (AlbumItem item in m_albumList)
        {
            //delete obj
            item.DestroyMe();
            // += appends the whole name again, so "Album_7" becomes "Album_7Album_7_delete";
            // lookups by the old name no longer match it while Destroy is pending.
            item.name += item.name + "_delete";
            GameObject.Destroy(item.gameObject);
        }

        m_albumList.Clear();
    }

    private void SetContentHeight(int nums)
    {
        GridLayoutGroup grid = m_content.GetComponent<GridLayoutGroup>();
        RectTransform rt_con = m_content.GetComponent<RectTransform>();

        float width = rt_con.sizeDelta.x;
        // Treats each album as one row; for example, 3 albums with a cell height of 200 and
        // spacing of 10 give 630.
        float height = nums * (grid.cellSize.y + grid.spacing.y);
        rt_con.sizeDelta = new Vector2(width, height);
    }
    #endregion #相册和图片对象的增删改操作
}
