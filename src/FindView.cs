/*
 * FindViewUpdate copies the table's "nickname" into both name labels and "sign" into the
 * description. Both keys must hold non-null values, because a missing Hashtable key yields null
 * and ToString on it throws.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FindView : MonoBehaviour {

    public Text m_componeyName1;
    public Text m_componeyName2;
    public Text m_desc;

    public FindView(){}


    //点击查找时调用 data Hashtable
    public void FindViewUpdate(Hashtable data)
    {
        m_componeyName1.text = data["nickname"].ToString();
        m_componeyName2.text = data["nickname"].ToString();
        m_desc.text = data["sign"].ToString();
    }
}
