/*
 * Summons skulls through the owner's networked Extra_DamageObject path and consumes the prop. It
 * returns at once when the prop has no owner.
 */
using UnityEngine;

namespace Solvenex
{
    public class SummonSkull : PropActive
    {
        public GameObject skull_prefab;

        public override void Use()
        {
	        if (props.owner == null)
	        {
		        return;
	        }
            base.Use();
            //instantiate_this
            Extra_DamageObject script = this.props.owner.GetComponent<Extra_DamageObject>();
            script.Extra_damageObject_inNet = skull_prefab;
            
            int skull_num_save = skull_prefab.GetComponent<Skill_Skull_Summon>().skull_num;
            // The prefab's skull_num is set to 3 only around the spawn call and restored
            // afterwards, so later users of the prefab see its saved count.
            skull_prefab.GetComponent<Skill_Skull_Summon>().skull_num = 3;
            script.bornExtraDamageObj_inNet(Creature.CreatureType.Player);
            skull_prefab.GetComponent<Skill_Skull_Summon>().skull_num = skull_num_save;
            this.props.DestorySelf();
        }
    }
}
