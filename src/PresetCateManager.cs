/*
 * Copies the preset category name at the given index, 0 to 2, into the input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresetCateManager : MonoBehaviour 
{
	public InputField m_inputfield;

	string[] m_presetCates = {"同事聚餐", "家庭合影", "毕业留念"};
	void Start () 
	{
	
	}

	public void SelectPresetCate(int value)
	{
		m_inputfield.text = m_presetCates[value];
	}
}
