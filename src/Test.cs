/*
 * Startup test that logs a list and its ToArray copy after changing the copy's second entry: the
 * original prints "str2" and the copy "str2 modi". It also logs a few sample strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class Test : MonoBehaviour
{
    List<string> m_list = new List<string>();

    // Use this for initialization
    void Start()
    {
        m_list.Add("str1");
        m_list.Add("str2");
        m_list.Add("str3");

        List<string> _list = new List<string>(m_list.ToArray());
        _list[1] += " modi";
        Debug.Log(m_list[1]);
        Debug.Log(_list[1]);
        string cateId = string.Empty;
        Debug.Log(string.IsNullOrEmpty(cateId));

        string albumName = "相册111";
        string albumDesc = "默认分类";
        Debug.Log(albumName);
        Debug.Log(albumDesc);
    }
	
    // Update is called once per frame
    void Update()
    {
    }
}
