/*
 * Parses JSON text with LitJson and returns values from it as strings. GetData takes one key for a
 * top-level value, or two keys for a value nested under the first key; any other number of keys
 * returns an empty string.
 */
using LitJson;
using UnityEngine;

public class JsonToData
{
    public void ReadJson(string data)
    {
        JsonData jd = JsonMapper.ToObject(data);


    }

    public static bool GetStatus(string data)
    {
        JsonData jd = JsonMapper.ToObject(data);

        // Returns true only when the status text is exactly "True", so lowercase "true" gives
        // false.
        if ("True" == jd["status"].ToString())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// return value by key; the count of parm[] depends on the json.
    /// </summary>
    public static string GetData(string original, params string[] items)
    {
        JsonData jd = JsonMapper.ToObject(original);

        if (items.Length == 1)
        {
            return GetDataContent(jd, items[0]);
        }
        if (items.Length == 2)
        {
            return GetDataContent(jd, items[0], items[1]);
        }
        return string.Empty;
    }

    private static string GetDataContent(JsonData jd, string item1)
    {
        return jd[item1].ToString();
    }

    /// <summary>
    /// For example, keys "user" and "name" read jd["user"]["name"].
    /// </summary>
    private static string GetDataContent(JsonData jd, string item1, string item2)
    {
        return jd[item1][item2].ToString();
    }
}
