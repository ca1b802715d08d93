/*
 * After pickup, each frame adds addAttack and addCritical to the owner while a melee-type weapon
 * is held, and takes them back when another weapon is held. isBuffAdded keeps the bonus applied at
 * most once, and each change is followed by PickUpRectfyProper on the owner.
 */
using UnityEngine;
using static Solvenex.Equipment;

namespace Solvenex
{
    public class SoulOfSamurai : PropTreasure
    {
        public int addAttack = 0;
        public int addCritical = 0;

        private bool isBuffAdded = false;

        protected override void PickUp()
        {
            base.PickUp();
        }

        private void Update()
        {
            if( !props.isPickup ) {
                return;
            }
            if( props.owner == null ) {
                return;
            }
            // Nothing is checked until the bag manager has a bag for the owner's network id.
            if( !ddSystem.bagMgr.IsHadBag( props.owner.NetId ) ) {
                return;
            }
            // 对武器的判断 近战武器类型
            switch( props.owner.Weapon.category ) {
                case EquipCategory.TWO_HANDED_MELEE:
                case EquipCategory.SINGLE_HANDED_MELEE:
                case EquipCategory.SPEAR:
                case EquipCategory.Dual_Sword:
                    if( !isBuffAdded ) {
                        this.ChangeBuffState( true );
                    }
                    break;
                default:
                    if( isBuffAdded ) {
                        this.ChangeBuffState( false );
                    }
                    break;
            }
        }

        private void ChangeBuffState( bool isAdd )
        {
            // value is +1 to add and -1 to remove the same amounts, so removing undoes adding.
            int value = isAdd ? 1 : -1;
            props.owner.Attribute.Attack += (addAttack * value);
            props.owner.Attribute.Critical += (addCritical * value);
            isBuffAdded = isAdd;
            props.owner.PickUpRectfyProper();
        }
    }
}
