using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// The "unlocked" animation (Resources "UnlockAnim"): shows the icons of the props and
    /// equipment just unlocked, one a slot, and goes when its animation ends.
    /// </summary>
    public class UnLockItemEvent : MonoBehaviour
    {
        public List<SpriteRenderer> icon_list;

        /// <summary>
        /// Seconds shown when no animation event ends it first.
        /// </summary>
        public float show_time = 4f;

        public void Show(List<Props> props_list, List<Equipment> equip_list)
        {
            List<Item> items = new List<Item>();
            if (props_list != null)
            {
                items.AddRange(props_list.ToArray());
            }
            if (equip_list != null)
            {
                items.AddRange(equip_list.ToArray());
            }
            if (icon_list != null)
            {
                for (int i = 0; i < icon_list.Count; i++)
                {
                    if (icon_list[i] == null)
                    {
                        continue;
                    }
                    bool isShow = i < items.Count && items[i] != null;
                    icon_list[i].gameObject.SetActive(isShow);
                    if (isShow)
                    {
                        icon_list[i].sprite = items[i].icon;
                    }
                }
            }
            Destroy(gameObject, show_time);
        }

        [DoNotRename]
        private void AnimEnd()
        {
            Destroy(gameObject);
        }
    }
}
