using UnityEngine;
using UnityEngine.EventSystems;

namespace EasyARSample
{
    /// <summary>
    /// As the auto-play target, but the video waits for a tap on the target, and a second tap pauses it.
    /// </summary>
    public class ImageTarget_DynamicLoad_ManualPlay : ImageTarget_DynamicLoad_AutoPlay, IPointerClickHandler
    {
        protected override bool AutoPlay { get { return false; } }

        public void OnPointerClick(PointerEventData e)
        {
            if (m_player == null || !m_found)
            {
                return;
            }
            if (m_player.IsPlaying)
            {
                m_player.Pause();
            }
            else
            {
                m_player.Play();
            }
        }
    }
}
