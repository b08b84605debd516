/*
 * Drives the profile screen: shows or hides the user panels by login state, switches between
 * read-only text and edit fields, and sends edits to NetAccess as "edit_user". The UserData given
 * by SetUserData is the shared model and must be set before Start runs. m_isEdit decides whether
 * the edit or the save button shows. RefreshUserView copies accepted inputs back into the model
 * after the server answers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UserHome:MonoBehaviour
{
	public GameObject m_userInfo;
	public GameObject m_diskSpace;
	public GameObject m_btnEdit;
	public GameObject m_btnSave;
	public GameObject m_inputUserName;
	public GameObject m_inputSignature;
	public GameObject m_infoEdit;
	public Text[] m_textList;
	public InputField[] m_inputList;
	public Toggle[] m_sexToggleList;
	public GameObject m_btnQuit;
	bool m_isEdit=false;
	UserData m_userData;
	void Start()
	{
		ShowUserHome();
	}
	/// <summary>
	/// When logged out, the profile is reset and erased from PlayerPrefs before the panels hide.
	/// When logged in, the loading indicator is turned off.
	/// </summary>
	public void ShowUserHome()
	{
		if(!NetData.m_isLogin)
		{
			m_userData.Init();
			ShowUserView(false);
		}
		else
		{
			SendMessage ("CtrlLoading", false, SendMessageOptions.RequireReceiver);
			ShowUserView(true);
		}
	}

	public void ShowEdit()
	{
		m_isEdit=!m_isEdit;
		SetInputWithData();
		ShowEditView(m_isEdit);
		ShowEditButton();
	}
	/// <summary>
	/// Layout for edit_user: 0 id, 1 password, 2 empty, 3 mobile, 4 area, 5 address, 6 signature, 7
	/// Weixin, 8 QQ, 9 sex index (-1 for none), 10 birthday, 11 nickname. m_inputList holds
	/// nickname, signature, mobile, address and area at 0..4.
	/// </summary>
	public void Save()
	{
		object[] data=new object[12];
		data[0]=m_userData.UserId;
		data[1]=NetData.m_password;
		data[2]=string.Empty;
		data[3]=m_inputList[2].text;
		data[4]=m_inputList[4].text;
		data[5]=m_inputList[3].text;
		data[6]=m_inputList[1].text;
		data[7]=m_userData.Weixin;
		data[8]=m_userData.QQ;
		data[9]=GetSexIndex().ToString();
		data[10]=m_userData.Birthday;
		data[11]=m_inputList[0].text;
		object[] args=new object[2];
		args[0]="edit_user";
		args[1]=data;
		SendMessage("NetAccess", args, SendMessageOptions.RequireReceiver);
	}
	/// <summary>
	/// On success, only non-empty inputs and a chosen sex overwrite the model before it is saved
	/// and redrawn. Edit mode ends in every case.
	/// </summary>
	public void RefreshUserView(bool isSuccess)
	{
		if(isSuccess)
		{
			if(!string.IsNullOrEmpty(m_inputList[0].text))
			{
				m_userData.UserNick=m_inputList[0].text;
			}
			if(!string.IsNullOrEmpty(m_inputList[1].text))
			{
				m_userData.Sign=m_inputList[1].text;
			}
			if(!string.IsNullOrEmpty(m_inputList[2].text))
			{
				m_userData.Mobile=m_inputList[2].text;
			}
			if(!string.IsNullOrEmpty(m_inputList[3].text))
			{
				m_userData.Address=m_inputList[3].text;
			}
			if(!string.IsNullOrEmpty(m_inputList[4].text))
			{
				m_userData.Area=m_inputList[4].text;
			}
			if(GetSexIndex()!=-1)
			{
				m_userData.Sex=GetSexIndex().ToString();
			}
			m_userData.SaveUserInfo();
			SetTextWithData();
		}
		m_isEdit=false;
		ShowEditView(m_isEdit);
		ShowEditButton();
	}
	public void SetUserData(UserData data)
	{
		m_userData=data;
	}
	#region tools
	private int GetSexIndex()
	{
		int index=-1;
		for(int i=0;i<m_sexToggleList.Length;i++)
		{
			if(m_sexToggleList[i].isOn)
			{
				index=i;
				break;
			}
		}
		return index;
	}
	private void ShowEditView(bool value)
	{
		m_inputUserName.SetActive(value);
		m_inputSignature.SetActive(value);
		m_infoEdit.SetActive(value);
	}
	private void ShowUserView(bool value)
	{
		m_userInfo.SetActive(value);
		m_diskSpace.SetActive(value);
		m_btnQuit.SetActive(value);
		ShowEditButton();
		SetTextWithData();
	}
	void SetInputWithData()
	{
		m_inputList[0].text=m_userData.UserNick;
		m_inputList[1].text=m_userData.Sign;
		m_inputList[2].text=m_userData.Mobile;
		m_inputList[3].text=m_userData.Address;
		m_inputList[4].text=m_userData.Area;
		int sex;
		StartCoroutine(ToggleSet(int.TryParse(m_userData.Sex, out sex)?sex:-1));
	}
	/// <summary>
	/// The zero-based sex code selects its toggle; -1, from an unparsable code, turns all of them
	/// off. A frame passes after each toggle.
	/// </summary>
	IEnumerator ToggleSet(int index)
	{
		for(int i=0;i<m_sexToggleList.Length;i++)
		{
			if(i!=index)
			{
				m_sexToggleList[i].isOn=false;
			}
			else
			{
				m_sexToggleList[i].isOn=true;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	private void SetTextWithData()
	{
		SetUserInfo(m_textList[0],m_userData.UserNick);
		SetUserInfo(m_textList[1],m_userData.Sign);
		SetUserInfo(m_textList[2],m_userData.Mobile);
		SetUserInfo(m_textList[3],m_userData.GetSex());
		SetUserInfo(m_textList[4],m_userData.Area);
		SetUserInfo(m_textList[5],m_userData.Address);
	}
	/// <summary>
	/// Hides both buttons, then shows Edit or Save only for a logged-in user.
	/// </summary>
	private void ShowEditButton()
	{
		m_btnEdit.SetActive(false);
		m_btnSave.SetActive(false);
		if(NetData.m_isLogin)
		{
			if(!m_isEdit)
			{
				m_btnEdit.SetActive(true);
			}
			else
			{
				m_btnSave.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Empty or null values show "-".
	/// </summary>
	private void SetUserInfo(Text txt, string info)
	{
		if(string.IsNullOrEmpty(info))
		{
			txt.text="-";
		}
		else
		{
			txt.text=info;
		}
	}
	#endregion
}
