using UnityEngine.EventSystems;

namespace Hunter.UI
{
    /// <summary>
    /// An item of the game's Hunter.UI.Dropdown list: selecting it (by keys or pointer) tells the
    /// dropdown which item is being looked at; toggling it picks that item.
    /// </summary>
    public class Toggle : UnityEngine.UI.Toggle
    {
        [System.NonSerialized]
        public Dropdown dropdown;

        [System.NonSerialized]
        public int index;

        public override void Select()
        {
            base.Select();
            if (dropdown != null)
            {
                dropdown.OnSelectingIndexChanged.Invoke(index);
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            Select();
        }

        public new void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = true;
            if (dropdown != null)
            {
                dropdown.SelectItem(index);
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            InternalToggle();
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }
}
