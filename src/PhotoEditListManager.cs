/*
 * Shows one album's photos as an editable grid and handles album and photo deletion.
 * ShowPhotoEditList picks the album, and ShowPhotoList rebuilds every tile from it. Deletes are
 * sent as NetAccess messages and completed by DeleteAlbumCateSuccess and AlbumDeletePhotoHandler
 * when WebResponseHandler sends them on the same GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PhotoEditListManager : MonoBehaviour 
{
	public GameObject m_photoItemPrefab;
	public Transform m_container;
	public Text m_title; 
	public Text m_desc;
	public Text m_date;
	
	string m_albumid;
	int m_index;
	List<PhotoEditItem> m_photoList = new List<PhotoEditItem>();
	AlbumsCollection m_albumCollection;

	public Main m_main;
	void Start () 
	{
	
	}

	public void Init(Main main)
	{
		m_main = main;
	}

	public void ShowPhotoEditList(AlbumsCollection collection, string albumid)
	{
		m_albumCollection = collection;
		m_albumid = albumid;
		ShowPhotoList ();
	}

	public void DeleteAlbumCate()
	{
		StartCoroutine(_DeleteAlbumCate());
    }

    /// <summary>
    /// Waits for the confirm dialog. Only OK with a selected album sends delete_cate, and the panel
    /// is destroyed on every path.
    /// </summary>
    IEnumerator _DeleteAlbumCate()
    {
        MessagePanel messBox = MessageBox.Show("警告！", "确定要删除整个影集吗？");
        while (messBox.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }
        if (null != messBox && messBox.dialog == DialogResult.OK)
        {
            if (string.IsNullOrEmpty(m_albumid))
            {
                Destroy(messBox.gameObject);
                yield break;
            }
            object[] data = { NetData.m_userId, m_albumid };
            object[] args = { "delete_cate", data };
            SendMessage("NetAccess", args);
            Destroy(messBox.gameObject);
        }
        else
        {
            Destroy(messBox.gameObject);
        }
        yield return null;
    }

    public void DeleteAlbumCateSuccess()
    {
        // Removes the album locally only after the server has confirmed, then resets the focus
        // index. With RequireReceiver, a Navigate call that nothing handles logs an error.
        m_albumCollection.DeleteAlbum(m_albumid);
        NetData.m_currentAlbumIndex = 0;
        SendMessage("Navigate", 0, SendMessageOptions.RequireReceiver);
    }

    void ShowPhotoList()
	{
		// The current tiles stay as they are if the album can't be found.
		Album album = m_albumCollection.FindAlbum (NetData.m_userId, m_albumid);
		if(album == null)
		{
			return;
		}
		DestroyAll();
		m_title.text = album.m_albumName;
		m_desc.text = album.m_desc;
		m_date.text = album.m_dateTime;
		foreach(Photo p in album.m_photoList)
		{
			GameObject go = (GameObject)Object.Instantiate(m_photoItemPrefab, this.transform.position, Quaternion.identity);
			go.name = "PhotoEditItem_" + p.m_photoId;
			go.transform.SetParent(m_container);
			go.transform.localScale = Vector3.one;
			PhotoEditItem item = go.AddComponent<PhotoEditItem>();
			item.Init (this, p);
			m_photoList.Add (item);		
		}
		// Two tiles per row, so the row count rounds up: 5 photos give 3 rows.
		SetContentHeight (Mathf.CeilToInt(album.m_photoList.Count / 2.0f));
	}
	
	public void DestroyAll()
	{
		foreach(PhotoEditItem item in m_photoList)
		{
			item.DestroyMe ();
			// Destroy takes effect only at the end of the frame, and new tiles created in the same
			// frame reuse this name for their path lookups, so the old object is renamed first.
			item.name = item.name + item.name + "_delete";
			Destroy(item.gameObject);
		}
		m_photoList.Clear();
	}

	void SetContentHeight(int nums)
	{
		GridLayoutGroup gl = m_container.GetComponent<GridLayoutGroup> ();
		RectTransform rt = m_container.GetComponent<RectTransform> ();
		float x = rt.sizeDelta.x;
		// Height is rows times cell height plus spacing, while the width is kept; for example, 3
		// rows of 200 with spacing 10 give 630.
		float y = nums * (gl.cellSize.y + gl.spacing.y);
		rt.sizeDelta = new Vector2 (x, y);
	}

	public void AlbumDeletePhoto(string photoid)
	{
		// Stored in NetData because the delete_photo reply carries no ids; AlbumDeletePhotoHandler
		// reads them back.
		NetData.m_cateid = m_albumid;
		NetData.m_photoid = photoid;
		object[] userData = {NetData.m_userId, photoid};
		object[] args = {"delete_photo", userData};
		SendMessage("NetAccess", args);
	}
	
	public void AlbumDeletePhotoHandler()
	{
		Album album = m_albumCollection.FindAlbum (NetData.m_userId, NetData.m_cateid);
		album.DeletePhoto (NetData.m_photoid);
		ShowPhotoList ();
	}

	/// <summary>
	/// Packs the photo into the eleven-slot array that LoadPhotoData takes, then calls Navigate(6)
	/// on m_nav.
	/// </summary>
	public void ShowPhotoEditView(string photoid)
	{
		Album album = m_albumCollection.FindAlbum (NetData.m_userId, m_albumid);
		if(album == null)
		{
			return;
		}

		Photo p = album.FindPhoto (photoid);
		if (p == null)
		{
			return;
		}
		NetData.m_currentAlbumIndex = m_albumCollection.AlbumList ().IndexOf(album);
		string[] temp;
		object[] pData = new object[11];
		pData[0] = NetData.m_userId;
		pData [1] = m_albumid;
		temp = p.m_imgUrl.Split('/');
		// Keeps the last path segment: for example, a/b/c.jpg gives c.jpg.
		pData [2] = temp [temp.Length - 1];
		temp = p.m_videoUrl.Split('/');
		pData [3] = temp [temp.Length - 1];
		pData [4] = p.m_name;
		pData [5] = p.m_desc;
		pData [6] = p.m_mode;
		pData [7] = p.m_pose;
		pData [8] = p.m_ratio;
		pData [9] = p.m_authRule;
		pData [10] = p.m_photoId;
		m_main.m_uploadManager.LoadPhotoData (pData);
		m_main.m_nav.Navigate (6);
	}

}
