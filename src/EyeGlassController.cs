/*
 * SwitchMode toggles the StereoCamera's stereo switch and sets screen orientation to match. With
 * stereo on, the screen auto-rotates between the two landscape orientations only. With stereo off,
 * it is fixed to portrait.
 */
using UnityEngine;

public class EyeGlassController : MonoBehaviour
{
    public StereoCamera m_stearoCamera;

	
    public EyeGlassController()
    {}

	void Start () {
	
	}

    public void SwitchMode()
    {
        Debug.Log("switch mode...");
        m_stearoCamera.m_stereoSwitch = !m_stearoCamera.m_stereoSwitch;
        if (m_stearoCamera.m_stereoSwitch)
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;

        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
        }
    }
	
}
