/*
 * Drives one tile of the photo edit grid. Init wires the tile's edit and delete buttons to the
 * list manager with the photo id, then loads the thumbnail, which is downloaded once into
 * m_thumbPath and afterwards read from that file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PhotoEditItem : MonoBehaviour 
{
	PhotoEditListManager m_manager;
	Photo m_photo;
	TextureUtil m_util;
	void Start () 
	{	
		m_util = new TextureUtil ();
	}

	/// <summary>
	/// Child lookups go through this GameObject's name, so the name must not match another loaded
	/// object.
	/// </summary>
	public void Init(PhotoEditListManager manager, Photo item)
	{
		m_manager = manager;
		m_photo = item;
		GameObject btn = GameObject.Find (this.name + "/Image/RawImage/Button Edit");
		BtnPhotoEditHandler bhandler = btn.AddComponent<BtnPhotoEditHandler>();
		bhandler.m_manager = m_manager;
		bhandler.m_photoid = m_photo.m_photoId;

		btn = GameObject.Find (this.name + "/Image/RawImage/Button Delete");
		BtnPhotoDeleteHandler bDhandler = btn.AddComponent<BtnPhotoDeleteHandler>();
		bDhandler.m_manager = m_manager;
		bDhandler.m_photoid = m_photo.m_photoId;
		StartCoroutine (_Load ());	
	}

	IEnumerator _Load()
	{
		string url = m_photo.m_imgUrl;
		// Directory part of the thumbnail path: for example, a/b/t.jpg gives a/b.
		int index = m_photo.m_thumbPath.LastIndexOf("/");
		string savePath = m_photo.m_thumbPath.Substring(0, index);
		if(!System.IO.Directory.Exists(savePath))
		{
			System.IO.Directory.CreateDirectory(savePath);
		}
		
		savePath = m_photo.m_thumbPath;
		bool exists = System.IO.File.Exists(savePath);

		WWW www = null;
		if (!exists) 
		{
			Logger.Log(url);
			www = new WWW(url);
			yield return www;
			if (www.error != null)
			{
				Logger.Log (www.error);	
			}
			else
			{
				try 
				{
					System.IO.File.WriteAllBytes(savePath, www.bytes);
				} 
				catch (System.Exception e)
				{
					Logger.Log("IOException" + e.Message);
				}				
				Destroy(www.texture);
			}
		}

		url = "file:///" + m_photo.m_thumbPath;
		www = new WWW (url);
		yield return www;
		if (www.error != null)
		{
			Logger.Log(www.error + "," + url + "," + exists);	
		}
		else
		{
			Texture2D tex = www.texture;
			// A ratio of exactly 1.0 counts as not yet measured and is replaced by height over
			// width; for example, 600 high and 800 wide gives 0.75.
			if(null != tex && m_photo.m_ratio == 1.0f)
			{
				m_photo.m_ratio = (float)tex.height / (float)tex.width;
			}
			RawImage outer = GameObject.Find (this.name + "/Image/RawImage").GetComponent<RawImage>();
			outer.texture = tex;
		}
	}

	/// <summary>
	/// Textures are not freed along with their GameObject, so the tile's texture is destroyed here
	/// explicitly.
	/// </summary>
	public void DestroyMe()
	{
		GameObject go = GameObject.Find (this.name + "/Image/RawImage");
		if(null != go)
		{
			RawImage ri = go.GetComponent<RawImage>();
			if(null != ri && null != ri.texture)
			{
				Destroy(ri.texture);
			}
			ri = null;
		}
	}
}
