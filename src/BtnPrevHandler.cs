/*
 * On click, drops the first six characters of the grandparent object's name to get an album id and
 * passes it to AlbumManager.PrevAlbumHandler. The name must be at least six characters long.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnPrevHandler : MonoBehaviour ,IPointerClickHandler{

    public AlbumManager m_manager;

    public BtnPrevHandler(){}
	void Start () {
	}
    public void OnPointerClick(PointerEventData e)
    {
        string album_id = this.transform.parent.parent.name;
        album_id = album_id.Substring(6, album_id.Length - 6);

        m_manager.PrevAlbumHandler(album_id);
    }
}
