/*
 * Shows a toggle's state by swapping alphas. When the toggle is on, its targetGraphic becomes
 * fully transparent and its graphic fully opaque; when it is off, the reverse. Update polls the
 * Toggle found in Start, and swap makes each change apply only once per state change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Switch : MonoBehaviour
{
    Toggle toggle;
    /// <summary>
    /// Starts false, so a toggle that begins off gets its colours on the first frame. A toggle that
    /// begins on keeps its colours until it is first turned off.
    /// </summary>
    bool swap;

    void Start()
    {
        this.toggle = this.gameObject.GetComponent<Toggle>();
    }

    void Update()
    {
        if (this.toggle.isOn && this.swap)
        {
            Color targetGraphicCol = this.toggle.targetGraphic.color;
            Color alpha0 = new Color(targetGraphicCol.r, targetGraphicCol.g, targetGraphicCol.b, 0f);
            this.toggle.targetGraphic.color = alpha0;

            Color graphicCol = this.toggle.graphic.color;
            Color alpha1 = new Color(graphicCol.r, graphicCol.g, graphicCol.b, 1f);
            this.toggle.graphic.color = alpha1;
            this.swap = !this.swap;
        }

        if (!this.toggle.isOn && !this.swap)
        {
            Color targetGraphicCol = this.toggle.targetGraphic.color;
            Color alpha1 = new Color(targetGraphicCol.r, targetGraphicCol.g, targetGraphicCol.b, 1f);
            this.toggle.targetGraphic.color = alpha1;

            Color graphicCol = this.toggle.graphic.color;
            Color alpha0 = new Color(graphicCol.r, graphicCol.g, graphicCol.b, 0f);
            this.toggle.graphic.color = alpha0;
            this.swap = !this.swap;
        }

    }
}
