/*
 * Makes the hero who picks it up translucent while he stands still. PickUp stores the owner and
 * registers the mantle on him; each frame Update compares his position with the last one and
 * either resets the still timer or lets it run past invisible_delay. SetVisible repaints only on a
 * change, and ApplyAlpha writes the alpha to every sprite under the owner.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Treasure: its owner fades out of sight (IsVisible false) after standing still for
    /// invisible_delay seconds, and shows again as soon as he moves. A new weapon takes the same
    /// look (RefreshWeapon).
    /// </summary>
    public class InvisibleMantle : PropTreasure
    {
        public float invisible_delay = 2f;

        public float invisible_alpha = 0.3f;

        [System.NonSerialized]
        public bool isVisible = true;

        private Hero owner;
        private Vector3 last_pos;
        private float still_timer;

        protected override void PickUp()
        {
            base.PickUp();
            owner = props.owner;
            if (owner != null)
            {
                owner.mantle = this;
                last_pos = owner.transform.position;
            }
        }

        void Update()
        {
            if (owner == null)
            {
                return;
            }
            Vector3 pos = owner.transform.position;
            // A squared distance of 0.0001 means any step over 0.01 units counts as moving;
            // smaller drift keeps the timer running.
            if ((pos - last_pos).sqrMagnitude > 0.0001f)
            {
                last_pos = pos;
                still_timer = 0f;
                SetVisible(true);
            }
            else
            {
                still_timer += Time.deltaTime;
                if (still_timer >= invisible_delay)
                {
                    SetVisible(false);
                }
            }
        }

        private void SetVisible(bool visible)
        {
            if (isVisible == visible)
            {
                return;
            }
            isVisible = visible;
            ApplyAlpha();
        }

        private void ApplyAlpha()
        {
            if (owner == null)
            {
                return;
            }
            // Passing true includes inactive children, so parts shown later keep the same alpha.
            foreach (SpriteRenderer sr in owner.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color c = sr.color;
                c.a = isVisible ? 1f : invisible_alpha;
                sr.color = c;
            }
        }

        public void RefreshWeapon()
        {
            ApplyAlpha();
        }

        void OnDestroy()
        {
            // Only the mantle still registered on the owner restores him, so an older mantle
            // cannot undo a newer one.
            if (owner != null && owner.mantle == this)
            {
                isVisible = true;
                ApplyAlpha();
                owner.mantle = null;
            }
        }
    }
}
