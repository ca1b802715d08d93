/*
 * Raises the owner's moveSpeed_factor by speedAddPercet once on pickup, which is 0.2 with the
 * default, and nothing here takes it back.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Dexterity shoes 灵活之鞋
    /// 增加移动速度。
    /// </summary>
    public class DexterityShoes : PropTreasure
    {
        public float speedAddPercet = 0.2f;

        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();

            props.owner.moveSpeed_factor += speedAddPercet;
        }
    }
}
