// Album jobs and the upload job, through the player's scene.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests build albums through the app or directly through the API, then compare the scene,
/// the local collection and the server's lists.
/// </summary>
public class AlbumTests
{
    /// <summary>
    /// This is the parent of the album list's items, read in list order.
    /// </summary>
    static Transform Content { get { return App.Get<AlbumManager>().m_content; } }

    /// <summary>Shows the album list, then an album's photo list.</summary>
    static void OpenPhotoList(string cateId)
    {
        App.Do("tap Navigation.Navigate 0");
        Assert.True(App.Until(() => App.Shown("Album_" + cateId + "/Album Lable/Button Edit") && !App.Ring.gameObject.activeInHierarchy));
        App.Do("click Album_" + cateId + "/Album Lable/Button Edit");
        Assert.Equal(5, App.Get<Navigation>().NavIndex());
    }

    /// <summary>
    /// The album index defaults to 0, the newest album, since albums are listed newest first.
    /// </summary>
    static Photo[] Photos(int album = 0) { return App.Albums()[album].m_photoList.ToArray(); }

    [Fact]
    public void AlbumListFromTheServer()
    {
        string id = App.StartLoggedIn();
        // A new user starts with an empty album list and no logged exception.
        Assert.Equal(0, Content.childCount);
        Assert.DoesNotContain("Exception", App.Log);

        // Two albums are created through the API, and only the newer one gets a photo, whose image
        // is put on the storage host first.
        string older = App.Api("add_cate", "userid=" + id + "&cate_name=Old&new_field1=first").Split('"')[3];
        string newer = App.Api("add_cate", "userid=" + id + "&cate_name=New&new_field1=second").Split('"')[3];
        App.Http(HttpMethod.Put, "http://arlivephoto.oss.example/t" + id + ".jpg", App.Image(320, 240));
        App.Api("add_photo", "userid=" + id + "&cate_id=" + newer + "&photo=t" + id + ".jpg&video=v.mp4&ext1=1&ext2=1&ext3=2&auth_rule=0");
        App.Start(App.Data);
        Assert.True(App.Until(() => App.Shown("Album_" + older) && App.Shown("Album_" + newer + "/Image/RawImage1") && !App.Ring.gameObject.activeInHierarchy));
        // The newer album must be the first child, so the list is ordered newest first.
        Assert.Equal("Album_" + newer, Content.GetChild(0).name);
        Assert.Equal("New", App.Text("Album_" + newer + "/Album Lable/AlbumName"));
        Assert.Equal("second", App.Text("Album_" + newer + "/Album Lable/AlbumDescription"));
        Assert.NotEqual("", App.Text("Album_" + newer + "/Album Lable/AlbumTime"));
        Assert.True(App.Until(() => GameObject.Find("Album_" + newer + "/Image/RawImage1").GetComponent<RawImage>().texture));
        Texture t = GameObject.Find("Album_" + newer + "/Image/RawImage1").GetComponent<RawImage>().texture;
        Assert.Equal(320, t.width);
        Assert.Equal(240, t.height);
        Assert.True(File.Exists(App.Data + "/thumb/" + id + "/t" + id + ".jpg"));

        // Leaving the list and coming back must not request the album list again.
        int lists = Count(App.Log, "a=get_cate_list");
        App.Do("tap Navigation.Navigate 2");
        App.Do("tap Navigation.Navigate 0");
        Assert.True(App.Until(() => App.Shown("Album_" + newer + "/Album Lable") && !App.Ring.gameObject.activeInHierarchy));
        Assert.Equal(lists, Count(App.Log, "a=get_cate_list"));
    }

    /// <summary>
    /// Occurrences are counted by how much text their removal takes away. For example, "a=x a=x"
    /// with part "a=x" loses 6 characters, and 6 / 3 = 2. The part must be non-empty, since its
    /// length is the divisor.
    /// </summary>
    static int Count(string text, string part) { return (text.Length - text.Replace(part, "").Length) / part.Length; }

    [Fact]
    public void NewAlbum()
    {
        App.StartLoggedIn();
        // Menu entry 0 opens the new-album panel.
        App.Do("tap Navigation.MenuVisible");
        App.Do("tap Navigation.OnMenuSelect 0");
        // Submitting with an empty name must show a dialog and send no add_cate request.
        App.Do("tap AlbumManager.NewAlbum");
        Assert.True(App.Until(() => App.Shown("MessagePanel(Clone)")));
        Assert.Equal("请输入影集名称。", App.Text("MessagePanel(Clone)/Text"));
        App.Do("dialog ok");
        Assert.DoesNotContain("a=add_cate", App.Log);
        // Preset 1 fills the name field, and that name is used for the album.
        App.Do("tap PresetCateManager.SelectPresetCate 1");
        Assert.Equal("家庭合影", App.Get<AlbumManager>().m_inputAlbumName.text);
        App.Do("tap AlbumManager.NewAlbum");
        Assert.True(App.Until(() => App.Albums().Count == 1));
        Assert.Equal("家庭合影", App.Albums()[0].m_albumName);
        Assert.False(App.Shown("Canvas/PanelNewAlbum"));
        // The upload page's album dropdown must select the new album.
        Dropdown cate = App.Get<UploadPhotoManager>().m_combCate;
        Assert.Equal("家庭合影", cate.options[cate.value].text);
        Assert.Equal("家庭合影", cate.captionText.text);
        App.Do("tap Navigation.Navigate 0");
        Assert.True(App.Until(() => App.Shown("Album_" + App.Albums()[0].m_albumCateId)));
    }

