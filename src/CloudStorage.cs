/*
 * Bridges Unity to the native side for picking media and for cloud save, load and delete. On
 * Android, Start fetches the current UnityPlayer activity. Each command method forwards a method
 * name and string arguments to that activity, and does so only on Android or iPhone. The native
 * side reports back by calling OnCloudStateChange with a comma-separated string. That method
 * either issues a follow-up media URL request or relays failure, progress or success, through
 * SendMessage, to components on the same GameObject.
 */
using UnityEngine;
using System;

public class CloudStorage : MonoBehaviour
 {
	/// <summary>
	/// Set from the third element of LoadFromCloud's data and handed back with OnCloudLoaded after
	/// a success. It is 0 until a load has been requested.
	/// </summary>
	private int m_type;
	private AndroidJavaObject  m_activity ;
	/// <summary>
	/// Holds the second argument of the most recent Save or Load command; Start sets it to empty.
	/// </summary>
	private string m_fileKey;
	// Use this for initialization
	void Start()
	{
		m_fileKey = string.Empty;
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass  mAndroidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			m_activity = mAndroidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}

    /// <summary>
    /// Because a string[] converts to object[], the array is passed as the params array itself, so
    /// each element becomes a separate Java argument. The native method's parameter count must
    /// therefore match the array length.
    /// </summary>
    void PerformCommand(string cmd, string[] data)
    {
        m_activity.Call(cmd, data);
    }
	 

	public void PickMedia(string[] data)
	{
		Debug.Log("Take photo...");
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    PerformCommand("PickMedia",data);
		}
	}

	public void SendCloudKey(string[] data)
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
		   PerformCommand("SetCloudKey", data);
		}
	}

    public void SaveToCloud(string[] data)
    {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			m_fileKey = data[1];
		    PerformCommand("Save", data);
		}

      }

    /// <summary>
    /// Expects data[0] and data[1] to be strings and data[2] a boxed int, since the casts require
    /// these types. For example, {"a","b",3} calls Load("a","b") and later reports
    /// OnCloudLoaded(3).
    /// </summary>
    public void LoadFromCloud(object[]  data)
    {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			var args = new string[2];
			args[0] = (string)data[0];
			args[1] = (string)data[1];
			m_fileKey = args[1];
			m_type = (int)data[2];
		    PerformCommand("Load", args);
		}
      }
    public void DeleteFromCloud(string[] data)
    {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    PerformCommand("Delete", data);
		}
    }

	public void PickFromNative(string[] data)
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    PerformCommand("PickMedia", data);
		}
	}

	public void ReqMediaUrl(string[] data)
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    PerformCommand("GetMediaUrl", data);
		}
	}

	/// <summary>
	/// The argument is an event name, optionally followed by a comma and a value; for example,
	/// "uploadProgress,0.5" sends SetLoadProgress(0.5f). With RequireReceiver, Unity logs an error
	/// when no component handles the message.
	/// </summary>
	public void OnCloudStateChange(string arg)
	{
		string[] data = arg.Split(",".ToCharArray());
		switch (data[0])
		{
			case "setKeySuccess":
                {
                    // After the key is accepted, asks the native side for the media URL, passing
                    // the single argument "url".
                    var args = new string[1];
                    args[0] = "url";
                    ReqMediaUrl(args);
                }
                break;
			case "uploadFail":
			case "downloadFail":
                {
                    // Failures also parse the second field as a float, so the native side must
                    // send a number after the comma.
                    SendMessage("OnCloudLoadFailed", float.Parse(data[1]), SendMessageOptions.RequireReceiver);
                }
                break;
			case "uploadProgress":
			case "downloadProgress":
                {
                    SendMessage("SetLoadProgress", float.Parse(data[1]), SendMessageOptions.RequireReceiver);
                }
                break;
			case "downloadSuccess":
			case "uploadSuccess":
                {
                    // Both success events send m_type, meaning the type from the last
                    // LoadFromCloud, even after an upload.
                    SendMessage("OnCloudLoaded", m_type, SendMessageOptions.RequireReceiver);
                }
                break;

            default:
                break;
		}
    }
}
