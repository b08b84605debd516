/*
 * Reads the config text asset from Resources, parses its tips array as JSON, and fills static
 * arrays of tip text and wait time, adding every time into a total duration.
 */
using System;
using UnityEngine;
using LitJson;

/// <summary>
/// 加载config.json 配置信息
/// </summary>
public class LocaleData
{

    //text 对应的等待时间
    public static float[] m_cfgTimeList = null;

    public static String[] m_cfgTextList = null;

    public static float m_duration = 0;

    //读取config.json内容
    public static void LoadConfig()
    {
        String path = "config";
        UnityEngine.Object obj = UnityEngine.Resources.Load(path);
        String fileText = ((TextAsset)obj).text;
        JsonData data = JsonMapper.ToObject(fileText);
        JsonData tips = data["tips"];
        // Both arrays share index i, so a tip's text and its wait time sit at the same position.
        m_cfgTextList = new String[tips.Count];
        m_cfgTimeList = new float[tips.Count];
        for (int i = 0; i < tips.Count; i++)
        {
            m_cfgTextList[i] = tips[i]["desc"].ToString();
            m_cfgTimeList[i] = float.Parse(tips[i]["time"].ToString());
            m_duration = m_duration + m_cfgTimeList[i];
        }
    }
}
