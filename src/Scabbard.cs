/*
 * Registers itself on its owner at pickup; when triggered with an owner present, only the owning
 * client reports the passive trigger through PassivePropsTriggerSub.
 */
using UnityEngine;

namespace Solvenex
{
    public class Scabbard : PropTreasure
    {
        protected override void PickUp()
        {
            base.PickUp();
            props.owner.scabbard = this;
        }

        public void Trigger()
        {
            if( props.owner != null ) {
                if( props.owner.IsOwner ) {
                    PassivePropsTriggerSub.GetInstance().PassivePropsTrigger( this.props );
                }
            }
        }
    }
}
