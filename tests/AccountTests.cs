// Starting the app and the account jobs, through the player's scene.
using EasyAR;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests start from a blank data folder or from one saved by an earlier start, and check both
/// the scene and the stored preferences.
/// </summary>
public class AccountTests
{
    [Fact]
    public void StartShowsLoginThenPhotosOnceLoggedIn()
    {
        // A first start with no saved user opens the account page (index 2) with the login panel.
        App.Start();
        Assert.Equal(2, App.Get<Navigation>().NavIndex());
        Assert.Equal("http://arlivephoto.oss.example", ConfigData.m_baseUrl);
        Assert.True(App.Shown("Canvas/PanelMy") && App.Shown("Canvas/PanelLogin"));
        Assert.NotNull(App.Get<BarCodeScannerBehaviour>());
        // These log lines come from the SDK's key check and are matched exactly as they are
        // logged.
        Assert.Contains("Pleaser enter KEY first!", App.Log);
        Assert.Contains("key is not valid", App.Log);
        Assert.Contains("versions.html", App.Log);
        Assert.Contains("OnCloudStateChange(setKeySuccess)", App.Log);
        Assert.DoesNotContain("Exception", App.Log);

        string name;
        App.NewUser(out name);
        App.Login(name);
        // Restarting on the same data folder must reuse the saved login and open the photo page at
        // index 0.
        App.Start(App.Data);
        Assert.Equal(0, App.Get<Navigation>().NavIndex());
        Assert.True(App.Shown("Canvas/PanelPhoto"));
    }

    [Fact]
    public void RegisterStoresTheUserOnce()
    {
        App.Start();
        // WebTest registers an account that can then log in as testuser2 with password 123456.
        App.Do("tap WebAccessManager.WebTest");
        Assert.True(App.Until(() => App.Log.Contains("_NetAccess: {\"status\":\"success\"}")));
        Assert.Contains("userid", App.Api("login", "username=testuser2&password=123456"));
        // A second registration must fail with err_code and leave the app logged out.
        App.Do("tap WebAccessManager.WebTest");
        Assert.True(App.Until(() => App.Log.Contains("err_code")));
        Assert.False(NetData.m_isLogin);
    }

    [Fact]
    public void LoginShowsUserHome()
    {
        string name;
        string id = App.NewUser(out name);
        App.Start();
        // The first attempt uses a four-letter name and the second a five-character password. Both
        // must be refused in the app, since no login request is logged.
        App.Do("type UserLogin.m_inputName abcd");
        App.Do("type UserLogin.m_inputPsw 123456");
        App.Do("tap UserLogin.StartLogin");
        App.Do("type UserLogin.m_inputName " + name);
        App.Do("type UserLogin.m_inputPsw 12345");
        App.Do("tap UserLogin.StartLogin");
        App.Frames(5);
        Assert.DoesNotContain("NetAccess:login", App.Log);

        // A wrong password that is long enough does reach the server, which answers with the error
        // dialog.
        App.Do("type UserLogin.m_inputPsw 654321");
        App.Do("tap UserLogin.StartLogin");
        Assert.True(App.Until(() => App.Shown("MessagePanel(Clone)/Text")));
        Assert.Equal("错误！", App.Text("MessagePanel(Clone)/Title"));
        Assert.Equal("用户名或密码错误", App.Text("MessagePanel(Clone)/Text"));
        App.Do("dialog ok");
        Assert.True(App.Until(() => !App.Shown("MessagePanel(Clone)") && !App.Ring.gameObject.activeInHierarchy));

        // App.Login logs in with the default password 123456, which is checked below.
        App.Login(name);
        Assert.Equal(id, NetData.m_userId);
        Assert.Equal(name, NetData.m_username);
        Assert.Equal("123456", NetData.m_password);
        Assert.False(App.Shown("Canvas/PanelLogin"));
        Assert.Equal(name, App.Text("Canvas/PanelMy/UserInfo/Nick"));
        // A new user is expected to show the placeholder sex and "-" for an empty sign.
        Assert.Equal("保密", App.Text("Canvas/PanelMy/UserInfo/Sex"));
        Assert.Equal("-", App.Text("Canvas/PanelMy/UserInfo/Sign"));
        Assert.True(App.Shown("Canvas/PanelMy/Button Edit") && App.Shown("Canvas/PanelMy/Button Quit"));
        // The user id is persisted, which is what lets a restart skip the login.
        Assert.Equal(id, PlayerPrefs.GetString("UserId"));
    }

    [Fact]
    public void EditProfile()
    {
        string name;
        string id = App.NewUser(out name);
        // The user's sex is first cleared on the server, so the edit starts from an empty value.
        App.Api("edit_user", "userid=" + id + "&oldPassword=123456&sex=");
        App.Start();
        App.Login(name);
        App.Do("tap UserHome.ShowEdit");
        Assert.True(App.Shown("Canvas/PanelMy/InfoEdit"));
        string[] values = { "小明", "你好", "13800000000", "长安街1号", "北京" };
        // The fields are filled in order: nickname, sign, mobile, address, area, as the assertions
        // below read them back.
        for (int i = 0; i < 5; i++) App.Do("type UserHome.m_inputList[" + i + "] " + values[i]);
        App.Frames(4);
        // Turning toggle 1 on is expected to show as "男".
        App.Do("toggle UserHome.m_sexToggleList[0] off");
        App.Do("toggle UserHome.m_sexToggleList[1] on");
        // The album list is asked for before the save is answered: each answer goes to its own handler.
        Assert.True(Player.Run("tap UserHome.Save"));
        App.Do("tap Navigation.Navigate 0");
        // The saved nickname is the sign that the save reply was handled, and the ring going away
        // is the sign that the album list was handled.
        Assert.True(App.Until(() => PlayerPrefs.GetString("UserNick") == "小明" && !App.Ring.gameObject.activeInHierarchy));
        Assert.DoesNotContain("Exception", App.Log);
        App.Do("tap Navigation.Navigate 2");
        Assert.Equal("小明", App.Text("Canvas/PanelMy/UserInfo/Nick"));
        Assert.Equal("男", App.Text("Canvas/PanelMy/UserInfo/Sex"));
        Assert.Equal("长安街1号", App.Text("Canvas/PanelMy/UserInfo/Address"));
        Assert.Equal("北京", PlayerPrefs.GetString("Area"));
        Assert.False(App.Shown("Canvas/PanelMy/InfoEdit"));
        Assert.Contains("\"mobile\":\"13800000000\"", App.Api("show_user", "userid=" + id));
    }

