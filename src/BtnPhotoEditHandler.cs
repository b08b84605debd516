/*
 * Forwards a click to PhotoEditListManager.ShowPhotoEditView with the photo id in m_photoid, which
 * must be assigned before any click arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BtnPhotoEditHandler : MonoBehaviour ,IPointerClickHandler{

    public PhotoEditListManager m_manager;
    public string m_photoid;

    public BtnPhotoEditHandler(){}
	void Start () {
	}
    public void OnPointerClick(PointerEventData e)
    {
        Debug.Log(m_photoid);
        m_manager.ShowPhotoEditView(m_photoid);
    }
}
