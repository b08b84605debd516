/*
 * Logs messages to the console and, after Start stores the Text statically, shows the latest on
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Logger : MonoBehaviour
{
    public Text m_text;
    public static Text m_info;
    private void Start()
    {
        m_info = m_text;
    }
    public static void Log(string error)
    {
        Debug.Log(error);
        if (m_info != null)
        {
            m_info.text = error;
        }
    }
}