    [Fact]
    public void PhotoListAndDeletePhoto()
    {
        string id = App.StartLoggedIn();
        string cate = App.NewAlbum("A");
        App.Upload(320, 240);
        App.Upload(200, 100);
        Photo[] photos = Photos();
        OpenPhotoList(cate);
        Assert.Equal("A", App.Text("Canvas/PanelPhotoList/Title"));
        // photos[1] is the first upload, 320×240, because the list is newest first.
        string item = "PhotoEditItem_" + photos[1].m_photoId;
        Assert.True(App.Until(() => GameObject.Find(item + "/Image/RawImage").GetComponent<RawImage>().texture));
        Assert.Equal(320, GameObject.Find(item + "/Image/RawImage").GetComponent<RawImage>().texture.width);
        Assert.True(App.Shown("PhotoEditItem_" + photos[0].m_photoId));

        // Deleting must remove the photo locally, from the scene and from the server, and leave
        // the other photo in place.
        App.Do("click " + item + "/Image/RawImage/Button Delete");
        Assert.True(App.Until(() => Photos().Length == 1));
        App.Frames(2);
        Assert.False(App.Shown(item));
        Assert.True(App.Shown("PhotoEditItem_" + photos[0].m_photoId));
        Assert.DoesNotContain("\"id\":\"" + photos[1].m_photoId + "\"", App.ServerPhotos(id));
    }

    [Fact]
    public void EditPhoto()
    {
        string id = App.StartLoggedIn();
        string a = App.NewAlbum("A");
        App.Upload(320, 240, "1 1 1 0", "one");
        App.Upload(320, 240, "2 2 2 1", "two");
        string b = App.NewAlbum("B");
        // Albums()[1] is A, because B is newer. Within A, the first upload "one" is at index 1 and
        // "two" is at index 0.
        Photo one = App.Albums()[1].m_photoList[1], two = App.Albums()[1].m_photoList[0];

        OpenPhotoList(a);
        App.Do("click PhotoEditItem_" + two.m_photoId + "/Image/RawImage/Button Edit");
        UploadPhotoManager up = App.Get<UploadPhotoManager>();
        // The edit form is filled asynchronously. The test expects "2 2 2 1" to show as the second
        // mode, pose and ratio toggles with the auth toggle on.
        Assert.True(App.Until(() => up.m_modeArr[1].isOn && up.m_poseArr[1].isOn && up.m_ratioArr[1].isOn && up.m_toggleAuth.isOn && !up.m_ratioArr[0].isOn));
        Assert.Equal("two", up.m_txtTitle.text);

        App.Do("tap Navigation.BackFromNewPhotoView");
        App.Do("click PhotoEditItem_" + one.m_photoId + "/Image/RawImage/Button Edit");
        // Index 6 is the photo edit view, reached again after going back.
        Assert.Equal(6, App.Get<Navigation>().NavIndex());
        Assert.True(App.Until(() => up.m_ratioArr[0].isOn && up.m_modeArr[0].isOn && !up.m_toggleAuth.isOn));
        Assert.Equal("A", up.m_combCate.captionText.text);
        Assert.DoesNotContain("Exception", App.Log);

        // The photo is renamed and moved to B. After the save the app returns to the album list at
        // index 0, and both the local collection and the server must show the move.
        App.Do("type UploadPhotoManager.m_txtTitle renamed");
        App.Do("select UploadPhotoManager.m_combCate " + up.m_combCate.options.FindIndex(o => o.text == "B"));
        App.Do("tap UploadPhotoManager.SubmitPhotoInfo");
        Assert.True(App.Until(() => App.Get<Navigation>().NavIndex() == 0));
        Assert.Equal("renamed", App.Collection.FindAlbum(id, b).FindPhoto(one.m_photoId).m_name);
        Assert.DoesNotContain(App.Collection.FindAlbum(id, a).m_photoList, p => p.m_photoId == one.m_photoId);
        Assert.Contains("\"cate_id\":\"" + b + "\",\"title\":\"renamed\"", App.ServerPhotos(id));
    }

