/*
 * Receives picker callbacks as comma-separated strings and uses only the second field. OnPickMedia
 * forwards it by SendMessage as a media path, and OnPickMediaUrl stores it in
 * ConfigData.m_baseUrl.
 */
using UnityEngine;

public class MediaPickingManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }
	
    public void OnPickMedia(string arg)
    {

        // The argument needs at least one comma, or text[1] is out of range.
        string[] text = arg.Split(new char[] { ',' });

        SendMessage("GetMediaPath", text[1]);
    }

    public void OnPickMediaUrl(string arg)
    {

        string[] text = arg.Split(new char[] { ',' });
        Logger.Log(text[1] );

        ConfigData.m_baseUrl = text[1];
    }
}