    /// <summary>
    /// This helper fills the three password fields and submits. It then waits for the message
    /// dialog, checks its text and dismisses it.
    /// </summary>
    static void EditPassword(string old, string p1, string p2, string message)
    {
        App.Do("type EditUserPassword.m_oldPassword " + old);
        App.Do("type EditUserPassword.m_password1 " + p1);
        App.Do("type EditUserPassword.m_password2 " + p2);
        App.Do("tap EditUserPassword.EditPassword");
        Assert.True(App.Until(() => App.Shown("MessagePanel(Clone)/Text")));
        Assert.Equal(message, App.Text("MessagePanel(Clone)/Text"));
        App.Do("dialog ok");
        Assert.True(App.Until(() => !App.Shown("MessagePanel(Clone)")));
    }

    [Fact]
    public void ChangePassword()
    {
        string id = App.StartLoggedIn();
        string name = NetData.m_username;
        App.Do("tap EditUserPassword.ShowEditPassword");
        // The wrong old password, the three-letter new one and the mismatch must all be caught in
        // the app, since no edit_user request is logged.
        EditPassword("wrong1", "abcdef", "abcdef", "原密码输入有误。");
        EditPassword("123456", "abc", "abc", "新密码少于6位。");
        EditPassword("123456", "abcdef", "abcdeg", "两次输入的密码不符。");
        Assert.DoesNotContain("a=edit_user", App.Log);
        EditPassword("123456", "abcdef", "abcdef", "密码修改成功！");
        Assert.False(App.Shown("Canvas/PanelEditPassword"));
        // The server is polled until the new password logs in, and after that the old one must
        // fail.
        Assert.True(App.Until(() => App.Api("login", "username=" + name + "&password=abcdef").Contains(id)));
        Assert.Contains("err_code", App.Api("login", "username=" + name + "&password=123456"));

        App.Do("tap Navigation.Navigate 2");
        App.Do("tap Navigation.LogoutHandler");
        // Once logged out, asking for the password panel must do nothing.
        App.Do("tap EditUserPassword.ShowEditPassword");
        Assert.False(App.Shown("Canvas/PanelEditPassword"));
        // The old password is now refused at login, and the dialog is dismissed before logging in
        // with the new one.
        App.Do("type UserLogin.m_inputName " + name);
        App.Do("type UserLogin.m_inputPsw 123456");
        App.Do("tap UserLogin.StartLogin");
        Assert.True(App.Until(() => App.Shown("MessagePanel(Clone)")));
        App.Do("dialog ok");
        App.Login(name, "abcdef");

        // A change that the server refuses (the password was changed elsewhere) keeps the old one.
        Assert.True(App.Until(() => PlayerPrefs.HasKey("UserId")));
        // The password is changed on the server behind the app's back, so the app's next change is
        // refused.
        App.Api("edit_user", "userid=" + id + "&oldPassword=abcdef&password=zzzzzz");
        App.Do("tap EditUserPassword.ShowEditPassword");
        App.Do("type EditUserPassword.m_oldPassword abcdef");
        App.Do("type EditUserPassword.m_password1 qwerty");
        App.Do("type EditUserPassword.m_password2 qwerty");
        App.Do("tap EditUserPassword.EditPassword");
        Assert.True(App.Until(() => App.Log.Contains("\"err_code\":\"5\"")));
        App.Frames(3);
        // The refusal with err_code 5 must show no dialog, keep the panel open and keep the stored
        // password.
        Assert.False(App.Shown("MessagePanel(Clone)"));
        Assert.True(App.Shown("Canvas/PanelEditPassword"));
        Assert.Equal("abcdef", NetData.m_password);
    }

    [Fact]
    public void LogoutForgetsTheUser()
    {
        App.StartLoggedIn();
        App.NewAlbum("album");
        App.Do("tap Navigation.Navigate 2");
        App.Do("tap Navigation.LogoutHandler");
        // Logging out must empty the local albums, the login fields and the saved user id.
        Assert.Empty(App.Albums());
        Assert.False(NetData.m_isLogin);
        Assert.Equal("", NetData.m_userId + NetData.m_username + NetData.m_password);
        Assert.False(PlayerPrefs.HasKey("UserId"));
        Assert.True(App.Shown("Canvas/PanelMy") && App.Shown("Canvas/PanelLogin"));
        // A restart on the same folder must stay logged out on the account page.
        App.Start(App.Data);
        Assert.Equal(2, App.Get<Navigation>().NavIndex());
        Assert.False(NetData.m_isLogin);
    }
}
