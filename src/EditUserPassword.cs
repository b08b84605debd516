/*
 * Drives a change-password panel. ShowEditPassword opens it only for a logged-in user and loads
 * the stored UserData. EditPassword checks the inputs locally and, if they all pass, sends an
 * "edit_pass" request through the NetAccess message while keeping the new password as pending.
 * RefreshUserView commits the pending password and shows success, and OnNetRequestError discards
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class EditUserPassword : MonoBehaviour
{
    public GameObject m_panelGO;
	
    public InputField m_oldPassword;
    public InputField m_password1;
    public InputField m_password2;

    /// <summary>
    /// Created anew each time the panel is shown. EditPassword reads UserId from it, so
    /// ShowEditPassword must run first.
    /// </summary>
    private UserData m_userData;
    /// <summary>
    /// The new password awaiting the server's answer; null means no change request is outstanding.
    /// </summary>
    private string m_newPassword;
    public EditUserPassword(){}

    public void ShowEditPassword()
    {
		// When logged out, resets any earlier user data and keeps the panel hidden.
		if (!NetData.m_isLogin) 
		{
			if (m_userData != null)
			{
				m_userData.Init ();
			}
			m_panelGO.SetActive (false);
			return;
		}
		m_userData = new UserData ();
		m_userData.ReadUserInfo ();
        m_panelGO.SetActive(true);
        Init();
    }

    /// <summary>
    /// Sets a 20-character limit and masked input on all three fields each time the panel opens.
    /// </summary>
    public void Init()
    {
        m_oldPassword.characterLimit = 20;
        m_password1.characterLimit = 20;
        m_password2.characterLimit = 20;

        m_oldPassword.contentType = InputField.ContentType.Password;
        m_password1.contentType = InputField.ContentType.Password;
        m_password2.contentType = InputField.ContentType.Password;
    }

    public void Close()
    {
        m_panelGO.SetActive(false);
    }

    public void EditPassword()
    {
        string oldpassword = m_oldPassword.text;
        string password1 = m_password1.text;
        string password2 = m_password2.text;

        // Checks run in order and the first failure wins. For example, a wrong old password
        // together with a short new one shows only the old-password warning.
        if(string.IsNullOrEmpty(oldpassword) || NetData.m_password != oldpassword)
        {
            StartCoroutine(CheckOldPassword());
            return;
        }
        
        // "abc12" (5 characters) is rejected and "abc123" (6) is accepted.
        if(string.IsNullOrEmpty(password1) || password1.Length < 6)
        {
            StartCoroutine(CheckNewPassword());
            return;
        }

        if(string.IsNullOrEmpty(password2) || password2 != password1)
        {
            StartCoroutine(CheckTwoPassword());
            return;
        }

        // The payload is [user id, old password, new password], wrapped with the command name
        // "edit_pass" in a two-element array for the NetAccess receiver on the same GameObject.
        object[] data = new object[3];
        data[0] = m_userData.UserId;
		Debug.Log (data [0].ToString ());
        data[1] = oldpassword;
        data[2] = password1;
        object[] para = new object[2];
        para[0] = "edit_pass";
        para[1] = data;
        // The stored password changes, and the success dialog shows, only when the server
        // accepts the change (its answer comes as edit_user's, to RefreshUserView).
        m_newPassword = password1;
        SendMessage("NetAccess", para,  SendMessageOptions.RequireReceiver);
    }

    void RefreshUserView(bool isSuccess)
    {
        // Answers that arrive while no change is pending are ignored.
        if (string.IsNullOrEmpty(m_newPassword))
        {
            return;
        }
        if (isSuccess)
        {
            NetData.m_password = m_newPassword;
            m_userData.SaveUserInfo();
            StartCoroutine(CloseMesg());
        }
        // Cleared after both success and failure so a later answer cannot apply it again.
        m_newPassword = null;
    }

    /// <summary>
    /// A failed request drops the pending password so no later answer can commit it.
    /// </summary>
    void OnNetRequestError()
    {
        m_newPassword = null;
    }

    /// <summary>
    /// Closes the panel once the success dialog is dismissed, whichever button was pressed.
    /// </summary>
    private IEnumerator CloseMesg()
    {
        MessagePanel mp = MessageBox.Show("消息","密码修改成功！");
        while (mp.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }

        if (null != mp)
        {
            if (mp.dialog == DialogResult.Cencel || mp.dialog == DialogResult.OK)
            {
                GameObject.Destroy(mp.gameObject);
            }
        }
        Close();
        yield return null;
    }

    /// <summary>
    /// The three check coroutines share one pattern. Each waits until the warning leaves WaitClick
    /// and then destroys it, leaving the panel open so the user can correct the input.
    /// </summary>
    private IEnumerator CheckOldPassword()
    {
        MessagePanel mp = MessageBox.Show("警告！","原密码输入有误。");
        while (mp.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }

        if (null != mp)
        {
            if (mp.dialog == DialogResult.Cencel || mp.dialog == DialogResult.OK)
            {
                GameObject.Destroy(mp.gameObject);
            }
        }
        yield return null;
    }

    private IEnumerator CheckNewPassword()
    {
        MessagePanel mp = MessageBox.Show("警告！","新密码少于6位。");
        while (mp.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }

        if (null != mp)
        {
            if (mp.dialog == DialogResult.Cencel || mp.dialog == DialogResult.OK)
            {
                GameObject.Destroy(mp.gameObject);
            }
        }
        yield return null;
    }

    private IEnumerator CheckTwoPassword()
    {
        MessagePanel mp = MessageBox.Show("警告！","两次输入的密码不符。");
        while (mp.dialog == DialogResult.WaitClick)
        {
            yield return 1;
        }

        if (null != mp)
        {
            if (mp.dialog == DialogResult.Cencel || mp.dialog == DialogResult.OK)
            {
                GameObject.Destroy(mp.gameObject);
            }
        }
        yield return null;
    }
}
