// The calls that need no scene.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests need no scene or App.Start. Only App.Image and App.NewDir are borrowed.
/// </summary>
public class UnitTests
{
    [Fact]
    public void StringUtilRules()
    {
        StringUtil u = new StringUtil();
        // Empty input gives null, but empty items inside a list are kept.
        Assert.Null(u.GetItemList(""));
        Assert.Equal(new[] { "a", "", "b" }, u.GetItemList("a,,b"));
        Assert.Equal("b", u.GetItemInfo("a,b", 1));
        // An index past the end gives "", and a trailing comma counts as an item, which makes
        // three.
        Assert.Equal("", u.GetItemInfo("a,b", 2));
        Assert.Equal(3, u.GetItemCount("a,b,"));
        Assert.Equal(0, u.GetItemCount(null));
        // The answer for "a,b,a" is 2, not 0.
        Assert.Equal(2, u.GetItemIndex("a,b,a", "a"));
        Assert.Equal(-1, u.GetItemIndex("a,b", "c"));
        Assert.Equal("x", u.JoinInfo("", "x"));
        Assert.Equal("a,x", u.JoinInfo("a", "x"));
        // An item already present is not added again, and only whole items match, so "ab" doesn't
        // block "a". "unknown" is left out as well.
        Assert.Equal("a,x", u.JoinInfo("a,x", "x"));
        Assert.Equal("ab,a", u.JoinInfo("ab", "a"));
        Assert.Equal("a", u.JoinInfo("a", "unknown"));
        Assert.Equal("a,x,c", u.InsertAtPos("a,b,c", "x", 1));
        // A position past the end pads with empty items, and a null list becomes just the new
        // item.
        Assert.Equal("a,b,,x", u.InsertAtPos("a,b", "x", 3));
        Assert.Equal("x", u.InsertAtPos(null, "x", 2));
    }

    [Fact]
    public void JsonToDataReadsStatusAndKeys()
    {
        Assert.True(JsonToData.GetStatus("{\"status\":true}"));
        // Only a JSON true counts. The string "success" reads as false, and a missing path gives
        // "".
        Assert.False(JsonToData.GetStatus("{\"status\":\"success\"}"));
        string json = "{\"aliyun\":{\"bucketName\":\"b1\"},\"ios\":\"x\"}";
        Assert.Equal("x", JsonToData.GetData(json, "ios"));
        Assert.Equal("b1", JsonToData.GetData(json, "aliyun", "bucketName"));
        Assert.Equal("", JsonToData.GetData(json, "a", "b", "c"));
    }

    [Fact]
    public void AlbumsAndPhotos()
    {
        Album album = new Album();
        // FindPhoto with an unknown id puts a blank photo at the front of the list and returns it.
        Photo blank = album.FindPhoto("7");
        Assert.Same(blank, album.m_photoList[0]);
        blank.m_photoId = "7";
        // A new id goes to the front, while a known id is edited in place, so the blank object
        // keeps its place and gets the new name.
        album.AddOrEditPhoto(new Photo { m_photoId = "8", m_name = "new" });
        Assert.Equal("8", album.m_photoList[0].m_photoId);
        album.AddOrEditPhoto(new Photo { m_photoId = "7", m_name = "edited" });
        Assert.Equal(2, album.m_photoList.Count);
        Assert.Same(blank, album.m_photoList[1]);
        Assert.Equal("edited", blank.m_name);
        // Deleting an unknown id changes nothing.
        album.DeletePhoto("9");
        album.DeletePhoto("7");
        Assert.Single(album.m_photoList);

        AlbumsCollection c = new AlbumsCollection();
        c.AddAlbum(new Album { m_userId = "1", m_albumCateId = "5" });
        // A second album with the same user and category is not added. AddNewAlbum puts its album
        // first, so "5" sits at index 1.
        c.AddAlbum(new Album { m_userId = "1", m_albumCateId = "5" });
        c.AddNewAlbum("n", "6");
        Assert.Equal(2, c.AlbumList().Count);
        Assert.Equal("6", c.AlbumList()[0].m_albumCateId);
        Assert.Equal(1, c.FindAlbum("5"));
        Assert.Equal(-1, c.FindAlbum("4"));
        Assert.NotNull(c.FindAlbum("1", "5"));
        Assert.Null(c.FindAlbum("2", "5"));
        Assert.True(c.HasAlbumData("1"));
        c.DeleteAlbum("5");
        Assert.Null(c.FindAlbum("1", "5"));
        c.Destroy();
        Assert.Empty(c.AlbumList());
    }

