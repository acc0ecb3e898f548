// Stand-in for UnityEngine.UI's Selectable, Button and ScrollRect (plain, for running the scripts outside Unity).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Graphic _targetGraphic;

        public bool interactable = true;

        // When not set, the Graphic on the same GameObject (what the Unity editor assigns by default).
        public Graphic targetGraphic
        {
            get { return _targetGraphic != null ? _targetGraphic : GetComponent<Graphic>(); }
            set { _targetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        // A click: nothing happens when the button's GameObject is inactive, the Button disabled or not interactable.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable) return;
            onClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }
}
