// Stand-in for the Unity engine: UI components (state only, nothing is drawn) and UnityEvent
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Plain component here (not a Transform): only the size is kept.</summary>
    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction call) => m_Calls += call;

        public void Invoke() => m_Calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in m_Listeners.ToArray())
            {
                a(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(0.196f, 0.196f, 0.196f, 1f);
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue = 0f;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        [SerializeField]
        private float m_Value;

        /// <summary>Kept within [minValue, maxValue]; a change invokes onValueChanged.</summary>
        public float value
        {
            // No wholeNumbers option exists here, so values are never rounded, unlike Unity's
            // Slider, which rounds them when wholeNumbers is set.
            get { return Mathf.Clamp(m_Value, minValue, maxValue); }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == this.value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class ScrollRect : Behaviour
    {
        public Scrollbar verticalScrollbar;
    }

    public class Scrollbar : Behaviour
    {
        [SerializeField]
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
