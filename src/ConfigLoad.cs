/*
 * Load clears the per-image ConfigData lists and starts a coroutine. The coroutine fetches base
 * URL + "/" + userID + ".html" and parses its JSON "images" array. It then appends each entry's
 * fields to the parallel lists, setting IsVerify to "true" only when that succeeds. ConfigLoaded
 * is sent at the end whether the download succeeded, failed or was skipped because the network was
 * unreachable.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ConfigLoad : MonoBehaviour
{
    public string IsVerify = "false";

    public ConfigLoad()
    { }


    void Start()
    {}


    public void Load()
    {
        // Clearing first stops a reload from appending entries twice. m_thumbPathList and
        // m_imgLocalPathList are left untouched here.
        ConfigData.m_imgUrlList.Clear();
        ConfigData.m_nameList.Clear();

        ConfigData.m_RatioList.Clear();
        ConfigData.m_VideoList.Clear();
        ConfigData.m_poseList.Clear();

        ConfigData.m_modeList.Clear();

        StartCoroutine(_Load());
    }

    private IEnumerator _Load()
    {
        // Reset at the start so that any path that does not complete parsing ends with "false".
        IsVerify = "false";
        
        
        Debug.Log(ConfigData.userID);

        // For example, userID "abc" gives m_baseUrl + "/abc.html".
        string url = ConfigData.m_baseUrl + "/"+ConfigData.userID + ".html";

        Debug.Log(url);

        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWW www = new WWW(url);
            yield return www;

            if(www.error != null)
            {
                Debug.LogError(www.error);
            }
            else 
            {
                string strTips = www.text;
                
                Debug.Log(strTips);
                
                JsonData jd = JsonMapper.ToObject(strTips);

                
                
                JsonData jdItems = jd["images"];

                Debug.Log(jdItems.Count);
                
                for(int i = 0; i < jdItems.Count; i++)
                {
                    ConfigData.m_imgUrlList.Add(jdItems[i]["image"].ToString());
                    ConfigData.m_nameList.Add(jdItems[i]["name"].ToString());
                    ConfigData.m_VideoList.Add(jdItems[i]["video"].ToString());


                    // ratio, pose and mode are read as text and then parsed with int.Parse, so a
                    // non-numeric value throws and ends the coroutine before ConfigLoaded is sent.
                    ConfigData.m_RatioList.Add(GetRatio(int.Parse(jdItems[i]["ratio"].ToString()))) ;
                    ConfigData.m_poseList.Add(int.Parse(jdItems[i]["pose"].ToString()));

                    ConfigData.m_modeList.Add(int.Parse(jdItems[i]["mode"].ToString()));
                }

                IsVerify = "true";

            }
        }
        else
        {
            Debug.Log("net no reachable.");
        }

        // The three-element array holds only nulls and carries no data; the message itself is the
        // signal.
        string[] data = new string[3];
        SendMessage("ConfigLoaded", data, SendMessageOptions.RequireReceiver);
    } 

    /// <summary>
    /// Maps ratio codes 1 to 4 to height-to-width ratios, for example 3 gives 0.5625. Any other
    /// code falls back to 1, which ImageLoad later replaces with the texture's own ratio.
    /// </summary>
    float GetRatio(int index)
    {
        float value = 1;
        switch(index)
        {
            case 1:
                value = 1;
                break;
            case 2:
                value = 0.75f;
                break;
            case 3:
                value = 0.5625f;
                break;

            case 4:
                value = 0.625f;
                break;
        }

        return value;
    }
}
