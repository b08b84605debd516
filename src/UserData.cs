/*
 * Holds the signed-in user's profile as strings and keeps it in PlayerPrefs. SetUserInfo copies a
 * server Hashtable, taking id and user name from NetData, and saves at once. ReadUserInfo restores
 * the saved values and sets NetData's login state. Init wipes every PlayerPrefs key and resets the
 * profile to placeholders.
 */
using UnityEngine;
using System.Collections;

public class UserData 
{
	public string UserId;
	public string UserName;
	public string UserNick;
	public string Sex;
	public string Birthday;
	public string QQ;
	public string Mobile;
	public string Area;
	public string Sign;
	public string Address;
	public string Weixin;
	public string status;
	public string last_login_ip;
	public string last_login_time;
	public string reg_ip;
	public string reg_time;
	public string Child_count;
	public string child_count_all;
	public string user_count;
	public string user_count_all;
	public string photo_count;
	public string photo_count_all;
	public string cate_count;
	public string cate_count_all;
	public string type;
	public string score;
	public string login;
	public string pid;
	/// <summary>
	/// Every listed key must be present: the Hashtable indexer gives null for a missing key, and
	/// ToString then throws. An empty nickname falls back to the user name.
	/// </summary>
	public void SetUserInfo(Hashtable data)
	{
		UserId=NetData.m_userId;
		UserName=NetData.m_username;
		if(string.IsNullOrEmpty(data["nickname"].ToString()))
		{
			UserNick=UserName;
		}
		else
		{
			UserNick=data["nickname"].ToString();
		}

		Sex=data["sex"].ToString();
		Birthday=data["birthday"].ToString();
		QQ=data["qq"].ToString();
		Mobile=data["mobile"].ToString();
		Area=data["area"].ToString();
		Sign=data["sign"].ToString();
		Address=data["address"].ToString();
		Weixin=data["weixin"].ToString();
		status=data["status"].ToString();
		last_login_ip=data["last_login_ip"].ToString();
		last_login_time=data["last_login_time"].ToString();
		reg_ip=data["reg_ip"].ToString();
		reg_time=data["reg_time"].ToString();
		SaveUserInfo();
	}
	/// <summary>
	/// Stores the profile together with NetData's password under fixed key names, which
	/// ReadUserInfo reads back. PlayerPrefs.Save writes them to disk right away.
	/// </summary>
	public void SaveUserInfo()
	{
		PlayerPrefs.SetString("UserId", UserId);
		PlayerPrefs.SetString("Password", NetData.m_password);
		PlayerPrefs.SetString("UserName", UserName);
		PlayerPrefs.SetString("UserNick", UserNick);
		PlayerPrefs.SetString("Sex", Sex);
		PlayerPrefs.SetString("Birthday", Birthday);
		PlayerPrefs.SetString("QQ", QQ);
		PlayerPrefs.SetString("Mobile", Mobile);
		PlayerPrefs.SetString("Area", Area);
		PlayerPrefs.SetString("Sign", Sign);
		PlayerPrefs.SetString("Address", Address);
		PlayerPrefs.SetString("Weixin", Weixin);
		PlayerPrefs.SetString("status", status);
		PlayerPrefs.SetString("last_login_ip", last_login_ip);
		PlayerPrefs.SetString("last_login_time", last_login_time);
		PlayerPrefs.SetString("reg_ip", reg_ip);
		PlayerPrefs.SetString("reg_time", reg_time);
        PlayerPrefs.Save();
	}
	/// <summary>
	/// Does nothing when no UserId was ever saved. A saved but empty UserId marks the session as
	/// logged out, and any other missing key reads as an empty string.
	/// </summary>
	public void ReadUserInfo()
	{
		if(PlayerPrefs.HasKey("UserId"))
		{
			UserId=PlayerPrefs.GetString("UserId", string.Empty);
			NetData.m_userId=UserId;
			if(UserId.Length>0)
			{
				NetData.m_isLogin=true;
			}
			else
			{
				NetData.m_isLogin=false;
			}
			NetData.m_password=PlayerPrefs.GetString("Password", string.Empty);
			UserName=PlayerPrefs.GetString("UserName", string.Empty);
			UserNick=PlayerPrefs.GetString("UserNick", string.Empty);
			NetData.m_username=UserNick;
			Sex=PlayerPrefs.GetString("Sex", string.Empty);
			Birthday=PlayerPrefs.GetString("Birthday", string.Empty);
			QQ=PlayerPrefs.GetString("QQ", string.Empty);
			Mobile=PlayerPrefs.GetString("Mobile", string.Empty);
			Area=PlayerPrefs.GetString("Area", string.Empty);
			Sign=PlayerPrefs.GetString("Sign", string.Empty);
			Address=PlayerPrefs.GetString("Address", string.Empty);
			Weixin=PlayerPrefs.GetString("Weixin", string.Empty);
			status=PlayerPrefs.GetString("status", string.Empty);
			last_login_ip=PlayerPrefs.GetString("last_login_ip", string.Empty);
			last_login_time=PlayerPrefs.GetString("last_login_time", string.Empty);
			reg_ip=PlayerPrefs.GetString("reg_ip", string.Empty);
			reg_time=PlayerPrefs.GetString("reg_time", string.Empty);
		}
	}
	/// <summary>
	/// Maps the stored code to a display label. Only "1", "2" and "0" have labels; anything else,
	/// including empty, returns "-1".
	/// </summary>
	public string GetSex()
	{
		string _str="-1";
		if(Sex=="1")
		{
			_str="男";
		}
		else if(Sex=="2")
		{
			_str="女";
		}
		else if(Sex=="0")
		{
			_str="保密";
		}
		return _str;
	}
	/// <summary>
	/// DeleteAll clears every PlayerPrefs key of the app, not only the ones SaveUserInfo writes.
	/// Nickname and signature get placeholder text and the next fields are emptied; fields after
	/// Weixin keep their values.
	/// </summary>
	public void Init()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		UserId=string.Empty;
		UserName=string.Empty;
		UserNick="用户名";
		Sex=string.Empty;
		Birthday=string.Empty;
		QQ=string.Empty;
		Mobile=string.Empty;
		Area=string.Empty;
		Sign="个性签名";
		Address=string.Empty;
		Weixin=string.Empty;
	}
}
