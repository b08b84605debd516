/*
 * Sends form-encoded API requests and routes the parsed replies. NetData holds shared static
 * session state: credentials, the user id, the pending request mode and the ids awaiting deletion.
 * WebAccessManager posts an action with its field values, then flattens the JSON reply into a
 * Hashtable tagged with that action. WebResponseHandler dispatches on the tag; its handlers update
 * NetData and notify components on the same GameObject through SendMessage, sometimes chaining
 * another request. Network failures go to OnNetRequestError and CtrlLoading(false) instead of a
 * handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

public class NetData
{
	public const string API_TOKEN = "API_TOKEN";
	public static string m_apiToken = string.Empty;
	public static string m_username = string.Empty;
	public static string m_password = string.Empty;
	public static string m_userId = string.Empty;

	/// <summary>
	/// Hold the entered credentials while a login is pending. UserLoginHandler moves them into
	/// m_username and m_password and clears them on success.
	/// </summary>
	public static string m_usernameBackup = string.Empty;
	public static string m_passwordBackup = string.Empty;

	/// <summary>
	/// Album and photo of a pending delete_photo request. AlbumDeletePhotoHandler reads them back
	/// because that reply carries no ids.
	/// </summary>
	public static string m_cateid = string.Empty;
	public static string m_photoid = string.Empty;

	/// <summary>
	/// Tells ShowUserHandler what a show_user reply is for: 1 after login, 2 for the find view, and
	/// -1 when nothing is expected. Any other value makes the reply ignored.
	/// </summary>
	public static int m_reqState = -1;

	public const string NO_OPTIONS = "no options";
	public const string ERR_CODE1 = "error_code";
	public const string ERR_CODE = "err_code";
	public const string ERR_MSG = "err_mess";
	public const string STATUS = "status";
	public const string SUCCESS = "success";

	public static string m_url = "http://album.example/index.php?m=home&c=api&a=";

	public static bool m_isLogin = false;

	public static int m_currentAlbumIndex;
}

public class WebAccessManager : MonoBehaviour 
{
	/// <summary>
	/// Action of the latest NetAccess call; a newer call overwrites it while an earlier request is
	/// still in flight.
	/// </summary>
	string m_action = string.Empty;
	private FormManager m_manager;
	private WebResponseHandler m_responseHandler;

	void Start () 
	{
	
	}

	/// <summary>
	/// Must run before NetAccess, which needs both the form builder and the handler that receives
	/// replies.
	/// </summary>
	public void Init(WebResponseHandler handler)
	{
		m_manager = new FormManager();
		m_responseHandler = handler;
	}

	public void WebTest()
	{
		object[] userData = {"testuser2", "user@mail.example", "123456"};
		object[] args = {"register", userData};
		NetAccess(args);
	}

	/// <summary>
	/// args[0] is the action name and args[1] an object[] of field values, both handed to GenForm.
	/// The request runs in a coroutine, so this returns before any reply arrives.
	/// </summary>
	public void NetAccess(object[] args)
	{
		m_action = args[0].ToString ();
		Logger.Log("NetAccess:" + m_action);
		object[] f = (object[])args[1];
		WWWForm form = m_manager.GenForm(m_action, f);
		StartCoroutine(_NetAccess(form));
	}

	IEnumerator _NetAccess(WWWForm form)
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			// edit_pass is posted as edit_user, so its reply also reaches the handler tagged
			// edit_user.
			if(m_action == "edit_pass")
			{
				m_action = "edit_user";
			}
			// Copied before the yield because m_action may be overwritten by another call while
			// this request waits. The reply is tagged with this copy.
			string action = m_action;
			Logger.Log(NetData.m_url + m_action);
			WWW www = new WWW(NetData.m_url + m_action, form);
			yield return www;
			if(www.error != null)
			{
				Logger.Log(www.error);
				SendMessage("OnNetRequestError");
                SendMessage("CtrlLoading", false);
            }
			else
			{
				string strTips = www.text;
				Logger.Log ("_NetAccess: " + strTips);

				Hashtable data = new Hashtable();
				data.Add("action", action);
				if(!string.IsNullOrEmpty(strTips) && strTips != "null")
				{
					JsonData jd = JsonMapper.ToObject(strTips);
					if(jd.IsObject)
					{
						// Nested objects are stored as JSON text and scalars as strings. For
						// example, {"userid":5,"0":{"id":2}} stores userid as "5" and 0 as the
						// text {"id":2}, which GetPhotoListHandler parses again.
						foreach(string key in jd.Keys)
						{
							if(jd[key].IsObject)
							{
								data.Add(key, JsonMapper.ToJson(jd[key]));
							}
							else
							{
								data.Add(key, jd[key].ToString());
							}
						}
					}
					else if(jd.IsArray)
					{
						// A top-level array is kept as JsonData under data, where
						// GetCateListHandler reads it.
						data.Add("data", jd);
					}

				}
				else
				{
					Logger.Log("net err.");
					// Adds a synthetic error so that handlers checking err_code treat an empty
					// body as a failure.
					data.Add("err_code", "10000");
					data.Add("err_mess", "no data");
				}

				//result text.
				m_responseHandler.OnResonseHandler(data);
			}
		}
		else
		{
            Logger.Log("net no reachable.");
			SendMessage("OnNetRequestError");
            SendMessage("CtrlLoading", false);
        }
		form = null;
	}
}

public class WebResponseHandler : MonoBehaviour
{
	public UserData m_userData;
	void Start () 
	{
	
	}

	/// <summary>
	/// Dispatches on the action tag and drops actions without a case. The Hashtable is cleared
	/// afterwards, so a SendMessage receiver that keeps a reference to it later sees it empty.
	/// </summary>
	public void OnResonseHandler(Hashtable data)
	{
		string action = data["action"].ToString();
		switch (action) {
			case "login":
				UserLoginHandler(data);
				break;
			case "register":
				UserRigisterHandler (data);
				break;
			case "edit_user":
				EditUserHandler (data);
				break;
			case "show_user":
				ShowUserHandler (data);
				break;
			case "edit_pass":
				break;
			//////// Photos. ///////////			
			case "add_photo":
				AddPhotoHandler (data);
				break;
			case "get_photo_list":
				GetPhotoListHandler (data);
				break;
			case "get_photo":
				GetPhotoHandler (data);
				break;
			case "delete_photo":
				DeletePhotoHandler (data);
				break;
			case "edit_photo":
				EditPhotoHandler (data);
				break;
			case "get_photo_count":
				GetPhotoCountHandler (data);
				break;
			//////// Categorys. ///////////
			case "add_cate":
				AddCateHandler (data);
				break;
			case "get_cate_list":
				GetCateListHandler (data);
				break;
			case "get_cate":
				GetCateHandler (data);
				break;
			case "delete_cate":
				DeleteCateHandler (data);
				break;
			case "edit_cate":
				EditCateHandler (data);
				break;
			case "get_cate_count":
				GetCateCountHandler (data);
				break;
		}

        data.Clear();
        data = null;
	}

	/// <summary>
	/// On an error, shows the server message in a dialog. On success, it commits the pending
	/// credentials, stores the user id and requests show_user with state 1 so that ShowUserHandler
	/// opens the home view.
	/// </summary>
	void UserLoginHandler(Hashtable data)
	{
		if(data.ContainsKey("err_code"))
		{
			Debug.Log(data["err_code"] + ":" + data["err_mess"]);
			string err_mess = data["err_mess"].ToString();
			StartCoroutine(ShowErr(err_mess));
		}
		else
		{
			NetData.m_userId = data["userid"].ToString();
			NetData.m_isLogin = true;
			NetData.m_username = NetData.m_usernameBackup;
			NetData.m_usernameBackup = string.Empty;

			NetData.m_password = NetData.m_passwordBackup;
			NetData.m_passwordBackup = string.Empty;
			ConfigData.userID = NetData.m_userId;

			Logger.Log("uid: " + NetData.m_userId);	
			NetData.m_reqState = 1;
			object[] userData = {NetData.m_userId, 1};
			object[] param = {"show_user", userData};
			SendMessage("NetAccess", param);
		}
	}

	/// <summary>
	/// Waits a frame at a time until a button is pressed. Cencel and OK close the panel, while
	/// Ignore leaves it open; the loading indicator is switched off afterwards either way.
	/// </summary>
	IEnumerator ShowErr(string msg)
	{
		MessagePanel mp = MessageBox.Show("错误！", msg);
		while(mp.dialog == DialogResult.WaitClick )
		{
			yield return 1;
		}
		if(null != mp)
		{
			if(mp.dialog == DialogResult.Cencel || mp.dialog == DialogResult.OK)
			{
				Destroy(mp.gameObject);
			}	
		}
        SendMessage("CtrlLoading", false);
        yield return null;
	}

	void UserRigisterHandler(Hashtable data)
	{
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else if(data.ContainsKey(NetData.STATUS))
		{
			string status = data[NetData.STATUS].ToString();
			if(status == NetData.SUCCESS)
			{
				Logger.Log(status);
			}

		}
	}

	/// <summary>
	/// Reports to RefreshUserView whether the status was success; an error or a missing status both
	/// send false.
	/// </summary>
	void EditUserHandler(Hashtable data)
	{
		bool ret = false;
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			ret = false;
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else if(data.ContainsKey(NetData.STATUS))
		{
			string status = data[NetData.STATUS].ToString();
			if(status == NetData.SUCCESS)
			{
				ret = true;
			}
			Logger.Log(status);
		}

		SendMessage("RefreshUserView", ret);
	}

	/// <summary>
	/// Resets m_reqState to -1, so each show_user request is consumed once. State 1 stores the user
	/// info and shows the login and home views, while state 2 passes the reply to FindViewUpdate.
	/// </summary>
	void ShowUserHandler(Hashtable data)
	{
		if(NetData.m_reqState == 1)
		{
			m_userData.SetUserInfo(data);
			SendMessage("ShowLoginView");
			SendMessage ("ShowUserHome");
			NetData.m_reqState = -1;
		}
		else if(NetData.m_reqState == 2)
		{
			SendMessage ("FindViewUpdate", data);
			SendMessage("ShowLoadTip");
			NetData.m_reqState = -1;
		}
	}

	/// <summary>
	/// Looks for the error under error_code; on success, passes the new photo id to
	/// UploadPhotoSuccess.
	/// </summary>
	void AddPhotoHandler(Hashtable data)
	{
		if(data.ContainsKey(NetData.ERR_CODE1))
		{
			Debug.Log(data[NetData.ERR_CODE1] + ":" + data[NetData.ERR_MSG]);
		}
		else if(data.ContainsKey("id"))
		{
			string pid = data["id"].ToString();
			Logger.Log("add success. " + pid);
			SendMessage("UploadPhotoSuccess", pid);
		}
	}

	/// <summary>
	/// Photos arrive under the keys 0, 1, 2 and so on, and the loop stops at the first missing
	/// index. AlbumPhotosAdded is sent even after an error reply.
	/// </summary>
	void GetPhotoListHandler(Hashtable data)
	{
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else 
		{
			string checksign = "-1";
			if(data.ContainsKey("check_sign"))
			{
				checksign = data["check_sign"].ToString();
			}
			for(int i = 0; data.ContainsKey(i.ToString()); i++)
			{
				JsonData o = JsonMapper.ToObject( data[i.ToString()].ToString());
				Logger.Log(o["title"].ToString());
				// Twelve values in a fixed order for AddAlbumPhotos, from the user id through
				// description, then the photo id and the check sign.
				object[] pData = {
					NetData.m_userId,
					o["photo"].ToString(),
					o["video"].ToString(),
					o["cate_id"].ToString(),
					o["title"].ToString(),
					o["auth_rule"].ToString(),
					o["ext1"].ToString(),
					o["ext2"].ToString(),
					o["ext3"].ToString(),
					o["description"].ToString(),
					o["id"].ToString(),
					checksign
				};
				SendMessage("AddAlbumPhotos", pData);
				
			}
		}
		SendMessage("AlbumPhotosAdded");
	}
	
	void GetPhotoHandler(Hashtable data)
	{
		
	}
	
	void DeletePhotoHandler(Hashtable data)
	{
        Debug.Log("Delete Photo success.");
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else if(data.ContainsKey(NetData.STATUS))
		{
			string status = data[NetData.STATUS].ToString();
			if(status == NetData.SUCCESS)
			{
				Logger.Log(status);
                SendMessage("AlbumDeletePhotoHandler");
			}
		}
	}
	
	void EditPhotoHandler(Hashtable data)
	{
        Debug.Log("Edit Photo success.");
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else if(data.ContainsKey(NetData.STATUS))
		{
			string status = data[NetData.STATUS].ToString();
			if(status == NetData.SUCCESS)
			{
				Logger.Log(status);
				string pid = "-1";
				SendMessage("UploadPhotoSuccess", pid);
			}
		}
	}
	
	void GetPhotoCountHandler(Hashtable data)
	{
		
	}
	
	//////// Categorys. ///////////
	void AddCateHandler(Hashtable data)
	{
        Debug.Log("add Cate success.");
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else if(data.ContainsKey("cate_id"))
		{
			string cateid = data["cate_id"].ToString();
			SendMessage("AlbumCreated", cateid);
		}

	}
	
	/// <summary>
	/// Builds one Album per element of the data array and sends each to AddAlbum.
	/// AlbumCateConfigLoaded follows even after an error reply.
	/// </summary>
	void GetCateListHandler(Hashtable data)
	{
		if(data.ContainsKey(NetData.ERR_CODE))
		{
			Logger.Log(data[NetData.ERR_CODE] + ":" + data[NetData.ERR_MSG]);
		}
		else
		{
			JsonData items = (JsonData)data["data"];
			int len = items.Count;
			for(int i = 0; i < len; i++)
			{
				Album album = new Album();
				
				album.m_albumName = items[i]["cate_name"].ToString();
				album.m_albumCateId = items[i]["id"].ToString();
				album.m_desc = items[i]["new_field1"].ToString();
				album.m_userId = NetData.m_userId;
				if(album.m_userId == NetData.m_userId)
				{
					album.m_userName = NetData.m_username;
				}
				else
				{
					album.m_userName = items[i]["uid"].ToString();
				}
				album.m_sort = int.Parse(items[i]["sort"].ToString());
				string dateTime = items[i]["date_time"] == null ? null : items[i]["date_time"].ToString();
				if(dateTime != null)
				{
					album.m_dateTime = GetTime(dateTime);
				}
				else
				{
					album.m_dateTime = string.Empty;
				}
				SendMessage("AddAlbum", album);
			}
		}
		SendMessage("AlbumCateConfigLoaded");
	}

	/// <summary>
	/// Converts Unix seconds to local time text. Appending seven zeros turns seconds into
	/// 100-nanosecond ticks; for example, "60" becomes 600000000 ticks, one minute after the epoch
	/// shifted to local time. The output is year-month-day hour:minute, without zero padding.
	/// </summary>
	string GetTime(string timeStamp)
	{
		System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime( new  System.DateTime(1970,1, 1));
		long lTime = long.Parse(timeStamp + "0000000");
		System.TimeSpan toNow = new System.TimeSpan(lTime);
		System.DateTime targetDts = startTime.Add(toNow);
		return targetDts.Year + "-" + targetDts.Month + "-" + targetDts.Day + " " + targetDts.Hour + ":" + targetDts.Minute;
	}
	
	void GetCateHandler(Hashtable data)
	{
		
	}
	
	void DeleteCateHandler(Hashtable data)
	{
		if(data.ContainsKey(NetData.STATUS))
		{
			string status = data[NetData.STATUS].ToString();
			if(status == NetData.SUCCESS)
			{
				Logger.Log(status);
				SendMessage("DeleteAlbumCateSuccess");
			}
		}
		
	}
	
	void EditCateHandler(Hashtable data)
	{
		
	}
	
	void GetCateCountHandler(Hashtable data)
	{
		
	}
}
