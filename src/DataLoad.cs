/*
 * LoadTipConfig reads the text asset "targets" from Resources, which must exist, and parses its
 * JSON "images" array. It appends each entry's image and video strings to the two static lists.
 * The lists are never cleared here, so calling it twice duplicates every entry.
 */
using UnityEngine;
using LitJson;

public class DataLoad : MonoBehaviour {

    public DataLoad()
    { }
	
    public static System.Collections.Generic.List<string> m_imgList = new System.Collections.Generic.List<string>(); 
    public static System.Collections.Generic.List<string> m_VideoList = new System.Collections.Generic.List<string>(); 

    public static void LoadTipConfig()
    {
        string configPath = "targets";
        Object obj = Resources.Load(configPath);

        TextAsset textAsset = (TextAsset)obj;
        string strTextAsset = textAsset.text;

        JsonData jd = JsonMapper.ToObject(strTextAsset);
        JsonData jdItems = jd["images"];

        Debug.Log(jdItems.Count);

        for (int i = 0; i < jdItems.Count; i++)
        {
            m_imgList.Add(jdItems[i]["image"].ToString());

            m_VideoList.Add(jdItems[i]["video"].ToString());

            Debug.Log(jdItems[i]["image"].ToString());
        }
    }
}
