/*
 * Shows one album tile. Init connects its View and Edit buttons to the manager and fills the name,
 * description and date labels. ShowPhotos then loads up to four thumbnails, one after another,
 * into RawImage1 to RawImage4. Every load, failed or not, ends in Next, which either starts the
 * next coroutine or reports AlbumPhotosShowComplete to the manager. DestroyMe releases the
 * textures those images hold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class AlbumItem : MonoBehaviour
{
    Album m_album;
    AlbumManager m_manager;

    int m_index = 0;

    TextureUtil m_util;

	// Use this for initialization
	void Start () {
        m_util = new TextureUtil();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Must run before ShowPhotos, which reads the stored album.
    /// </summary>
    public void Init(AlbumManager manager, Album album)
    {
        m_manager = manager;
        m_album = album;

        //Button
        GameObject obj = GameObject.Find(this.name + "/Album Lable/Button View");
        BtnPrevHandler handlePrev = obj.AddComponent<BtnPrevHandler>();
        handlePrev.m_manager = m_manager;

        obj = GameObject.Find(this.name + "/Album Lable/Button Edit");
        BtnEditHandler handleEdit = obj.AddComponent<BtnEditHandler>();
        handleEdit.m_manager = m_manager;

        // Name & Date
        Text text = GameObject.Find(this.name + "/Album Lable/AlbumName").GetComponent<Text>();
        text.text = m_album.m_albumName;

        text = GameObject.Find(this.name + "/Album Lable/AlbumDescription").GetComponent<Text>();
        text.text = m_album.m_desc;

        text = GameObject.Find(this.name + "/Album Lable/AlbumTime").GetComponent<Text>();
        text.text = m_album.m_dateTime;
    }

    public void ShowPhotos()
    {
        // Starts at -1 so the first call to Next advances it to index 0.
        m_index = -1;

        Logger.Log(this.name + " ShowPhotos: " + m_album.m_photoList.Count);
        Next();
    }

    private void Load()
    {
        StartCoroutine(_ShowPhotos());
    }

    IEnumerator _ShowPhotos()
    {
        var item = m_album.m_photoList[m_index];
        var url = item.m_imgUrl;

        // Creates the folder part of the thumbnail path, everything before the last slash, so the
        // later file write has a directory to go into.
        int len = item.m_thumbPath.LastIndexOf("/");
        var savePath = item.m_thumbPath.Substring(0, len);
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        savePath = item.m_thumbPath;
        bool exists = System.IO.File.Exists(savePath);

        WWW www = null;
        // Only a missing file is downloaded; an already cached thumbnail skips straight to the
        // local read below.
        if (!exists)
        {
            www = new WWW(url);
            yield return www;
            if (www.error != null)
            {
                Logger.Log(www.error + "," + url + "," + exists);
                Next();
                yield break;//如果出现错误　退出协程
            }

            try
            {
                File.WriteAllBytes(savePath, www.bytes);
            }
            catch (System.Exception e)
            {
                Logger.Log("IOException" + e.Message);
            }

            // Only the bytes on disk are needed, so the downloaded texture is destroyed before the
            // file is read back.
            if (www.texture != null)
            {
                Object.Destroy(www.texture);
            }
        }

        url = "file:///" + item.m_thumbPath;
        www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Logger.Log(www.error + "," + url + "," + exists);
            Next();
            yield break;//如果出现错误　退出协程
        }

        Texture2D tex = www.texture;
        if(tex != null)
        {
            // A ratio of exactly 1 is replaced by height over width; for example, a texture 600
            // wide and 400 high gives 0.667.
            if(item.m_ratio == 1.0f)
             item.m_ratio = (float)tex.height / (float)tex.width;
        }

        RawImage image = GameObject.Find(this.name + "/Image/RawImage" + (m_index+1)).GetComponent<RawImage>();
        image.texture = tex;
        Next();
    }

    private void Next()
    {
        m_index++;
        // A three-photo album stops after index 2, and a ten-photo album stops after index 3.
        if (m_index < m_album.m_photoList.Count && m_index < 4)
        {
            Load();
        }
        else
        {
            //显示本次可向下滚动的全部图片后回调albumManager
            m_manager.AlbumPhotosShowComplete();
        }
    }

    public void DestroyMe()
    {
        // Walks every photo index, but indexes without a matching image object or image component
        // are skipped.
        for(int i=0; i< m_album.m_photoList.Count; i++)
        {
            Debug.Log(i);
            GameObject btnObj = GameObject.Find(this.name + "/Image/RawImage" + (i + 1));
            if (null != btnObj)
            {
                RawImage image = btnObj.GetComponent<RawImage>();
                if (image != null)
                {
                    Texture2D tex = (Texture2D)image.texture;
                    if (tex != null)
                    {
                        Object.Destroy(tex);
                    }
                    tex = null;
                }
            }
        }
    }
}