    [Fact]
    public void TextureUtilSavesHalfSizeThumb()
    {
        Texture2D source = new Texture2D(2, 2);
        // A 1280 by 960 image scaled to 640 wide must come out 480 high, keeping 4:3. The thumb
        // subfolder doesn't exist beforehand, so it is read back only if SaveThumb created it.
        Assert.True(source.LoadImage(App.Image(1280, 960)));
        string path = Path.Combine(App.NewDir(), "thumb", "a.jpg");
        new TextureUtil().SaveThumb(source, path, 640);
        Texture2D thumb = new Texture2D(2, 2);
        Assert.True(thumb.LoadImage(File.ReadAllBytes(path)));
        Assert.Equal(640, thumb.width);
        Assert.Equal(480, thumb.height);
        Color left = thumb.GetPixelBilinear(0.05f, 0.5f), right = thumb.GetPixelBilinear(0.95f, 0.5f);
        // Red runs from about 0.05 on the left to 0.95 on the right, so a real scaled copy shows a
        // large difference and a blank one shows none.
        Assert.True(right.r - left.r > 0.7f, "the picture is scaled, not blank");
    }

    static Dictionary<string, string> Form(string action, params object[] data)
    {
        Dictionary<string, string> d = new Dictionary<string, string>();
        // Decodes the form body as UTF-8, splits it on & and =, and unescapes each side. The key
        // order checks below rely on a dictionary that has had nothing removed listing keys in
        // insertion order.
        foreach (string pair in Encoding.UTF8.GetString(new FormManager().GenForm(action, data).data).Split('&'))
        {
            string[] kv = pair.Split('=');
            d[System.Uri.UnescapeDataString(kv[0])] = System.Uri.UnescapeDataString(kv[1]);
        }
        return d;
    }

    [Fact]
    public void FormManagerFields()
    {
        // API_TOKEN comes first in every form.
        Assert.Equal(new[] { "API_TOKEN", "username", "password" }, Form("login", "u", "p").Keys);
        Assert.Equal("e@x", Form("register", "u", "e@x", "p")["email"]);
        // Empty arguments leave their fields out, so only the five filled ones and the token
        // remain.
        Dictionary<string, string> edit = Form("edit_user", "1", "old", "", "139", "", "", "", "", "", "2", "", "nick");
        Assert.Equal(new[] { "API_TOKEN", "userid", "oldPassword", "mobile", "sex", "nickname" }, edit.Keys);
        Assert.Equal("new", Form("edit_pass", "1", "old", "new")["password"]);
        // "no options" also leaves its field out.
        Dictionary<string, string> list = Form("get_photo_list", "1", 0, 100, "no options", 1, "no options", "1");
        Assert.False(list.ContainsKey("cate_id") || list.ContainsKey("auth_rule"));
        Assert.Equal("1", list["check_sign"]);
        Dictionary<string, string> add = Form("add_photo", "1", "5", "p.jpg", "v.mp4", "", "", "1", "2", "3", "0");
        Assert.False(add.ContainsKey("title") || add.ContainsKey("description"));
        Assert.Equal("3", add["ext3"]);
        Dictionary<string, string> ep = Form("edit_photo", "1", "no options", "p.jpg", "v.mp4", "t", "", "1", "1", "1", "1", "42");
        Assert.Equal("42", ep["photo_id"]);
        // In edit_photo the photo key is capitalized as "Photo".
        Assert.Equal("p.jpg", ep["Photo"]);
        Assert.False(ep.ContainsKey("cate_id") || ep.ContainsKey("description"));
        Assert.Equal("d", Form("add_cate", "1", "n", "d")["new_field1"]);
        Assert.Equal("7", Form("delete_photo", "1", "7")["photo_id"]);
        // An unknown action gives a form with the token alone.
        Assert.Single(Form("no_such_action", "1"));
    }
}
