/*
 * Animates an image's fill as a looping bar each frame while loading is on; CtrlLoading resets it
 * and toggles the image's parent, and SetPorgress sets the fill directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    public Image m_image;
    private float m_val = 0f;
    private bool m_isLoading = false;
    private float m_delta = 0.01f;
    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
        if (m_isLoading)
        {
            m_val += m_delta;
            if (m_val > 1)
            {
                m_val = 0;
            }
            m_image.fillAmount = m_val;
        }
    }

    public void CtrlLoading(bool isLoading)
    {
        m_isLoading = isLoading;
        m_val = 0;
        m_image.fillAmount = 0;
        m_image.transform.parent.gameObject.SetActive(isLoading);
    }

    public void SetPorgress(int percent)
    {
        // Dividing by 100f keeps the fraction, so 50 gives 0.5 rather than integer zero.
        m_image.fillAmount = percent / 100f;
    }
}
