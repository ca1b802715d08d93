using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Hunter.UI
{
    /// <summary>
    /// The game's dropdown: Unity's, with a click event, a hide event and an event for the item
    /// being looked at while the list is open, so that menus driven by keys or pads can walk the
    /// list. Show opens the list (one Hunter.UI.Toggle child an option, under "Dropdown List") and
    /// says whether it did; picking an item sets value and closes the list.
    /// </summary>
    public class Dropdown : UnityEngine.UI.Dropdown
    {
        [System.Serializable]
        public class SelectingIndexEvent : UnityEvent<int> { }

        public UnityEvent onClick = new UnityEvent();

        public UnityEvent onHide = new UnityEvent();

        public SelectingIndexEvent OnSelectingIndexChanged = new SelectingIndexEvent();

        private GameObject item_list;

        public new bool Show()
        {
            if (!IsActive() || !IsInteractable())
            {
                return false;
            }
            if (item_list != null)
            {
                return true;
            }
            base.Show();
            item_list = new GameObject("Dropdown List");
            item_list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                GameObject item = new GameObject("Item " + i + ": " + options[i].text);
                item.transform.SetParent(item_list.transform, false);
                Toggle toggle = item.AddComponent<Toggle>();
                toggle.dropdown = this;
                toggle.index = i;
                toggle.SetIsOnWithoutNotify(i == value);
            }
            return true;
        }

        public new void Hide()
        {
            if (item_list == null)
            {
                return;
            }
            base.Hide();
            item_list.transform.SetParent(null);
            Destroy(item_list);
            item_list = null;
            onHide.Invoke();
        }

        public void SelectItem(int index)
        {
            value = index;
            Hide();
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            onClick.Invoke();
            Show();
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            onClick.Invoke();
            Show();
        }
    }
}
