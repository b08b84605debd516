/*
 * Keeps an ordered, in-memory list of Album objects and supports adding, looking up, deleting and
 * tearing down albums. AddNewAlbum puts a new album at the front and stamps it with the current
 * NetData user id and name. AddAlbum appends an album only when no album with the same user id and
 * category id pair is already present. Look-ups are linear scans, and Destroy calls each album's
 * own Destroy before emptying the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class AlbumsCollection
{
    private List<Album> m_albums = new List<Album>();

    public AlbumsCollection(){}

    public void AddNewAlbum(string name,string cateid)
    {
        Album album = new Album();
        album.m_albumName = name;
        album.m_userId = NetData.m_userId;
        album.m_userName = NetData.m_username;
        album.m_albumCateId = cateid;
        m_albums.Insert(0,album);
    }

    public void AddAlbum(Album album)
    {
        if (FindAlbum(album.m_userId,album.m_albumCateId) == null)
        {
            m_albums.Add(album);
        }
    }

    public void DeleteAlbum(string cateid)
    {
        // The scan keeps the last match, so if several albums share a category id, only the last
        // one is removed; when nothing matches, the list is left as it is.
        Album del_album = null;
        foreach (Album a in m_albums)
        {
            if (a.m_albumCateId == cateid)
            {
                del_album = a;
            }
        }

        if (del_album != null)
        {
            m_albums.Remove(del_album);
        }
    }
	
    /// <summary>
    /// Returns the live list itself, so changes a caller makes to it change the collection.
    /// </summary>
    public List<Album> AlbumList()
    {
        return m_albums;
    }

    public bool HasAlbumData(string userid)
    {
        foreach (Album a in m_albums)
        {
            if (a.m_userId == userid)
            {
                return true;
            }
        }
        return false;
    }

    public Album FindAlbum(string userid,string cateid)
    {
        foreach (Album a in m_albums)
        {
            if (a.m_userId == userid && a.m_albumCateId == cateid)
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the position of the first album with this category id, or -1 when there is none.
    /// </summary>
    public int FindAlbum(string cateid)
    {
        foreach (Album a in m_albums)
        {
            if (a.m_albumCateId == cateid)
            {
                return m_albums.IndexOf(a);
            }
        }
        return -1;
    }

    public void Destroy()
    {
        foreach (Album a in m_albums)
        {
            a.Destroy();
        }
        m_albums.Clear();
    }
	
}
