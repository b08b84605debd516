/*
 * When Escape is released while the loaded scene is named Main, shows a confirm dialog, and quits
 * the application only if the user answers OK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApplicationManager : MonoBehaviour 
{
    public ApplicationManager(){}

	void Update () 
	{
        if (Input.GetKeyUp(KeyCode.Escape) && Application.loadedLevelName == "Main")
        {
            StartCoroutine(Quit());
        }
	}

    private IEnumerator Quit()
    {
        MessagePanel mp = MessageBox.Show("警告！","确定要退出吗？");
        // Polls once a frame until the dialog leaves WaitClick. Cencel only removes the panel,
        // while OK removes it and then quits.
        while (mp.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }

        if (null != mp && mp.dialog == DialogResult.OK)
        {
            GameObject.Destroy(mp.gameObject);
            Application.Quit();
        }
        else if(mp.dialog == DialogResult.Cencel)
        {
            GameObject.Destroy(mp.gameObject);
        }

        yield return null;
    }

    public void OnApplicationQuit()
    {
        Debug.Log("ApplicationQuit...");
    }
}
