/*
 * Instantiates the MessagePanel prefab from Resources, fills its text fields, starts its click
 * wait and returns the panel. Callers then poll its dialog field and destroy its GameObject
 * themselves.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MessageBox  
{
	public static MessagePanel Show(string text)
	{	
		return _Show (text);
	}
	
	public static MessagePanel Show(string title, string text)
	{
		return _Show (title, text);
	}

	/// <summary>
	/// The title keeps whatever text the prefab already carries.
	/// </summary>
	private static MessagePanel _Show(string text)
	{
		GameObject go = Object.Instantiate (Resources.Load ("MessagePanel", typeof(GameObject))) as GameObject;
		MessagePanel messPanel = go.GetComponent<MessagePanel> ();
		messPanel.text.text = text;
		messPanel.WaitClickButton();
		return messPanel;
	}
	
	private static MessagePanel _Show(string title, string text)
	{
		GameObject go = Object.Instantiate (Resources.Load ("MessagePanel", typeof(GameObject))) as GameObject;
		MessagePanel messPanel = go.GetComponent<MessagePanel> ();
		messPanel.title.text = title;
		messPanel.text.text = text;
		messPanel.WaitClickButton();
		return messPanel;
	}
}
