/*
 * Checks the login form and hands the credentials to NetAccess as a "login" request, showing the
 * loading indicator first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserLogin:MonoBehaviour 
{
	public InputField m_inputName;
	public InputField m_inputPsw;
	void Start()
	{
		Init();
	}
	public void Init()
	{
		m_inputName.characterLimit=20;
		m_inputPsw.characterLimit=20;
		m_inputPsw.contentType=InputField.ContentType.Password;
	}
	/// <summary>
	/// Silently ignores names shorter than 5 characters or passwords shorter than 6; Init caps both
	/// at 20. The credentials are also kept in NetData's backup fields.
	/// </summary>
	public void StartLogin()
	{
		string name=m_inputName.text;
		string psw=m_inputPsw.text;
		if(string.IsNullOrEmpty(name)||name.Length<5)
		{
			return;
		}
		if(string.IsNullOrEmpty(psw)||psw.Length<6)
		{
			return;
		}
		NetData.m_usernameBackup=name;
		NetData.m_passwordBackup=psw;
		object[] user=new object[2];
		user[0]=name;
		user[1]=psw;
		object[] args=new object[2];
		args[0]="login";
		args[1]=user;
		SendMessage ("CtrlLoading", true, SendMessageOptions.RequireReceiver);
		SendMessage("NetAccess", args, SendMessageOptions.RequireReceiver);
	}
}
