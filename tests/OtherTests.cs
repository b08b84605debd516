// The remaining jobs, through the player's scene.
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class OtherTests
{
    [Fact]
    public void QuitAsksFirst()
    {
        App.Start();
        // Escape asks first. Cancel must close the dialog without quitting, and a second escape
        // followed by ok must request the quit.
        App.Do("key escape");
        App.Frames(1);
        Assert.Equal("确定要退出吗？", App.Text("MessagePanel(Clone)/Text"));
        App.Do("dialog cancel");
        // Two frames are run because Unity finishes destroying objects only at the end of a frame.
        App.Frames(2);
        Assert.False(App.Shown("MessagePanel(Clone)") || Engine.QuitRequested);
        App.Do("key escape");
        App.Frames(1);
        App.Do("dialog ok");
        App.Frames(1);
        Assert.True(Engine.QuitRequested);
        Assert.Contains("ApplicationQuit...", App.Log);
    }

    [Fact]
    public void PublishedConfigOfAUser()
    {
        string name;
        string oid = App.NewUser(out name);
        // The fourth piece of the answer split on double quotes is used as the new category id,
        // and likewise for the photo id below.
        string cate = App.Api("add_cate", "userid=" + oid + "&cate_name=P&new_field1=").Split('"')[3];
        // This photo has auth_rule=1 and the next one has 0, and the config lists below hold only
        // this one. The checks expect ext1 2 to give mode 2, ext2 1 to give pose 1, and ext3 3 to
        // give ratio 0.5625.
        string pub = App.Api("add_photo", "userid=" + oid + "&cate_id=" + cate + "&photo=a.jpg&video=a.mp4&ext1=2&ext2=1&ext3=3&auth_rule=1").Split('"')[3];
        App.Api("add_photo", "userid=" + oid + "&cate_id=" + cate + "&photo=b.jpg&video=b.mp4&ext1=1&ext2=1&ext3=2&auth_rule=0");
        App.Start();
        App.Do("tap Main.LoadConfig " + oid);
        Assert.True(App.Until(() => App.Log.Contains("ConfigLoaded...")));
        Assert.Equal(new[] { "http://arlivephoto.oss.example/a.jpg" }, ConfigData.m_imgUrlList);
        Assert.Equal(new[] { pub }, ConfigData.m_nameList);
        Assert.Equal(new[] { "http://arlivephoto.oss.example/a.mp4" }, ConfigData.m_VideoList);
        Assert.Equal(new[] { 0.5625f }, ConfigData.m_RatioList);
        Assert.Equal(new[] { 1 }, ConfigData.m_poseList);
        Assert.Equal(new[] { 2 }, ConfigData.m_modeList);
        Assert.Equal("专辑名称", App.Get<Navigation>().m_DropDown.captionText.text);

        // A user with no photos must load a config with an empty name list.
        string empty = App.NewUser(out name);
        App.Start();
        App.Do("tap Main.LoadConfig " + empty);
        Assert.True(App.Until(() => App.Log.Contains("ConfigLoaded...")));
        Assert.Empty(ConfigData.m_nameList);
    }

    [Fact]
    public void CloudLoadAndDelete()
    {
        App.Start();
        string key = "cloud" + System.Guid.NewGuid().ToString("N") + ".jpg";
        byte[] bytes = App.Image(50, 50);
        // The JPEG goes straight into storage through the proxy. LoadFromCloud then gets a local
        // path, the key and 2, and the test watches m_txtPercent2 for the outcome.
        App.Http(HttpMethod.Put, "http://arlivephoto.oss.example/" + key, bytes);
        string path = System.IO.Path.Combine(App.NewDir(), "down.jpg");
        App.Get<CloudStorage>().LoadFromCloud(new object[] { path, key, 2 });
        Assert.True(App.Until(() => App.Get<UploadPhotoManager>().m_txtPercent2.text == "上传完毕。"));
        Assert.Contains("OnCloudStateChange(downloadSuccess)", App.Log);
        Assert.Equal(bytes, System.IO.File.ReadAllBytes(path));

        // A missing key must end in the failure text and a "downloadFail,0" log line.
        App.Get<CloudStorage>().LoadFromCloud(new object[] { path + "2", "missing.jpg", 2 });
        Assert.True(App.Until(() => App.Get<UploadPhotoManager>().m_txtPercent2.text == "上传失败！"));
        Assert.Contains("downloadFail,0", App.Log);

        App.Get<CloudStorage>().DeleteFromCloud(new[] { key });
        // Polls with GET until the object answers 404, since the delete finishes after the call
        // returns.
        Assert.True(App.Until(() => App.Http(HttpMethod.Get, "http://arlivephoto.oss.example/" + key).StatusCode == HttpStatusCode.NotFound));
    }

    [Fact]
    public void MessageBoxes()
    {
        App.Start();
        MessagePanel one = MessageBox.Show("plain");
        MessagePanel two = MessageBox.Show("T", "text");
        // Each box gets its own text component, and the text's parent is the panel itself.
        Assert.NotSame(one.text, two.text);
        Assert.Equal("plain", one.text.text);
        Assert.Equal("T", two.title.text);
        Assert.Equal("text", two.text.text);
        Assert.Same(one.gameObject, one.text.transform.parent.gameObject);
        two.Ignore();
        Assert.Equal(DialogResult.Ignore, two.dialog);
        Object.Destroy(one.gameObject);
        Object.Destroy(two.gameObject);

        // The component shows its box on the first frame. Cancel and ok are checked through the
        // log lines it writes, with "Cencel" spelled as logged.
        new GameObject("Caller").AddComponent<CallMessage>();
        App.Frames(1);
        Assert.Equal("My Message Box", App.Text("MessagePanel(Clone)/Text"));
        App.Do("dialog cancel");
        App.Frames(1);
        Assert.Contains("Cencel", App.Log);
        App.Do("dialog ok");
        App.Frames(2);
        Assert.Contains("OK", App.Log);
        Assert.False(App.Shown("MessagePanel(Clone)"));
    }

    [Fact]
    public void LoadingRing()
    {
        App.Start();
        Loading loading = App.Get<Loading>();
        loading.CtrlLoading(true);
        Assert.True(App.Shown("Canvas/PanelLoading/Ring"));
        // The ring starts empty, is at 0.5 after 50 frames and below 0.1 after 105 frames. These
        // values fit a step of 0.01 per frame that starts over after reaching 1.
        Assert.Equal(0f, App.Ring.fillAmount);
        App.Frames(50);
        Assert.Equal(0.5f, App.Ring.fillAmount, 2);
        App.Frames(55);
        Assert.True(App.Ring.fillAmount < 0.1f);
        // Progress is a percentage, so 40 gives a fill of 0.4.
        loading.SetPorgress(40);
        Assert.Equal(0.4f, App.Ring.fillAmount, 3);
        loading.CtrlLoading(false);
        Assert.False(App.Shown("Canvas/PanelLoading"));
    }

    [Fact]
    public void MenuAndNavigation()
    {
        App.Start();
        App.Do("tap Navigation.MenuVisible");
        // Before login, the menu button leaves the menu hidden.
        Assert.False(App.Shown("Canvas/Menu"));
        App.StartLoggedIn();
        Navigation nav = App.Get<Navigation>();
        App.Do("tap Navigation.MenuVisible");
        Assert.True(App.Shown("Canvas/Menu"));
        string[] panels = { "PanelNewAlbum", "PanelNewPhoto", "PanelPhotoList", "PanelNewPhoto" };
        for (int i = 0; i < 4; i++)
        {
            App.Do("tap Navigation.OnMenuSelect " + i);
            // Item i gives index i + 3, so items 1 and 3 both open PanelNewPhoto under the
            // different indices 4 and 6.
            Assert.Equal(i + 3, nav.NavIndex());
            Assert.True(App.Shown("Canvas/" + panels[i]) && !App.Shown("Canvas/Menu"));
        }
        // Back from index 6 goes to 5, and back from 3 or 4 goes to 0.
        App.Do("tap Navigation.BackFromNewPhotoView");
        Assert.Equal(5, nav.NavIndex());
        App.Do("tap Navigation.OnMenuSelect 0");
        App.Do("tap Navigation.BackFromNewPhotoView");
        Assert.Equal(0, nav.NavIndex());
        App.Do("tap Navigation.OnMenuSelect 1");
        App.Do("tap Navigation.BackFromNewPhotoView");
        Assert.Equal(0, nav.NavIndex());
        for (int i = 2; i >= 0; i--)
        {
            App.Do("tap Navigation.Navigate " + i);
            // The sprite name from the first underscore on must be "_selected" for the tapped
            // button and "_normal" for the other two.
            for (int b = 0; b < 3; b++) Assert.Equal(b == i ? "_selected" : "_normal", nav.m_mainBtnArray[b].sprite.name.Substring(nav.m_mainBtnArray[b].sprite.name.IndexOf('_')));
        }
        App.Do("tap Navigation.ShowLoadTip");
        Assert.True(App.Shown("Canvas/PanelFind"));
        App.Do("tap Navigation.HideLoadTip");
        Assert.False(App.Shown("Canvas/PanelFind"));
        App.Do("tap Navigation.ShowLoginView");
        // While logged in, ShowLoginView leaves the login panel hidden.
        Assert.False(App.Shown("Canvas/PanelLogin"));
    }

    [Fact]
    public void ToggleLook()
    {
        App.Start();
        UnityEngine.UI.Toggle t = App.Get<Navigation>().m_mainToggleArray[0];
        App.Do("toggle Navigation.m_mainToggleArray[0] off");
        App.Frames(1);
        // Off shows the background at alpha 1 and hides the checkmark, and on swaps the two.
        Assert.Equal(1f, t.targetGraphic.color.a);
        Assert.Equal(0f, t.graphic.color.a);
        App.Do("toggle Navigation.m_mainToggleArray[0] on");
        App.Frames(1);
        Assert.Equal(0f, t.targetGraphic.color.a);
        Assert.Equal(1f, t.graphic.color.a);
    }

    [Fact]
    public void OnScreenLog()
    {
        App.Start();
        Logger.Log("late");
        Assert.Equal("late", App.Text("Canvas/Log"));
        Assert.Contains("late", App.Log);
        // With m_info null, Log still writes to the console, but the on-screen text keeps its last
        // value.
        Logger.m_info = null;
        Logger.Log("early");
        Assert.Contains("early", App.Log);
        Assert.Equal("late", App.Text("Canvas/Log"));
    }

    [Fact]
    public void BundledData()
    {
        // Reset first so the check sees only what LoadConfig sets; 5 matches 2 + 3.
        LocaleData.m_duration = 0;
        LocaleData.LoadConfig();
        Assert.Equal(2, LocaleData.m_cfgTextList.Length);
        Assert.Equal(new[] { 2f, 3f }, LocaleData.m_cfgTimeList);
        Assert.Equal(5f, LocaleData.m_duration);
        // The static lists are emptied first so the comparison sees only what this call adds.
        DataLoad.m_imgList.Clear();
        DataLoad.m_VideoList.Clear();
        DataLoad.LoadTipConfig();
        Assert.Equal(new[] { "target1.jpg", "target2.jpg" }, DataLoad.m_imgList);
        Assert.Equal(new[] { "video1.mp4", "video2.mp4" }, DataLoad.m_VideoList);
    }
}
