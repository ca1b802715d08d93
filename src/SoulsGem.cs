/*
 * On pickup, adds 10 attack to the owner and subscribes to attack events. When the owner attacks,
 * onNotify sets a damage flag and a 10-second timer. While the flag is set, Update deals 1 damage
 * with a Confused debuff about once a second, and the flag drops when the timer runs out.
 * OnDestroy unsubscribes and takes the attack bonus and flags back off the owner.
 */
using UnityEngine;

namespace Solvenex
{
    public class SoulsGem : PropTreasure, Observer
    {
        public GameObject effect_prefab;

        /// <summary>
        /// Seconds left before the damage flag drops; each owner attack resets it to 10.
        /// </summary>
        private float clear_atk_timer = 0;
        /// <summary>
        /// Counts down to the next damage tick; starting at 0, the first tick comes on the first
        /// frame the flag is on.
        /// </summary>
        private float damage_timer;
        private const float damage_interval = 1f;
        private const int damage_value = 1;
        private const int hero_atk_power_up = 10;

        protected override void PickUp()
        {
            base.PickUp();
            props.owner.isSoulsGem = true;
            props.owner.isSoulsGem_damage = false;
            props.owner.Attribute.Attack += hero_atk_power_up;
            props.owner.propertiesInspector.attack += hero_atk_power_up;
            CharacterAttackSub.GetInstance().addObserver( this );
        }

        private void Update()
        {
            if( !props.isPickup ) {
                return;
            }
            if( props.owner == null ) {
                return;
            }
            // Both timers pause while input is ignored.
            if( ddSystem.inputCtrl.inputLayer == InputController.InputLayer.IGNORE ) {
                return;
            }

            if( clear_atk_timer > 0 ) {
                clear_atk_timer -= Time.deltaTime;
                if( clear_atk_timer <= 0 ) {
                    props.owner.isSoulsGem_damage = false;
                }
            }

            if( props.owner.isSoulsGem_damage ) {
                damage_timer -= Time.deltaTime;
                if( damage_timer < 0 ) {
                    damage_timer = damage_interval;
                    props.owner.BeAttackedByDebuff( damage_value, Debuff.DebuffType.Confused );
                }
            }

        }

        public void Break( Vector3 pos )
        {
            GameObject go = Instantiate( effect_prefab );
            if( go != null ) {
                go.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                go.transform.localPosition = pos;
            }
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
            // The bool cast uses Unity's object test, so a destroyed props skips the restore.
            if( ( bool )props && props.owner != null ) {
                props.owner.isSoulsGem = false;
                props.owner.isSoulsGem_damage = false;
                props.owner.propertiesInspector.attack -= hero_atk_power_up;
                props.owner.Attribute.Attack -= hero_atk_power_up;
                Debug.LogWarning( props.NetId );
            }
        }

        public void onNotify( ObEvent obEvent )
        {
            if( obEvent.type == ObEventType.CharacterAttack ) {
                if( props.owner == null ) {
                    return;
                }
                AttackInfo info = ( AttackInfo )obEvent.obj;
                // Attacks are matched to the owner by transform name, and a null attacker never
                // matches.
                if( info.attacker != null ? info.attacker.name == props.owner.transform.name : false ) {
                    props.owner.isSoulsGem_damage = true;
                    clear_atk_timer = 10;
                }
            }
        }

        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver( this );
        }
    }
}
