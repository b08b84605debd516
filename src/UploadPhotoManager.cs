/*
 * Lets a user pick a photo and a video, uploads each through SaveToCloud, then submits the photo
 * record as an add or an edit and updates the local albums. m_type (1 photo, 2 video), set by
 * PickMedia, routes GetMediaPath, SetLoadProgress, OnCloudLoaded and OnCloudLoadFailed to the
 * matching path and panel. m_isLoading blocks picks, uploads and submits while an upload runs.
 * Init must supply the album collection before the category dropdown is filled. AddPhotoHandler
 * reads back the eleven-slot data array that SubmitPhotoInfo writes.
 */
using System;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UploadPhotoManager :MonoBehaviour 
{
	public GameObject m_panelBase;
	public GameObject m_panelAdvance;
	public InputField m_txtTitle;
	public InputField m_desc;
	public Text m_txtPercent1;
	public Text m_txtPercent2;
	public Image m_imgPercent1;
	public Image m_imgPercent2;
	public Dropdown m_combCate;
	public Toggle[] m_toggleArr;
	public Toggle[] m_modeArr;
	public Toggle[] m_poseArr;
	public Toggle[] m_ratioArr;
	public Toggle m_toggleAuth;
	TextureUtil m_util;
	AlbumsCollection m_albumCollection;
	string m_photoPath;
	string m_videlPath;
	string m_photoUrl;
	string m_videlUrl;
	object[] data;
	bool m_isLoading;
	int m_type;
	/// <summary>
	/// Starts at -1, so the first SwitchPanel call with 0 or 1 always changes the panels.
	/// </summary>
	int m_index=-1;
	string m_key;
	string m_fileKey;
	/// <summary>
	/// Holds "add" or "update". SubmitPhotoInfo picks add_photo or edit_photo from it, and
	/// AddPhotoHandler moves a photo between albums only on "update".
	/// </summary>
	string m_updateOrAdd;
	string m_photoid;
	/// <summary>
	/// Category the edited photo had when loaded. AddPhotoHandler compares it with the submitted
	/// category to remove the photo from its old album.
	/// </summary>
	string m_cateid;
	List<string> m_cateList=new List<string>();
	void Start()
	{
		m_util=new TextureUtil();
	}
	public void Init(AlbumsCollection value)
	{
		m_albumCollection=value;
	}
	/// <summary>
	/// Resets the form for a new photo: clears paths, uploaded keys, progress and text, shows the
	/// base panel and rebuilds the category list.
	/// </summary>
	public void ClearUploadView()
	{
		Debug.Log("visible...");
		m_photoPath=string.Empty;
		m_videlPath=string.Empty;
		m_photoUrl=string.Empty;
		m_videlUrl=string.Empty;
		m_txtPercent1.text=string.Empty;
		m_txtPercent2.text=string.Empty;
		m_txtTitle.text=string.Empty;
		m_desc.text=string.Empty;
		SwitchPanel(0);
		m_updateOrAdd = "add";
		GenOptionDataWithUploadManager();
	}
	#region Edit Photo Data
	/// <summary>
	/// Fills the form to edit an existing photo. args uses the same layout as the array
	/// SubmitPhotoInfo builds, with the photo id at index 10, so it needs at least 11 items.
	/// </summary>
	public void LoadPhotoData(object[] args)
	{
		GenOptionDataWithUploadManager();
		data=new object[11];
		data[0]=args[0];
		data[1]=args[1];
		m_cateid=args[1].ToString();
		data[2]=args[2];
		data[3]=args[3];
		data[4]=args[4];
		data[5]=args[5];
		data[6]=args[6];
		data[7]=args[7];
		data[8]=args[8];
		data[9]=args[9];
		m_photoid=args[10].ToString();
		m_updateOrAdd="update";
		m_photoUrl=data[2].ToString();
		m_videlUrl=data[3].ToString();
		m_txtTitle.text=data[4].ToString();
		m_desc.text=data[5].ToString();
		SwitchPanel(0);
		// Runs as a coroutine because SwitchToggleState waits one frame per toggle.
		StartCoroutine(UpdateToggles());
	}

	IEnumerator UpdateToggles()
	{
		// Stored selections are 1-based (see GetToggleSelected), so 1 is subtracted. A stored 0
		// gives -1, which turns every toggle off.
		yield return StartCoroutine(SwitchToggleState(m_modeArr, int.Parse(data[6].ToString())-1));
		yield return StartCoroutine(SwitchToggleState(m_poseArr, int.Parse(data[7].ToString())-1));
		// A ratio that the image's own replaced (code 1) is no whole number.
		float ratio=float.Parse(data[8].ToString());
		// For example, "2" selects toggle index 1, while "1.5" selects index 0.
		yield return StartCoroutine(SwitchToggleState(m_ratioArr, (ratio==Mathf.Floor(ratio)?(int)ratio:1)-1));
		yield return StartCoroutine(SwitchAuthToggleState(int.Parse(data[9].ToString())));

	}
	#endregion
	#region switch panel
	/// <summary>
	/// Index 0 shows the base panel and 1 the advanced one. Repeating the current index does
	/// nothing, and any other value is stored without changing either panel.
	/// </summary>
	public void SwitchPanel(int value)
	{
		if(m_index==value)
		{
			return;
		}
		m_index=value;
		if(m_index==0)
		{
			m_panelBase.SetActive(true);
			m_panelAdvance.SetActive(false);
		}
		else if(m_index==1)
		{
			m_panelBase.SetActive(false);
			m_panelAdvance.SetActive(true);
		}
	}
	#endregion
	#region upload media
	/// <summary>
	/// Builds the pair [local file path, cloud key] for SaveToCloud, where the key is m_key plus
	/// the file's extension. That key is recorded as the photo or video URL sent on submit. Nothing
	/// is uploaded while another upload runs, when the path for the type is empty, or for a type
	/// other than 1 or 2.
	/// </summary>
	public void UpLoadMedia(int type)
	{
		if(m_isLoading)
		{
			return;
		}
		m_type=type;
		string[] strArr=new string[2];
		if(m_type==1)
		{
			if(string.IsNullOrEmpty(m_photoPath))
			{
				return;
			}
			string ext=GetFileExt(m_photoPath);
			strArr[0]=m_photoPath;
			strArr[1]=m_key+"."+ext;
			Logger.Log(m_photoPath+","+m_type+","+strArr[1]);
			m_photoUrl=strArr[1];
			m_fileKey=strArr[1];
		}
		else if(m_type==2)
		{
			if(string.IsNullOrEmpty(m_videlPath))
			{
				return;
			}
			string ext=GetFileExt(m_videlPath);
			strArr[0]=m_videlPath;
			strArr[1]=m_key+"."+ext;
			Logger.Log(m_videlPath+","+m_type+","+strArr[1]);
			m_videlUrl=strArr[1];
			m_fileKey=strArr[1];
		}
		else
		{
			return;
		}
		// Cleared again by OnCloudLoaded or OnCloudLoadFailed.
		m_isLoading=true;
		SendMessage ("SaveToCloud", strArr, SendMessageOptions.RequireReceiver);
	}
	/// <summary>
	/// Returns the text after the last dot, e.g. "a/b.c.png" gives "png"; a path without a dot
	/// comes back whole.
	/// </summary>
	private string GetFileExt(string filePath)
	{
		string[] strArr=filePath.Split('.');
		string ext=strArr[strArr.Length-1];
		return ext;
	}
	public void OnCloudLoaded(int value)
	{
		m_isLoading=false;
		if(m_type==1)
		{
			m_txtPercent1.text="上传完毕。";
		}
		else
		{
			m_txtPercent2.text="上传完毕。";
		}
	}
	/// <summary>
	/// value is read as a 0..1 fraction. For example, 0.456 shows "45%" and sets the fill to 0.544,
	/// so the bar empties as the upload advances.
	/// </summary>
	public void SetLoadProgress(float value)
	{
		Debug.Log(value);
		if(m_type==1)
		{
			m_txtPercent1.text=Mathf.FloorToInt(value*100)+"%";
			m_imgPercent1.fillAmount=1f-value;
		}
		else
		{
			m_txtPercent2.text=Mathf.FloorToInt(value*100)+"%";
			m_imgPercent2.fillAmount=1f-value;
		}
	}
	public void OnCloudLoadFailed(float value)
	{
		Debug.Log(value);
		m_isLoading=false;
		if(m_type==1)
		{
			m_txtPercent1.text="上传失败！";
		}
		else
		{
			m_txtPercent2.text="上传失败！";
		}
	}
	#endregion
	#region Submit photo info
	/// <summary>
	/// Sends nothing unless a category is selected, both photo and video keys exist and no upload
	/// is running. Toggle groups go out as 1-based indexes with 0 for none, and the auth toggle as
	/// "1" or "0".
	/// </summary>
	public void SubmitPhotoInfo()
	{
		string cateid=GetCombSelect();
		if(string.IsNullOrEmpty(cateid))
		{
			return;
		}
		if(string.IsNullOrEmpty(m_photoUrl))
		{
			return;
		}
		if(string.IsNullOrEmpty(m_videlUrl))
		{
			return;
		}
		if(m_isLoading)
		{
			return;
		}
		data=new object[11];
		data[0]=NetData.m_userId;
		data[1]=cateid;
		data[2]=m_photoUrl;
		data[3]=m_videlUrl;
		data[4]=m_txtTitle.text;
		data[5]=m_desc.text;	
		data[6]=GetToggleSelected(m_modeArr).ToString();
		data[7]=GetToggleSelected(m_poseArr).ToString();
		data[8]=GetToggleSelected(m_ratioArr).ToString();
		data[9]=(m_toggleAuth.isOn?1:0).ToString();
		data[10]=m_photoid;
		Logger.Log("SubmitPhotoInfo...");
		object[] args=new object[2];
		args[0]="add_photo";
		if(m_updateOrAdd=="update")
		{
			args[0]="edit_photo";
		}
		args[1]=data;
		m_txtPercent1.text=string.Empty;
		m_txtPercent2.text=string.Empty;
		Logger.Log("1SubmitPhotoInfo...");
		SendMessage("NetAccess", args, SendMessageOptions.RequireReceiver);
	}
	public void UploadPhotoSuccess(string id)
	{
		AddPhotoHandler(id);
	}
	/// <summary>
	/// Builds a Photo from the last submitted data array, so it must follow SubmitPhotoInfo; an id
	/// of "-1" keeps the id loaded for editing. The photo goes into the submitted category's album.
	/// If an edit changed the category, the photo is deleted from its old album. The form state is
	/// then cleared and Navigate is sent with 0.
	/// </summary>
	private void AddPhotoHandler(string id)
	{
		string _cateid=data[1].ToString();
		Photo _photo=new Photo();
		if(id=="-1")
		{
			_photo.m_photoId=m_photoid;
		}
		else
		{
			_photo.m_photoId=id;
		}
		_photo.m_imgUrl=ConfigData.m_baseUrl+"/"+data[2].ToString();
		_photo.m_localPath=Application.persistentDataPath+"/"+NetData.m_userId+"/"+data[2].ToString();
		// Same folder and file name ScaleTexture wrote the thumbnail to, since the uploaded photo
		// key is m_key plus ".jpg".
		_photo.m_thumbPath=Application.persistentDataPath+"/thumb/"+NetData.m_userId+"/"+data[2].ToString();
		_photo.m_videoUrl=ConfigData.m_baseUrl+"/"+data[3].ToString();
		_photo.m_name=data[4].ToString();
		_photo.m_desc=data[5].ToString();
		_photo.m_authRule=data[9].ToString();
		_photo.m_ratio=float.Parse(data[8].ToString());
		_photo.m_pose=int.Parse(data[7].ToString());
		_photo.m_mode=int.Parse(data[6].ToString());
		Album _album=m_albumCollection.FindAlbum(NetData.m_userId, _cateid);
		if(_album!=null)
		{
			_album.AddOrEditPhoto(_photo);
		}
		if(m_updateOrAdd=="update"&&_cateid!=m_cateid)
		{
			_album=m_albumCollection.FindAlbum(NetData.m_userId, m_cateid);
			if(_album!=null)
			{
				_album.DeletePhoto(m_photoid);
			}
		}
		data=null;
		m_photoUrl=string.Empty;
		m_videlUrl=string.Empty;
		m_photoid=string.Empty;
		m_cateid=string.Empty;
		m_txtPercent1.text=string.Empty;
		m_txtPercent2.text=string.Empty;
		SendMessage ("Navigate", 0, SendMessageOptions.RequireReceiver);
	}
	#endregion
	#region Get media file
	/// <summary>
	/// Asks PickFromNative for a file of the given type. The chosen path comes back through
	/// GetMediaPath, which relies on the m_type set here.
	/// </summary>
	public void PickMedia(int type)
	{
		if(m_isLoading)
		{
			return;
		}
		string[] args=new string[1];
		args[0]=type.ToString();
		m_type=type;
		SendMessage("PickFromNative",args, SendMessageOptions.RequireReceiver);
	}
	/// <summary>
	/// Each pick gets a fresh key. A photo is first reduced to a thumbnail, and that thumbnail file
	/// is what gets uploaded. Other m_type values are ignored.
	/// </summary>
	public void GetMediaPath(string path)
	{
		if(m_type == 1)
		{
			m_key=GenKey();
			m_photoPath=path;
			m_txtPercent1.text="开始上传到云空间...";
			ScaleTexture(m_photoPath);
			UpLoadMedia(m_type);
		}
		else if(m_type == 2)
		{
			m_key=GenKey();
			m_videlPath=path;
			m_txtPercent2.text="开始上传到云空间...";
			UpLoadMedia(m_type);
		}
	}
	/// <summary>
	/// Writes a JPEG copy of the picked image to persistentDataPath/thumb/&lt;user
	/// id&gt;/&lt;m_key&gt;.jpg and points m_photoPath at it, so the upload carries ".jpg" whatever
	/// the source format.
	/// </summary>
	private void ScaleTexture(string path)
	{
		string filename=m_key+".jpg";
		string thumbPath=Application.persistentDataPath+"/thumb/"+NetData.m_userId+"/"+filename;
		// The 2x2 size is replaced when LoadImage reads the file's real dimensions.
		Texture2D texture=new Texture2D(2,2);
		byte[] bytes=File.ReadAllBytes(path);
		texture.LoadImage(bytes);
		int newWidth=texture.width;
		bool resize=false;
		// Width is capped first. When only the height is too large, the width is scaled so the
		// height would meet the limit; e.g. with a limit of 200, a 100x400 image gets width
		// 200*100/400 = 50, truncated by the int cast.
		if(texture.width>ConfigData.THUMB_WIDTH)
		{
			newWidth=ConfigData.THUMB_WIDTH;
			resize=true;
		}
		else if(texture.height>ConfigData.THUMB_WIDTH)
		{
			newWidth=(int)((float)ConfigData.THUMB_WIDTH*texture.width/texture.height);
			resize=true;
		}
		if(resize)
		{
			TextureUtil util=new TextureUtil();
			util.SaveThumb(texture, thumbPath, newWidth);
		}
		else
		{
			bytes = texture.EncodeToJPG ();
			Directory.CreateDirectory(Path.GetDirectoryName(thumbPath));
			File.WriteAllBytes(thumbPath, bytes);
		}
		// Frees the temporary texture; only the file on disk is kept.
		Destroy(texture);
		m_photoPath=thumbPath;
	}
	#endregion
	#region combox option data
	/// <summary>
	/// Lists only the logged-in user's albums, from the last index to the first, and keeps
	/// m_cateList in the same order as the options so GetCombSelect can map an option back to a
	/// category id. When nobody is logged in, both lists stay empty.
	/// </summary>
	public void GenOptionDataWithUploadManager()
	{
		m_combCate.options.Clear();
		m_cateList.Clear();
		if(NetData.m_isLogin)
		{
			Dropdown.OptionData _data;
			int num=m_albumCollection.AlbumList().Count;
			if(num>0)
			{
				for(int i=num-1;i>=0;i--)
				{
					if(m_albumCollection.AlbumList()[i].m_userId==NetData.m_userId)
					{
						_data=new Dropdown.OptionData();
						_data.text=m_albumCollection.AlbumList()[i].m_albumName;
						m_combCate.options.Add(_data);
						m_cateList.Add(m_albumCollection.AlbumList()[i].m_albumCateId);
					}
				}
				m_combCate.captionText.text=m_albumCollection.AlbumList()[NetData.m_currentAlbumIndex].m_albumName;
				// Because of the reversal, album i sits at option Count-1-i when every album is
				// the user's; e.g. 5 albums with current index 1 select option 3.
				m_combCate.value=m_albumCollection.AlbumList().Count-NetData.m_currentAlbumIndex-1;
			}
			else
			{
				m_combCate.captionText.text="专辑名称";
			}
		}
	}
	/// <summary>
	/// Returns null when there is no valid selection, such as an empty list.
	/// </summary>
	private string GetCombSelect()
	{
		int index=m_combCate.value;
		if(index>-1&&index<m_cateList.Count)
		{
			return m_cateList[index];
		}
		return null;
	}
	#endregion
	#region toggle tools
	/// <summary>
	/// Returns the 1-based index of the first toggle that is on, or 0 when none is.
	/// </summary>
	private int GetToggleSelected(Toggle[] arr)
	{
		for(int i=0;i<arr.Length;i++)
		{
			if(arr[i].isOn)
			{
				return i+1;
			}
		}
		return 0;
	}
	/// <summary>
	/// value is zero-based. Before each toggle it waits for the end of a frame, then turns on only
	/// the matching toggle and turns off the rest, leaving toggles already in the right state
	/// untouched.
	/// </summary>
	IEnumerator SwitchToggleState(Toggle[] toggleArr,int value)
	{
		for(int i=0;i<toggleArr.Length;i++)
		{
			yield return new WaitForEndOfFrame();
			if(i==value&&!toggleArr[i].isOn)
			{
				toggleArr[i].isOn=true;
			}
			else if(i!=value&&toggleArr[i].isOn)
			{
				toggleArr[i].isOn=false;
			}
		}
	}
	/// <summary>
	/// 1 turns the auth toggle on, 0 turns it off, and other values leave it unchanged.
	/// </summary>
	IEnumerator SwitchAuthToggleState(int value)
	{
		yield return new WaitForEndOfFrame();
		if(value==1)
		{
			if(!m_toggleAuth.isOn)
			{
				m_toggleAuth.isOn=true;
			}
		}
		else if(value==0)
		{
			if(m_toggleAuth.isOn)
			{
				m_toggleAuth.isOn=false;
			}
		}
	}
	#endregion
	/// <summary>
	/// Four random digits from 1000 to 9998 (Random.Range excludes its int upper bound), followed
	/// by whole seconds since the Unix epoch; used as the cloud file name.
	/// </summary>
	private string GenKey()
	{
		var ts = DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, 0);
		return UnityEngine.Random.Range(1000,9999).ToString()+Convert.ToInt64(ts.TotalSeconds).ToString();
	}
}
