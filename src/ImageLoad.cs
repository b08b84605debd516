/*
 * Walks the ConfigData images in order, one coroutine at a time, ending with an ImageLoaded
 * message. For each index, _Load downloads the URL and writes the bytes to the thumbnail path, or
 * reads the cached file when it already exists. Either way, a ratio still at 1 is replaced with
 * the texture's height/width, the texture is destroyed, and Next moves on. A failed request simply
 * skips to the next index.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ImageLoad : MonoBehaviour {

    private int m_index;
    private TextureUtil m_util;

	// Use this for initialization
	void Start ()
    {
        m_util = new TextureUtil();
	}
	
    public void LoadStart()
    {
        // Starting at -1 lets the first Next load index 0. With an empty URL list, ImageLoaded is
        // sent at once.
        m_index = -1;
        Next();
    }

    public void StopLoad()
    {
        // Stopping by name works only because Load starts the coroutine by its string name.
        // Stopping ends the chain without sending ImageLoaded.
        this . StopCoroutine("_Load");
    }

    void Load()
    {
        this.StartCoroutine("_Load");
    }

    IEnumerator _Load()
    {
        // m_thumbPathList must hold an entry for every index of m_imgUrlList.
        string url = ConfigData.m_imgUrlList[m_index];

        // The directory is everything before the last "/"; for example, "a/b/c.jpg" gives "a/b",
        // which is created if missing. The path must contain a "/".
        int len = ConfigData.m_thumbPathList[m_index].LastIndexOf("/");

        string savePath = ConfigData.m_thumbPathList[m_index].Substring(0, len);

        if(!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        savePath = ConfigData.m_thumbPathList[m_index];

        // An existing file serves as a cache and is read locally instead of being downloaded
        // again.
        bool exists = File.Exists(savePath);
        
        WWW www = null;
        if(!exists)
        {
            www = new WWW(url);
            yield return www;

            if(null != www.error)
            {
                Next();
            }
            else
            {
                Texture2D tex = www.texture;
                try
                {
                    
                    // A write failure is only logged; the ratio is still updated and the chain
                    // continues.
                    File.WriteAllBytes(savePath,www.bytes);
                }
                catch (Exception e)
                {
                    Logger.Log("IOException" + e.Message);
                }
                // A ratio of 1 counts as unset and becomes height/width; for example, an 800×600
                // texture gives 0.75. Indexes beyond the ratio list are left alone.
                if(null != tex && m_index < ConfigData.m_RatioList.Count && ConfigData.m_RatioList[m_index] == 1)
                {
                    ConfigData.m_RatioList[m_index] = (float)(tex.height) / (float)(tex.width);
                    Debug.Log(ConfigData.m_RatioList[m_index].ToString());
                }

                if (null != tex)
                {
                    Destroy(tex);
                }
                Next();
            }
        }
        else
        {
            url = "file:///" + savePath;
            www = new WWW(url);
            yield return www;
            if (null != www.error)
            {
                Next();
            }
            else
            {
                Texture2D tex = www.texture;

                if (null != tex && m_index < ConfigData.m_RatioList.Count && ConfigData.m_RatioList[m_index] == 1)
                {
                    ConfigData.m_RatioList[m_index] = (float)(tex.height) / (float)(tex.width);
                    Debug.Log(ConfigData.m_RatioList[m_index].ToString());
                }

                if (null != tex)
                {
                    Destroy(tex);
                }
                Next();
            }
        }

       

    }

    /// <summary>
    /// Each load calls Next only when it finishes, so the images are fetched strictly one after
    /// another.
    /// </summary>
    void Next()
    {
        m_index++;
        if(m_index < ConfigData.m_imgUrlList.Count)
        {
            Load();
        }
        else
        {
            SendMessage("ImageLoaded", SendMessageOptions.RequireReceiver);
        }
    }
}
