using UnityEngine;
using UnityEngine.EventSystems;

public class BtnPrevHandler : MonoBehaviour ,IPointerClickHandler{

    public AlbumManager m_manager;

    public BtnPrevHandler(){}
	void Start () {
	}
    public void OnPointerClick(PointerEventData e)
    {
        // Same naming rule as the edit button: the first six characters of the grandparent's name
        // are dropped.
        string photo_name = this.transform.parent.parent.name;
        photo_name = photo_name.Substring(6, photo_name.Length - 6);

        m_manager.PrevAlbumHandler(photo_name);
    }
}
