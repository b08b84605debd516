/*
 * Fetches a remote config text on each CheckVerfy call and reports storage settings to
 * VerfyHandler. The coroutine reads the access key, secret key and bucket name from the "aliyun"
 * section, and the verify flag from the "ios" or "android" section depending on the platform. It
 * then sends the three strings.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class Verifyer : MonoBehaviour {

	void Start () {
	
	}

	public void CheckVerfy()
	{
		StartCoroutine (_CheckVerfy ());
	}

	IEnumerator _CheckVerfy()
	{
		string accessKey = string.Empty;
		string screctKey = string.Empty;
		string bucketName = string.Empty;
		// Reset first, so a failed request, no network or an unlisted platform leaves it "false".
		// In those cases the keys stay empty, yet VerfyHandler is still called.
		ConfigData.IsVerify = "false";
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			WWW www = new WWW ("http://www.config-host.example/upload/arbox/versions.html");
			yield return www;
			if (www.error != null) {
				Debug.LogError (www.error);
				// Both failure paths also turn the loading indicator off.
				SendMessage ("CtrlLoading", false, SendMessageOptions.RequireReceiver);
			} else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor) {
				accessKey = JsonToData.GetData (www.text, new string[]{ "aliyun", "accessKey" });
				screctKey = JsonToData.GetData (www.text, new string[]{ "aliyun", "screctKey" });
				bucketName = JsonToData.GetData (www.text, new string[]{ "aliyun", "bucketName" });
				ConfigData.IsVerify = JsonToData.GetData (www.text, new string[]{ "ios", "verify" });
			} else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
				accessKey = JsonToData.GetData (www.text, new string[]{ "aliyun", "accessKey" });
				screctKey = JsonToData.GetData (www.text, new string[]{ "aliyun", "screctKey" });
				bucketName = JsonToData.GetData (www.text, new string[]{ "aliyun", "bucketName" });
				ConfigData.IsVerify = JsonToData.GetData (www.text, new string[]{ "android", "verify" });
			}
		}
		else
		{
			Debug.Log("net no reachable.");
			SendMessage ("CtrlLoading", false, SendMessageOptions.RequireReceiver);
		}
		string[] data=new string[3];
		data [0] = accessKey;
		data [1] = screctKey;
		data [2] = bucketName;
		data [2] = "arlivephoto";
		SendMessage ("VerfyHandler", data, SendMessageOptions.RequireReceiver);
	}
}
