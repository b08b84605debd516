/*
 * Holds process-wide static settings and per-image data. Entries at the same index across the
 * lists describe the same image. ConfigLoad fills most lists from the server, and ImageLoad reads
 * URLs and thumbnail paths by index and may rewrite ratios. ClearConfigData empties all seven
 * lists but leaves the URL, user and flag fields unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigData
{
    //除二维码外的图片缩放同比例缩小值
    public const int THUMB_WIDTH = 640;

    public ConfigData()
    {}
    //[上传图片及视频]
        
    public static string m_baseUrl1 = "http://config.example";
    public static string m_baseUrl = "http://config.example";

    //[编辑图片]
    public static List<string> m_imgUrlList = new List<string>(); 
    public static List<string> m_nameList = new List<string>(); 
    public static List<string> m_imgLocalPathList = new List<string>();

    /// <summary>
    /// ConfigLoad does not fill this list, yet ImageLoad reads it at every index of m_imgUrlList,
    /// so it needs at least as many entries.
    /// </summary>
    public static List<string> m_thumbPathList = new List<string>();

    public static List<string> m_VideoList = new List<string>(); 

    /// <summary>
    /// Height-to-width ratio for each image. A value of 1 is treated by ImageLoad as unknown and is
    /// replaced with the real texture ratio.
    /// </summary>
    public static List<float> m_RatioList = new List<float>();


    public static List<int> m_poseList = new List<int>();

    public static List<int> m_modeList = new List<int>();

    public static string userID = string.Empty;
    public static string IsVerify = "false";

    public static bool isCatche = false;

    public static float m_videoWidth = 1.02f;

    public static void ClearConfigData()
    {
        ConfigData.m_imgUrlList.Clear();
        ConfigData.m_imgLocalPathList.Clear();
        ConfigData.m_thumbPathList.Clear();
        ConfigData.m_nameList.Clear();
        ConfigData.m_VideoList.Clear();

        ConfigData.m_RatioList.Clear();
        ConfigData.m_poseList.Clear();

        ConfigData.m_modeList.Clear();
    }

}
