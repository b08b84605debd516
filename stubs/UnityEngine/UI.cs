// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and pointer events
// (UnityEngine.EventSystems): only the members the app calls, written from Unity's documentation.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in m_listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class InputField : MonoBehaviour
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        string m_text = string.Empty;
        public int characterLimit;
        public ContentType contentType;

        /// <summary>Cut to characterLimit when one is set.</summary>
        public string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                if (characterLimit > 0 && m_text.Length > characterLimit) m_text = m_text.Substring(0, characterLimit);
            }
        }
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// isOn is a plain field: setting it calls nothing, and this Toggle has no onValueChanged.
        /// In Unity, isOn is a property whose setter invokes onValueChanged when the value changes.
        /// </summary>
        public bool isOn;
        public Graphic targetGraphic;
        public Graphic graphic;
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
        }

        public class DropdownEvent : UnityEvent<int> { }

        int m_value;
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>Clamped to the options; a change shows that option and calls the listeners.</summary>
        public int value
        {
            get { return m_value; }
            set
            {
                int v = Mathf.Clamp(value, 0, options.Count - 1);
                if (options.Count == 0 || v == m_value) return;
                m_value = v;
                if (captionText) captionText.text = options[v].text;
                onValueChanged.Invoke(v);
            }
        }

        internal override void OnCloned()
        {
            options = new List<OptionData>(options);
            onValueChanged = new DropdownEvent();
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize;
        public Vector2 spacing;
    }
}
