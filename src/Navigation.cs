/*
 * Switches the app between screens by numeric index and keeps the toggle sprites, album dropdown
 * and load flow in step. Navigate hides every panel, clears AR targets and albums through Main,
 * then shows the panels for the new index. Many follow-ups go out by SendMessage to other
 * components on this GameObject. A scanned code is held in m_businessId until StartLoadConfig or
 * HideLoadTip clears it. The dropdown lists albums in reverse, so position p maps to album
 * count-1-p.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Navigation : MonoBehaviour {

	public GameObject m_panelMainButton;
	public GameObject m_panelTop;
	public GameObject m_panelNewPhoto;
	public GameObject m_panelFind;
	public GameObject m_panelMy;
	public GameObject m_panelPhoto;
	public GameObject m_panelLogin;
	public GameObject m_panelNewAlbum;
	public Dropdown m_DropDown;
	public GameObject m_panelPhotoList;
	public GameObject m_menu;

	public Text m_userName1;
	public Text m_userName0;

	public Toggle[] m_mainToggleArray;
	public Image[] m_mainBtnArray;
	public Sprite[] m_mainBtnSpriteArray;

    public GameObject m_eyeglass;

    private Main m_main;
	private AlbumsCollection m_albumCollection;
	/// <summary>
	/// Starts at -1, so the first Navigate call always passes the same-index check.
	/// </summary>
	private int m_index = -1;
	private string m_businessId = string.Empty;
	private bool m_isUpdateState;
	private bool m_isUpdateNavigateState;

	/// <summary>
	/// Snapshot of eight panels' active states, taken when the GUI is hidden and restored when it
	/// is shown. m_panelPhotoList is not part of it.
	/// </summary>
	private bool[] m_guiActiveValues = new bool[8];

	void Start()
	{
	}

	public void Init( AlbumsCollection value, Main main )
	{
		m_albumCollection = value;
		m_main = main;
		m_DropDown.onValueChanged.AddListener (ClickDropdown);
	}

	/// <summary>
	/// Repeating the current index returns at once without refreshing anything.
	/// </summary>
	public void Navigate(int value)
	{
		if (m_index != value) {
			m_isUpdateNavigateState = true;
			// m_index still holds the old index here. The toggle update is suppressed when
			// returning to 0 from 3 to 6, when leaving 3 or 6, or when entering 4 or 5. For
			// example, going from 4 to 0 keeps the old sprites, while 0 to 1 updates them.
			if (value == 0 && (m_index == 3 || m_index == 4 || m_index == 5 || m_index == 6)
			    || ((m_index == 3 || value == 4 || value == 5 || m_index == 6)))
			{
				m_isUpdateNavigateState = false;
			}

			m_index = value;
		} else {
			return;
		}

		m_panelTop.SetActive (false);
		m_panelNewPhoto.SetActive (false);
		m_panelFind.SetActive (false);
		m_panelMy.SetActive (false);
		m_panelPhoto.SetActive (false);
		m_panelLogin.SetActive (false);
		m_panelNewAlbum.SetActive (false);
		m_panelPhotoList.SetActive (false);
        m_eyeglass.SetActive(false);

        // This runs after m_index is set, because SwitchCamera reads NavIndex.
        m_main.SwitchCamera();
        m_main.ClearTargetList();
        m_main.m_albumManager.DestroyAll();

		switch (m_index) {
		
		case 0:
			m_panelPhoto.SetActive (true);
			m_main.StopImageLoad ();

			m_menu.SetActive (false);
			if (NetData.m_isLogin) {
				m_userName0.text = NetData.m_username;
			} else {
				m_userName0.text = ConfigData.userID;
			}

			// SendMessage reaches components on this GameObject. With the default option, a
			// message that no component handles logs an error.
			SendMessage ("SetAlbumImageLoading", false);
			if (NetData.m_isLogin) {
				SendMessage ("GetAlbumCateList", NetData.m_userId);
			}

			break;

		case 1:
			m_main.StopImageLoad ();

			SendMessage ("SetAlbumImageLoading", false);
			if (NetData.m_isLogin) {
				m_userName1.text = NetData.m_username;
			} else {
				m_userName1.text = ConfigData.userID;
			}

			m_panelTop.SetActive (true);
            m_eyeglass.SetActive(true);
			break;

		case 2:
			UpdateLoginView ();
			break;
		
		case 3:
			m_panelNewAlbum.SetActive (true);
			break;
		
		case 4:
			SendMessage ("ClearUploadView");
			m_panelNewPhoto.SetActive (true);
            break;

		case 5:
			m_panelPhotoList.SetActive (true);
			break;
		
		case 6:
			m_panelNewPhoto.SetActive (true);
			break;
		}

		// Only indices inside the toggle array update sprites. For example, with three toggles,
		// indices 3 to 6 never do.
		if (NotOutOfIndex (m_index) && m_isUpdateNavigateState) {
			m_isUpdateState = true;
			SwitchToggleState ();
		}
	}

	/// <summary>
	/// Coroutine form of UpdateLoginView that waits to the end of the frame first.
	/// </summary>
	IEnumerator _UpdateLoginView()
	{
		yield return new WaitForEndOfFrame ();
        UpdateLoginView();
	}

	/// <summary>
	/// Shows the personal panel and, when logged out, the login panel over it. It never hides the
	/// login panel.
	/// </summary>
	private void UpdateLoginView()
	{
		m_panelMy.SetActive (true);

		if (!NetData.m_isLogin) {
			m_panelLogin.SetActive (true);
		}
	}

	/// <summary>
	/// Hiding records each panel's state first, so calls must alternate false then true. Calling
	/// true without an earlier false sets all eight panels inactive, the array's default.
	/// </summary>
	public void NavigationGUIVisible(bool value)
	{
		if (!value) {
			m_guiActiveValues [0] = m_panelMainButton.activeSelf;
			m_guiActiveValues [1] = m_panelTop.activeSelf;
			m_guiActiveValues [2] = m_panelNewPhoto.activeSelf;
			m_guiActiveValues [3] = m_panelFind.activeSelf;
			m_guiActiveValues [4] = m_panelMy.activeSelf;
			m_guiActiveValues [5] = m_panelPhoto.activeSelf;
			m_guiActiveValues [6] = m_panelLogin.activeSelf;
			m_guiActiveValues [7] = m_panelNewAlbum.activeSelf;

			m_panelMainButton.SetActive (value);
			m_panelTop.SetActive (value);
			m_panelNewPhoto.SetActive (value);
			m_panelFind.SetActive (value);
			m_panelMy.SetActive (value);
			m_panelPhoto.SetActive (value);
			m_panelLogin.SetActive (value);
			m_panelNewAlbum.SetActive (value);
		} else {
			m_panelMainButton.SetActive (m_guiActiveValues [0]);
			m_panelTop.SetActive (m_guiActiveValues [1]);
			m_panelNewPhoto.SetActive (m_guiActiveValues [2]);
			m_panelFind.SetActive (m_guiActiveValues [3]);
			m_panelMy.SetActive (m_guiActiveValues [4]);
			m_panelPhoto.SetActive (m_guiActiveValues [5]);
			m_panelLogin.SetActive (m_guiActiveValues [6]);
			m_panelNewAlbum.SetActive (m_guiActiveValues [7]);
		}
	}

	public void ShowLoadTip()
	{
		m_panelFind.SetActive (true);
	}

	public void HideLoadTip()
	{
		m_panelFind.SetActive (false);
		m_businessId = string.Empty;
    }

	/// <summary>
	/// Shows the scanned id as the title, resets the dropdown and clears ConfigData. It then
	/// requests the photo list config with {id, "no options", 1, 1} and clears m_businessId so the
	/// next code is accepted.
	/// </summary>
	public void StartLoadConfig()
	{
		m_userName1.text = m_businessId;
		ClearDropDown ();
		m_panelFind.SetActive (false);

		object[] args = {m_businessId, "no options", 1, 1};

		ConfigData.ClearConfigData();

		SendMessage ("GetPhotoListConfig", args);
		m_businessId = string.Empty;
	}

	/// <summary>
	/// Ignores a code while another is pending. Otherwise it sets m_reqState to 2 and sends
	/// SHOW_USER with the code. FormManager builds that form from index 0 only, so the null second
	/// slot is not read there.
	/// </summary>
	public void NavigationReqUserInfo(string barcode)
	{
		if (m_businessId.Length > 0)
		{
			return;
		}

		m_businessId = barcode;
		NetData.m_reqState = 2;

		object[] userData = {m_businessId, null};
		object[] args = {APIConst.SHOW_USER, userData};

		SendMessage ("NetAccess", args);
	}

	public void MenuVisible()
	{
		if (NetData.m_isLogin) {
			m_menu.SetActive (!m_menu.activeSelf);
		}
	}

	/// <summary>
	/// Menu item i maps to navigation index i + 3, so the first item opens index 3.
	/// </summary>
	public void OnMenuSelect(int index)
	{
		Debug.Log ("Selectable..." + (index + 3));	
		m_menu.SetActive (false);

		if (NetData.m_isLogin) {
			Navigate (index + 3);			// navigtion setting uploads
		}
	}

	/// <summary>
	/// Sets m_index directly, bypassing Navigate, so no panels are hidden and no targets are
	/// cleared. Closing the view asks the upload manager to rebuild its options.
	/// </summary>
	public void ShowOrHideNewAlbumView(bool value)
	{
		m_index = 3;
		m_panelNewAlbum.SetActive (value);
		if (!value) {
			m_main.m_uploadManager.GenOptionDataWithUploadManager ();
		}
	}

	/// <summary>
	/// Returns to 0 from index 3 or 4, and to 5 from index 6. Any other index does nothing.
	/// </summary>
	public void BackFromNewPhotoView()
	{
		if (m_index == 3) {
			Navigate (0);
		} else if (m_index == 4) {
			Navigate (0);
		} else if (m_index == 6) {
			Navigate (5);
		}
	}

	public int NavIndex()
	{
		return m_index;
	}

	/// <summary>
	/// Toggles the login panel, but lets it open only when the user is logged out. Closing is
	/// always allowed.
	/// </summary>
	public void ShowLoginView()
	{
		bool v = m_panelLogin.activeSelf;
		v = !v;
		if ((v && !NetData.m_isLogin) || !v) {
			m_panelLogin.SetActive (v);
		}
	}

	public void LogoutHandler()
	{
		if (NetData.m_isLogin) {
			m_main.Exit ();		
			UpdateLoginView ();
		}
	}

	/// <summary>
	/// Albums are added last first. With 3 albums and m_currentAlbumIndex 0, album 0 is at position
	/// 2, which becomes the selection. Setting value here leaves the listener attached, so a
	/// changed value fires ClickDropdown.
	/// </summary>
	public void GenOptionData()
	{
		m_DropDown.options.Clear ();
		if (NetData.m_isLogin && NetData.m_userId == ConfigData.userID) {
			//------Dropdown Select: from top-down-----
			Dropdown.OptionData option;
			int albumCount = m_albumCollection.AlbumList().Count;
			if (albumCount > 0) {
				for (int i = albumCount - 1; i >= 0; --i) {
					option = new Dropdown.OptionData ();
					option.text = m_albumCollection.AlbumList () [i].m_albumName;
					m_DropDown.options.Add (option);
				}
				m_DropDown.captionText.text = m_DropDown.options [(albumCount - NetData.m_currentAlbumIndex - 1)].text;
				m_DropDown.value = albumCount - NetData.m_currentAlbumIndex - 1;
			} else {
				// Placeholder caption shown when the owner has no albums.
				m_DropDown.captionText.text = "专辑名称";
			}
		}
		else
		{
			m_DropDown.captionText.text = "专辑名称";
		}

	}

	private void ClearDropDown()
	{
		m_DropDown.options.Clear ();
		Dropdown.OptionData option = new Dropdown.OptionData ();
		option.text = "专辑名称";
		m_DropDown.options.Insert (0, option);

		m_DropDown.captionText.text = m_DropDown.options [0].text;
		// The listener is detached while value is reset to 0, so the reset does not trigger
		// ClickDropdown and rebuild ConfigData.
		m_DropDown.onValueChanged.RemoveListener (ClickDropdown);
		m_DropDown.value = 0;
		m_DropDown.onValueChanged.AddListener (ClickDropdown);
	}

	/// <summary>
	/// Maps position back to an album with count-index-1; for example, with 3 albums, position 0 is
	/// album 2. The album's photos are copied into all eight ConfigData lists in one pass so their
	/// indices line up, then targets are cleared and image loading starts.
	/// </summary>
	private void ClickDropdown(int index)
	{
		if (index > -1) {
			ConfigData.m_imgUrlList.Clear();
			ConfigData.m_imgLocalPathList.Clear();
			ConfigData.m_thumbPathList.Clear();
			ConfigData.m_nameList.Clear();
			ConfigData.m_VideoList.Clear();
			ConfigData.m_RatioList.Clear();
			ConfigData.m_poseList.Clear();
			ConfigData.m_modeList.Clear();

			int count = m_albumCollection.AlbumList().Count;
			for (int i = 0; i < m_albumCollection.AlbumList()[count - index - 1].m_photoList.Count; ++i) {
				Photo photo = m_albumCollection.AlbumList ()[count - index - 1].m_photoList [i];
				ConfigData.m_imgUrlList.Add (photo.m_imgUrl);
				ConfigData.m_imgLocalPathList.Add( photo.m_localPath );
				ConfigData.m_thumbPathList.Add( photo.m_thumbPath );
				ConfigData.m_nameList.Add (photo.m_photoId);
				ConfigData.m_VideoList.Add (photo.m_videoUrl);
				ConfigData.m_RatioList.Add (photo.m_ratio);
				ConfigData.m_poseList.Add (photo.m_pose);
				ConfigData.m_modeList.Add (photo.m_mode);
			}

			m_main.ClearTargetList ();
			m_main.StartImageLoad ();
		}
	}

	private bool NotOutOfIndex(int value)
	{
		if (value > -1 && value < m_mainToggleArray.Length) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Resets every button to its normal sprite, then gives the current button the sprite at 3 +
	/// index, so index 1 uses sprite 4.
	/// </summary>
	private void SwitchToggleState()
	{
		for (int i = 0; i < m_mainBtnArray.Length; ++i) {
			m_mainBtnArray [i].sprite = m_mainBtnSpriteArray [i];
		}

		m_mainBtnArray [m_index].sprite = m_mainBtnSpriteArray [3 + m_index];

		// Navigate sets the flag just before calling here, so OnCompleteUpdateNavigationState is
		// sent once per updating navigation.
		if (m_isUpdateState) {
			m_isUpdateState = false;

			SendMessage ("OnCompleteUpdateNavigationState");
		}
	}
}
