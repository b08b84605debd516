/*
 * Holds a dialog's result. dialog starts as WaitClick and is set by the Ignore, Cancel and OK
 * button callbacks, while callers poll dialog or Refresh each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MessagePanel : MonoBehaviour 
{
	public Text title;
	public Text text;
	public DialogResult dialog = DialogResult.WaitClick;
	
	bool isClick = false;
	
	
	public DialogResult WaitClickButton()
	{
		StartCoroutine(GetButton());	
		// Returns immediately without waiting for the coroutine, so the chosen result has to be
		// polled later.
		return dialog;
	}
	
	IEnumerator GetButton()
	{
		yield return StartCoroutine(_GetButton());
	}
	
	IEnumerator _GetButton()
	{
		while(!isClick)
		{
			yield return 1;
		}
		yield return null;
	}
	
	public DialogResult Refresh()
	{
		return dialog;
	}

	public void Ignore()
	{
		isClick = true;
		dialog = DialogResult.Ignore;
	}
	
	public void Cancel()
	{
		isClick = true;
		dialog = DialogResult.Cencel;
	}
	
	public void OK()
	{
		isClick = true;
		dialog = DialogResult.OK;
	}
}
