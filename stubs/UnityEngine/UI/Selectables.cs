// Stand-in for Unity's UI selectables: Selectable (interactable), Button (onClick), Toggle (isOn and
// onValueChanged) and InputField (text). No navigation, transitions or visuals. Button and Toggle react to
// OnPointerClick as Unity's do: only when active, enabled and interactable, and only for the left button.
// The host clicks by calling OnPointerClick itself (there is no EventSystem).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>Unity's also asks every CanvasGroup above; here: interactable and the component enabled.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && enabled;
        }

        /// <summary>As Unity's UIBehaviour.IsActive: the component is enabled on an active object.</summary>
        internal bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
            public ButtonClickedEvent() { }
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
            public ToggleEvent() { }
        }

        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged with it; setting the same value fires nothing.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        /// <summary>The setter is for the host (the player typing); as Unity's, null is kept as the empty string.</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
