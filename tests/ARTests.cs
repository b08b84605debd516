// AR jobs. The SDK stand-in refuses the licence key, so no camera finds a code or a
// target: these begin behind that check, with Main.BarCodeSuccess and the targets' found handlers.
using System.Collections.Generic;
using EasyAR;
using EasyARSample;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the app's own scene through App and Player commands, then checks scene objects,
/// NetData fields, the log and the server. Recognition is simulated by calling Main.BarCodeSuccess
/// and the targets' found and lost handlers directly.
/// </summary>
public class ARTests
{
    /// <summary>A logged-in user with albums A (auto-play, flat item; manual-play, upright item) and B (one item).</summary>
    static string[] TwoAlbums()
    {
        App.StartLoggedIn();
        string a = App.NewAlbum("A");
        App.Upload(320, 240, "1 1 1 0");
        App.Upload(300, 200, "2 2 2 0");
        // This third upload comes after NewAlbum("B"), which matches the summary's claim that B
        // holds one item while A holds the first two.
        string b = App.NewAlbum("B");
        App.Upload(200, 200, "1 1 1 0");
        // The ids are returned in creation order, so index 0 is album A and index 1 is album B.
        return new[] { a, b };
    }

    /// <summary>
    /// Opens the AR view for one album from the album list. It waits for that album's View button
    /// and for the loading ring to be hidden before clicking, then waits until the tracker reports
    /// at least one loaded target.
    /// </summary>
    static void Preview(string cate)
    {
        App.Do("tap Navigation.Navigate 0");
        Assert.True(App.Until(() => App.Shown("Album_" + cate + "/Album Lable/Button View") && !App.Ring.gameObject.activeInHierarchy));
        App.Do("click Album_" + cate + "/Album Lable/Button View");
        Assert.True(App.Until(() => Targets().Count > 0 && !App.Ring.gameObject.activeInHierarchy));
    }

    /// <summary>
    /// FindObjectOfType yields null while no tracker exists, and null tests false, so callers get
    /// an empty list and can poll Count before the AR view is built.
    /// </summary>
    static List<ImageTargetBaseBehaviour> Targets() { return Object.FindObjectOfType<TrackerBehaviour>() ? Object.FindObjectOfType<TrackerBehaviour>().LoadedTargetBehaviours : new List<ImageTargetBaseBehaviour>(); }

    /// <summary>
    /// The photos are read from the app's local collection under the current user id. ToArray takes
    /// a snapshot, so indexes stay fixed even if the list changes later.
    /// </summary>
    static Photo[] PhotosOf(string cate) { return App.Collection.FindAlbum(NetData.m_userId, cate).m_photoList.ToArray(); }

