/*
 * Holds one album's owner, name, category id, description, sort value, date and ordered photo
 * list, with lookup, upsert and removal of photos by id.
 */
using LitJson;
using System.Collections.Generic;

public class Album
{
    public List<Photo> m_photoList = new List<Photo>();

    public string m_userId = string.Empty;
    public string m_userName = string.Empty;

    public string m_albumName = string.Empty;
    public string m_albumCateId = string.Empty; // 相册ID
    public string m_desc = string.Empty;

    public int m_sort = 0;
    public string m_dateTime = null;

    public Album()
    {
    }

    /// <summary>
    /// Searches the list by id. When nothing matches, it appends a new blank Photo and returns
    /// that, so callers always get an entry to fill in.
    /// </summary>
    public Photo FindPhoto(string id)
    {
        foreach(Photo p in m_photoList)
        {
            if (p.m_photoId == id)
            {
                return p;
            }
        }
        var photo = new Photo();
        m_photoList.Add(photo);
        return photo;
    }

    public void DeletePhoto(string id)
    {
        // On a miss, FindPhoto appends a blank photo and the next line removes it again, so the
        // list ends as it was.
        var p = FindPhoto(id);
        if (p != null)
            m_photoList.Remove(p);
    }

    public void AddOrEditPhoto(Photo photo)
    {
        foreach (Photo p in m_photoList)
        {
            if (p.m_photoId == photo.m_photoId)
            {
                p.m_photoId = photo.m_photoId;
                p.m_name = photo.m_name;
                p.m_imgUrl = photo.m_imgUrl;
                p.m_localPath = photo.m_localPath;
                p.m_videoUrl = photo.m_videoUrl;
                p.m_ratio = photo.m_ratio;
                p.m_pose = photo.m_pose;
                p.m_mode = photo.m_mode;
                p.m_authRule = photo.m_authRule;
                p.m_desc = photo.m_desc;
                return;
            }
        }
        // Unknown ids are inserted at index 0, so the most recently added photo comes first.
        m_photoList.Insert(0, photo);
    }

    public void Destroy()
    {
        m_photoList.Clear();
    }
}
