// Stand-in for the Unity engine: UnityEvent and the UI components (Button, Text, Image, Slider, InputField,
// Toggle). Nothing is drawn; tests click through button.onClick.Invoke().
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    // Graphics and selectables need a RectTransform: adding one gives the object a RectTransform.
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        private float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }

        // The RectTransform takes the sprite's pixel size (sizeDelta).
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        private float current;

        // Between 0 and 1, Unity's default range.
        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp01(value); }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }
}
