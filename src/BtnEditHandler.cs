using UnityEngine;
using UnityEngine.EventSystems;

public class BtnEditHandler : MonoBehaviour ,IPointerClickHandler{

    public AlbumManager m_manager;

    public BtnEditHandler(){}
	void Start () {
	}
    public void OnPointerClick(PointerEventData e)
    {
        // The grandparent's name carries a six-character prefix that is cut off to leave the album
        // key; a shorter name makes Substring throw.
        string photo_name = this.transform.parent.parent.name;
        photo_name = photo_name.Substring(6, photo_name.Length - 6);
        
        m_manager.EditAlbumHandler(photo_name);
    }
}
