/*
 * Shows a message box on start and polls its result each frame, logging the choice and destroying
 * the panel on OK.
 */
using UnityEngine;

public class CallMessage : MonoBehaviour 
{

	private MessagePanel messPanel;

	void Start () 
	{
		messPanel = MessageBox.Show ("警告", "My Message Box");
	}

	void Update () 
	{
		// Becomes false once the destroyed panel's object is gone, which ends the polling.
		if (messPanel) 
		{
			switch (messPanel.dialog) 
			{
				case DialogResult.Ignore:
					Debug.Log ("Ignore");
					break;
				case DialogResult.Cencel:
					Debug.Log ("Cencel");
					break;
				case DialogResult.OK:
					Debug.Log ("OK");
					Destroy (messPanel.gameObject);
					break;
				default:
					messPanel.dialog = messPanel.Refresh ();
					break;
			}
		}
	}
}