    [Fact]
    public void PreviewAnAlbum()
    {
        string[] cates = TwoAlbums();
        Preview(cates[0]);
        Main main = App.Get<Main>();
        // Index 1 is where the View button leads, the AR view; Preview left the album list at
        // index 0.
        Assert.Equal(1, App.Get<Navigation>().NavIndex());
        Assert.True(main.m_ARCamera.activeSelf && !main.m_camera.gameObject.activeSelf);
        Assert.Equal(NetData.m_username, App.Text("Canvas/PanelTop/UserName"));
        Assert.True(App.Shown("Canvas/Eyeglass"));
        Assert.Equal("A", App.Get<Navigation>().m_DropDown.captionText.text);
        // There is one dropdown option per album, and A is the caption because its View button was
        // clicked.
        Assert.Equal(2, App.Get<Navigation>().m_DropDown.options.Count);
        Photo[] photos = PhotosOf(cates[0]);
        Assert.Equal(2, Targets().Count);
        foreach (Photo p in photos)
        {
            GameObject go = GameObject.Find("ImageTarget-" + p.m_photoId);
            // ManualPlay items are fetched through the AutoPlay type, so ManualPlay must derive
            // from it; m_mode 2 is expected to be exactly the ManualPlay case.
            ImageTarget_DynamicLoad_AutoPlay t = go.GetComponent<ImageTarget_DynamicLoad_AutoPlay>();
            Assert.Equal(p.m_mode == 2, t is ImageTarget_DynamicLoad_ManualPlay);
            Assert.Equal(p.m_thumbPath, t.Path);
            Assert.True(System.IO.File.Exists(t.Path));
            Assert.Equal(p.m_videoUrl, t.video);
            Assert.Equal(p.m_pose, t.m_pose);
            // A stored ratio of 1 is expected on the target as 0.75; any other ratio, for example
            // 0.5, must pass through unchanged.
            Assert.Equal(p.m_ratio == 1 ? 0.75f : p.m_ratio, t.m_ratio);
        }
        // Calling the found handler of photos[1] stands in for the camera seeing that print; it
        // should show the loading indicator and the full-screen button.
        Assert.True(Player.Run("tap ImageTarget-" + photos[1].m_photoId + "/ImageTarget_DynamicLoad_AutoPlay.OnTargetFound"));
        Assert.True(main.m_Loading.activeSelf && App.Shown("Canvas/Button FullScreen"));
        // Going back to the album list must tear the AR view down within one frame: no targets, no
        // target object, and no loading indicator or full-screen button.
        App.Do("tap Navigation.Navigate 0");
        App.Frames(1);
        Assert.Empty(Targets());
        Assert.False(App.Shown("ImageTarget-" + photos[0].m_photoId));
        Assert.False(main.m_Loading.activeSelf || App.Shown("Canvas/Button FullScreen"));
    }

    [Fact]
    public void SwitchAlbumInTheARView()
    {
        string[] cates = TwoAlbums();
        Preview(cates[0]);
        Assert.Equal("A", App.Get<Navigation>().m_DropDown.captionText.text);
        Photo b = PhotosOf(cates[1])[0];
        // The option index is looked up by its text rather than assumed, and B is selected in the
        // AR view's own dropdown.
        App.Do("select Navigation.m_DropDown " + App.Get<Navigation>().m_DropDown.options.FindIndex(o => o.text == "B"));
        // The switch must replace A's two targets with B's single one, not add to them.
        Assert.True(App.Until(() => Targets().Count == 1 && App.Shown("ImageTarget-" + b.m_photoId)));
        Assert.Equal(b.m_thumbPath, Targets()[0].Path);
        Assert.DoesNotContain("Exception", App.Log);
    }

