// Stand-in for Unity's events, its uGUI controls and TextMesh Pro's text and input field (not Unity
// itself): a slider keeps its value in range, and a slider or toggle fires only on a change.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;

        public void AddListener(Action call) => listeners += call;

        public void RemoveAllListeners() => listeners = null;

        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T>
    {
        private Action<T> listeners;

        public void AddListener(Action<T> call) => listeners += call;

        public void RemoveAllListeners() => listeners = null;

        public void Invoke(T value) => listeners?.Invoke(value);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        private float min, max = 1f, current;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        private void Set(float input)
        {
            float clamped = input < min ? min : input > max ? max : input;
            if (clamped == current)
                return;

            current = clamped;
            onValueChanged.Invoke(current);
        }
    }

    public class Toggle : Selectable
    {
        private bool on;

        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;

                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public RectTransform rectTransform = new RectTransform();
    }
}

namespace TMPro
{
    /// <summary>
    /// TextMesh Pro declares TMP_Text abstract, so Unity cannot add it as a component. This stub
    /// makes it concrete so plain labels can be added.
    /// </summary>
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public bool richText = true;
    }

    /// <summary>
    /// Setting text fires nothing; onEndEdit fires when an edit ends.
    /// </summary>
    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}