    [Fact]
    public void DeleteAlbum()
    {
        string id = App.StartLoggedIn();
        string old = App.NewAlbum("Old");
        string cate = App.NewAlbum("A");
        App.Do("tap Navigation.Navigate 0");
        Assert.True(App.Until(() => App.Shown("Album_" + old + "/Album Lable/Button View") && !App.Ring.gameObject.activeInHierarchy));
        // Viewing Old sets the current album index to 1, because Old is second in the newest-first
        // list.
        App.Do("click Album_" + old + "/Album Lable/Button View");
        Assert.Equal(1, NetData.m_currentAlbumIndex);
        OpenPhotoList(cate);
        App.Do("tap PhotoEditListManager.DeleteAlbumCate");
        Assert.True(App.Until(() => App.Shown("MessagePanel(Clone)")));
        Assert.Equal("确定要删除整个影集吗？", App.Text("MessagePanel(Clone)/Text"));
        // Cancelling must keep both albums and send no delete_cate request.
        App.Do("dialog cancel");
        App.Frames(3);
        Assert.DoesNotContain("a=delete_cate", App.Log);
        Assert.Equal(2, App.Albums().Count);
        App.Do("tap PhotoEditListManager.DeleteAlbumCate");
        App.Frames(1);
        App.Do("dialog ok");
        Assert.True(App.Until(() => App.Albums().Count == 1 && App.Get<Navigation>().NavIndex() == 0));
        App.Frames(2);
        Assert.False(App.Shown("Album_" + cate));
        Assert.DoesNotContain("\"id\":\"" + cate + "\"", App.Api("get_cate_list", "userid=" + id + "&start=0&length=100"));
        // After A is deleted, the upload page's dropdown must fall back to Old without an
        // exception.
        App.Do("tap Navigation.OnMenuSelect 1");
        Assert.DoesNotContain("Exception", App.Log);
        Assert.Equal("Old", App.Get<UploadPhotoManager>().m_combCate.captionText.text);
    }

    [Fact]
    public void UploadNewItem()
    {
        // Each size array holds the upload width and height, the expected thumbnail width and the
        // expected list-image height. For 1280×960 that is 640 and 480; for 300×200 the values are
        // unchanged.
        foreach (int[] size in new[] { new[] { 1280, 960, 640, 480 }, new[] { 300, 200, 300, 200 } })
        {
            // Each pass starts with a fresh user, so Photos()[0] is that pass's only item.
            string id = App.StartLoggedIn();
            App.NewAlbum("A");
            App.Do("tap Navigation.OnMenuSelect 1");
            // Submitting with nothing picked must not add a photo: the log must end up with
            // exactly one add_photo, which comes from App.Upload.
            App.Do("tap UploadPhotoManager.SubmitPhotoInfo");
            App.Upload(size[0], size[1], "2 2 3 1", "t");
            Assert.DoesNotContain("Exception", App.Log);
            Assert.Equal(1, App.Log.Split("NetAccess:add_photo").Length - 1);
            Photo p = Photos()[0];
            Assert.Equal("t", p.m_name);
            Texture2D thumb = new Texture2D(2, 2);
            Assert.True(thumb.LoadImage(File.ReadAllBytes(p.m_thumbPath)));
            Assert.Equal(size[2], thumb.width);
            Assert.StartsWith(App.Data + "/thumb/" + id + "/", p.m_thumbPath);
            Assert.Equal(HttpStatusCode.OK, App.Http(HttpMethod.Get, p.m_imgUrl).StatusCode);
            Assert.Equal(HttpStatusCode.OK, App.Http(HttpMethod.Get, p.m_videoUrl).StatusCode);
            // The test expects upload settings "2 2 3 1" to be stored as auth_rule 1, ext1 2, ext2
            // 2 and ext3 3.
            Assert.Contains("\"auth_rule\":\"1\",\"ext1\":\"2\",\"ext2\":\"2\",\"ext3\":\"3\"", App.ServerPhotos(id));
            string raw = "Album_" + App.Albums()[0].m_albumCateId + "/Image/RawImage1";
            Assert.True(App.Until(() => App.Shown(raw) && GameObject.Find(raw).GetComponent<RawImage>().texture));
            Assert.Equal(size[3], GameObject.Find(raw).GetComponent<RawImage>().texture.height);
        }

        App.Do("tap Navigation.OnMenuSelect 1");
        App.Do("tap UploadPhotoManager.PickMedia 1");
        // The server is stopped while an image is picked, so the upload must report failure; after
        // a restart the same pick must succeed.
        App.StopServer();
        App.Do("pick " + App.SaveFile("p.jpg", App.Image(100, 100)));
        Assert.True(App.Until(() => App.Get<UploadPhotoManager>().m_txtPercent1.text == "上传失败！"));
        App.StartServer();
        App.Do("tap UploadPhotoManager.PickMedia 1");
        App.Do("pick " + App.SaveFile("p.jpg", App.Image(100, 100)));
        Assert.True(App.Until(() => App.Get<UploadPhotoManager>().m_txtPercent1.text == "上传完毕。"));

        // A pick that comes back with no file leaves the picker free for the next one.
        App.Do("tap UploadPhotoManager.PickMedia 2");
        App.Do("pick");
        App.Do("tap UploadPhotoManager.PickMedia 2");
        App.Do("pick " + App.SaveFile("v.mp4", new byte[] { 1, 2, 3 }));
        Assert.True(App.Until(() => App.Get<UploadPhotoManager>().m_txtPercent2.text == "上传完毕。"));
    }
}