    [Fact]
    public void ScanAUsersCode()
    {
        // The second user is built directly through the web API. It gets a nickname and sign, one
        // album, a photo with auth_rule 1 whose image is put on the storage host, and a photo with
        // auth_rule 0 whose image is not.
        string other;
        string oid = App.NewUser(out other);
        App.Api("edit_user", "userid=" + oid + "&oldPassword=123456&nickname=Shop&sign=Welcome");
        // Split('"')[3] takes the fourth quote-delimited piece. For a reply shaped {"id":"7",...
        // the pieces are {, id, :, 7, so this only works when the id is the reply's first value.
        string cate = App.Api("add_cate", "userid=" + oid + "&cate_name=P&new_field1=").Split('"')[3];
        App.Http(System.Net.Http.HttpMethod.Put, "http://arlivephoto.oss.example/pub" + oid + ".jpg", App.Image(320, 240));
        string pub = App.Api("add_photo", "userid=" + oid + "&cate_id=" + cate + "&photo=pub" + oid + ".jpg&video=pub.mp4&ext1=1&ext2=1&ext3=2&auth_rule=1").Split('"')[3];
        string priv = App.Api("add_photo", "userid=" + oid + "&cate_id=" + cate + "&photo=priv.jpg&video=priv.mp4&ext1=1&ext2=1&ext3=2&auth_rule=0").Split('"')[3];
        App.StartLoggedIn();
        // The user previews the second of two albums, logs out and scans as a guest.
        App.NewAlbum("A");
        string b = App.NewAlbum("B");
        App.Do("tap Navigation.Navigate 0");
        Assert.True(App.Until(() => App.Shown("Album_" + b + "/Album Lable/Button View") && !App.Ring.gameObject.activeInHierarchy));
        App.Do("click Album_" + b + "/Album Lable/Button View");
        // A value of 1 is the second dropdown entry; the album opened was B.
        Assert.Equal(1, App.Get<Navigation>().m_DropDown.value);
        // The user goes to the account page, logs out there, and returns to the AR view as a
        // guest.
        App.Do("tap Navigation.Navigate 2");
        App.Do("tap Navigation.LogoutHandler");
        App.Do("tap Navigation.Navigate 1");

        // Two scans are sent back to back, and the second one carries an id that belongs to no
        // one.
        App.Do("tap Main.BarCodeSuccess " + oid);
        App.Do("tap Main.BarCodeSuccess 999");
        Assert.True(App.Until(() => App.Shown("Canvas/PanelFind")));
        // The panel must show the first scan's user, so the "999" scan did not replace it.
        Assert.Equal("Shop", App.Text("Canvas/PanelFind/Name1"));
        Assert.Equal("Shop", App.Text("Canvas/PanelFind/Name2"));
        Assert.Equal("Welcome", App.Text("Canvas/PanelFind/Desc"));
        // Split yields one piece more than the number of occurrences, so Length - 2 == 1 holds
        // when "NetAccess:show_user" appears exactly twice in the log.
        Assert.Equal(1, App.Log.Split("NetAccess:show_user").Length - 2);
        // HideLoadTip closes the found panel without loading anything, so no targets exist
        // afterwards.
        App.Do("tap Navigation.HideLoadTip");
        App.Frames(5);
        Assert.False(App.Shown("Canvas/PanelFind"));
        Assert.Empty(Targets());

        App.Do("tap Main.BarCodeSuccess " + oid);
        Assert.True(App.Until(() => App.Shown("Canvas/PanelFind")));
        // StartLoadConfig is the accepting path: it loads the scanned user's targets.
        App.Do("tap Navigation.StartLoadConfig");
        Assert.True(App.Until(() => App.Shown("ImageTarget-" + pub)));
        // Only the auth_rule 1 photo is expected to load for a guest.
        Assert.False(App.Shown("ImageTarget-" + priv));
        Assert.Single(Targets());
        // The top bar is expected to show the scanned user's id, not the nickname.
        Assert.Equal(oid, App.Text("Canvas/PanelTop/UserName"));
    }

