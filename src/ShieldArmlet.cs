/*
 * Gives its owner a white-HP shield on pickup and again on each EffectiveStageChange event. PickUp
 * builds the first shield and then subscribes to EffectiveStageChangeSub; OnDestroy unsubscribes.
 * Each shield adds a share of max HP to the white HP already there, so shields stack, and it shows
 * an effect on the owner's body after 0.2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class ShieldArmlet : PropTreasure, Observer
    {
        /// <summary>
        /// Percent of max HP added per shield. With maxHp 120 and 10 percent, 120*10/100 adds 12;
        /// integer division drops any fraction.
        /// </summary>
        public int resist_max_hp_percent = 10;
        public GameObject shield_armlet_effect_prefab;


        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();
            NewShield();
            EffectiveStageChangeSub.GetInstance().addObserver( this );
        }

        private void NewShield()
        {
            int white_hp = props.owner.propertiesInspector.maxHp * resist_max_hp_percent / 100 + props.owner.propertiesInspector.WhiteHp;
            props.owner.propertiesInspector.WhiteHp = white_hp;
            // Every client changes white HP and shows the effect, but only the owning client
            // reports the trigger.
            if( props.owner.IsOwner ) {
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger( this.props );
            }

            StartCoroutine( castShieldEffect() );
        }

        private IEnumerator castShieldEffect()
        {
            yield return new WaitForSeconds( 0.2f );

            GameObject effect_obj = Instantiate( shield_armlet_effect_prefab );
            effect_obj.transform.parent = props.owner.NoumenonTransform;
            effect_obj.transform.localPosition = new Vector3( -0.3f, -0.3f, -0.02f );
        }

        public void onNotify( ObEvent obEvent )
        {
            if( props.owner == null ) {
                Debug.LogWarning( "props owner === null" );
                return;
            }

            switch( obEvent.type ) {
                case ObEventType.EffectiveStageChange:
                    if( null == props.owner ) {
                        return;
                    }
                    NewShield();
                    break;
            }
        }

        private void OnDestroy()
        {
            this.ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver( this );
        }
    }
}
