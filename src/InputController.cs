/*
 * Keeps a list of registered IPlayable videos and passes full-screen and screen-orientation events
 * on to each of them. Start creates a "VideoParent" object, records the current orientation and
 * hides the full-screen object. SwitchFullScreen hands that object's transform to every video.
 * Update checks Screen.orientation each frame, and on a change it starts a coroutine that tells
 * the videos after a 0.1 second wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EasyAR;

public class InputController : MonoBehaviour
{
	public bool m_canInput;
	private float m_time;
	private float m_delay = 0.8f;
	private bool m_isWait;

	public GameObject m_fullScreen;
	private Transform m_videoParent;

	private List<IPlayable> m_videoList = new List<IPlayable>();
	private ScreenOrientation m_orientation;

	void Start()
	{
		GameObject videoObj = new GameObject ("VideoParent");
		m_videoParent = videoObj.transform;
		m_orientation = Screen.orientation;
		VisibleFullScreenToggle (false);
	}

	public void AddPlayable(IPlayable video)
	{
		m_videoList.Add (video);
	}

	void Update()
	{
		if(Screen.orientation != m_orientation)
		{
			// Storing the new orientation before starting the coroutine means each change starts
			// one coroutine, not a new one every frame.
			m_orientation = Screen.orientation;
			StartCoroutine (ChangeOrientation ());
		}
	}

	public void SwitchFullScreen() {
		foreach (IPlayable video in m_videoList) {
			video.DoubleClick (m_videoParent);
		}
	}

	public void Destroy()
	{
		m_videoList.Clear ();
	}

	public void VisibleFullScreenToggle(bool visible)
	{
		m_fullScreen.SetActive (visible);
	}
		
	IEnumerator ChangeOrientation ()
	{
		yield return new WaitForSeconds (0.1f);
		foreach (IPlayable video in m_videoList) {
			video.OnScreenOrientationChange ();
		}
	}
}
