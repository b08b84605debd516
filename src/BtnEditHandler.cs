/*
 * On click, takes the name of the grandparent object, drops its first six characters to get an
 * album id, and passes that id to AlbumManager.EditAlbumHandler. The name must be at least six
 * characters long.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnEditHandler : MonoBehaviour ,IPointerClickHandler{

    public AlbumManager m_manager;

    public BtnEditHandler(){}
	void Start () {
	}
    public void OnPointerClick(PointerEventData e)
    {
        string album_id = this.transform.parent.parent.name;
        album_id = album_id.Substring(6, album_id.Length - 6);
        
        m_manager.EditAlbumHandler(album_id);
    }
}
