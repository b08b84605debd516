/*
 * Forwards a click to PhotoEditListManager.AlbumDeletePhoto with the photo id in m_photoid, which
 * must be assigned before any click arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnPhotoDeleteHandler : MonoBehaviour ,IPointerClickHandler{

    public PhotoEditListManager m_manager;
    public string m_photoid;

    public BtnPhotoDeleteHandler(){}
	void Start () {
	}
    public void OnPointerClick(PointerEventData e)
    {
        Debug.Log(m_photoid);
        m_manager.AlbumDeletePhoto(m_photoid);
    }
}
