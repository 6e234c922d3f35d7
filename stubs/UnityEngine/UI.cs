// Stand-in for the Unity engine: UnityEvent, EventSystem and the UI components, which keep their state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        List<TAction> m_calls = new List<TAction>();
        public void AddListener(TAction call) { m_calls.Add(call); }
        public void RemoveListener(TAction call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }
        protected TAction[] Calls() { return m_calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var c in Calls()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var c in Calls()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get { return EngineHost.Singleton<EventSystem>("EventSystem"); } }
        /// <summary>
        /// Empty here, whereas Unity moves the UI selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string m_text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public string text
        {
            get { return m_text; }
            set
            {
                value = value ?? "";
                if (m_text == value) return;
                m_text = value;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Does nothing, whereas Unity focuses the field for typing.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class Toggle : Selectable
    {
        bool m_isOn;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                if (value && group != null) foreach (var t in group.Toggles()) if (t != this) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal IEnumerable<Toggle> Toggles() { return EngineHost.Objects.SelectMany(g => g.m_components).OfType<Toggle>().Where(t => t.group == this); }
        public IEnumerable<Toggle> ActiveToggles() { return Toggles().Where(t => t.isOn).ToList(); }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Stores any value, whereas Unity clamps it to the slider's range and notifies listeners.
        /// </summary>
        public float value { get; set; }
    }

    public class Scrollbar : Selectable
    {
        float m_value;
        public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();
        /// <summary>
        /// Stores any index without clamping or notifying listeners, unlike Unity's Dropdown.value
        /// setter.
        /// </summary>
        public int value { get; set; }
        public void ClearOptions() { options.Clear(); value = 0; }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, whereas Unity recomputes the layout at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
