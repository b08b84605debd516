/*
 * Switches between a single camera and a left and right stereo rig when m_stereoSwitch changes,
 * checked in Update. swap records which state was last applied so each switch runs once, and the
 * reality plane is reparented to the active camera.
 */
using UnityEngine;

public class StereoCamera : MonoBehaviour {

    public bool m_stereoSwitch = false;
    public GameObject singleCamera;
    public GameObject stereoCamera;
    public GameObject liftStereoCamera;
    public GameObject rightStereoCamera;
    public GameObject realityPlane;

    private float field;
    private bool getField = false;
    private bool swap = true;

    void Start () {
        // Because this starts false, the first Update with the switch off applies the mono setup.
        swap = false;
	}
	
	// Update is called once per frame
	void Update () {
	
        if(m_stereoSwitch && swap)
        {
            stereoCamera.SetActive(true);

            if (!getField)
            {
                Debug.Log(field);
                field = singleCamera.GetComponent<Camera>().fieldOfView;
                liftStereoCamera.GetComponent<Camera>().fieldOfView = field;
                rightStereoCamera.GetComponent<Camera>().fieldOfView = field;
                getField = true;
            }

            realityPlane.transform.parent = liftStereoCamera.transform;
            
            singleCamera.SetActive(false);

            swap = false;

        }

        if(!m_stereoSwitch && !swap)
        {
            singleCamera.SetActive(true);
            realityPlane.transform.parent = singleCamera.transform;
            stereoCamera.SetActive(false);

            swap = true;
        }
	}
}