    [Fact]
    public void PlaybackAndFullScreen()
    {
        string[] cates = TwoAlbums();
        Preview(cates[0]);
        Photo[] photos = PhotosOf(cates[0]);
        // Per the TwoAlbums summary, photos[1] is A's first upload (auto-play) and photos[0] its
        // second (manual-play), so the local list is ordered newest first.
        string auto = "ImageTarget-" + photos[1].m_photoId, manual = "ImageTarget-" + photos[0].m_photoId;
        Main main = App.Get<Main>();

        Assert.True(Player.Run("tap " + auto + "/ImageTarget_DynamicLoad_AutoPlay.OnTargetFound"));
        Assert.True(main.m_Loading.activeSelf);
        VideoPlayerBehaviour video = GameObject.Find(auto + "/Video").GetComponent<VideoPlayerBehaviour>();
        Assert.Equal(photos[1].m_videoUrl, video.Path);
        // The loading indicator must stay up until the video actually plays, then hide.
        Assert.True(App.Until(() => video.IsPlaying));
        Assert.False(main.m_Loading.activeSelf);
        Assert.True(App.Shown("Canvas/Button FullScreen"));
        // Comparing the ToString forms compares the rounded printed values rather than exact
        // floats; the z scale is 1.02 × 0.75 = 0.765, following the ratio checked in
        // PreviewAnAlbum.
        Assert.Equal(new Vector3(1.02f, 1f, 1.02f * 0.75f).ToString(), video.transform.localScale.ToString());

        App.Do("tap " + manual + "/ImageTarget_DynamicLoad_ManualPlay.OnTargetFound");
        VideoPlayerBehaviour manualVideo = GameObject.Find(manual + "/Video").GetComponent<VideoPlayerBehaviour>();
        // A manual-play video is expected to become ready without starting, and its negative x
        // rotation tilts the upright item.
        Assert.True(App.Until(() => manualVideo.IsReady));
        Assert.False(manualVideo.IsPlaying);
        Assert.True(manualVideo.transform.localRotation.x < 0);
        // Each click on the target toggles playback: the first starts it and the second stops it.
        App.Do("click " + manual);
        Assert.True(manualVideo.IsPlaying);
        App.Do("click " + manual);
        Assert.False(manualVideo.IsPlaying);
        // After the manual target is lost, the full-screen button is expected to be hidden even
        // though the auto video is still playing.
        App.Do("tap " + manual + "/ImageTarget_DynamicLoad_ManualPlay.OnTargetLost");
        Assert.False(App.Shown("Canvas/Button FullScreen"));

        // Full screen is expected to move only the auto video under VideoParent, leave the manual
        // video on its target, swap the AR camera for the plain camera and hide the top and
        // main-button panels.
        App.Do("tap InputController.SwitchFullScreen");
        Assert.Equal("VideoParent", video.transform.parent.name);
        Assert.Same(manualVideo.transform.parent, GameObject.Find(manual).transform);
        Assert.False(main.m_ARCamera.activeSelf);
        Assert.True(main.m_camera.gameObject.activeSelf);
        Assert.False(App.Shown("Canvas/PanelTop") || App.Shown("Canvas/PanelMainButton"));
        float portrait = video.transform.localScale.x;
        // Rotating to landscape must rescale the video while keeping z/x at 0.75 to three
        // decimals.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Assert.True(App.Until(() => video.transform.localScale.x != portrait));
        Assert.Equal(0.75f, video.transform.localScale.z / video.transform.localScale.x, 3);
        // Switching back must return the video to its own target and restore the panels and the AR
        // camera.
        App.Do("tap InputController.SwitchFullScreen");
        Assert.Same(GameObject.Find(auto).transform, video.transform.parent);
        Assert.True(App.Shown("Canvas/PanelTop") && main.m_ARCamera.activeSelf && !main.m_camera.gameObject.activeSelf);

        // Losing the auto target must stop its playback.
        App.Do("tap " + auto + "/ImageTarget_DynamicLoad_AutoPlay.OnTargetLost");
        Assert.False(video.IsPlaying);
    }

    [Fact]
    public void Glasses()
    {
        App.Start();
        App.Do("tap Navigation.Navigate 1");
        App.Frames(2);
        StereoCamera s = App.Get<EyeGlassController>().m_stearoCamera;
        // Stereo mode is expected to allow only landscape rotation, enable both eye cameras at a
        // 45° field of view, and hang the reality plane under the left eye.
        App.Do("tap EyeGlassController.SwitchMode");
        // Each mode switch is given one frame to apply before it is checked.
        App.Frames(1);
        Assert.True(Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight && !Screen.autorotateToPortrait);
        Assert.True(s.stereoCamera.activeSelf && !s.singleCamera.activeSelf);
        Assert.Equal(45f, s.liftStereoCamera.GetComponent<Camera>().fieldOfView);
        Assert.Equal(45f, s.rightStereoCamera.GetComponent<Camera>().fieldOfView);
        Assert.Same(s.liftStereoCamera.transform, s.realityPlane.transform.parent);
        // Switching back must force portrait, re-enable the single camera and move the reality
        // plane back under it.
        App.Do("tap EyeGlassController.SwitchMode");
        App.Frames(1);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.True(Screen.autorotateToPortrait && !Screen.autorotateToLandscapeLeft);
        Assert.True(s.singleCamera.activeSelf && !s.stereoCamera.activeSelf);
        Assert.Same(s.singleCamera.transform, s.realityPlane.transform.parent);
    }
}
