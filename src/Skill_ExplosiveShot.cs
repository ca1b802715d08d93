/*
 * Fires a row of explosions ahead of the caster. Init fixes the damage once from the owner's
 * attack. A coroutine then spawns explosion_num fire effects 0.2 seconds apart, stepping outward
 * in the facing direction, and finally sets destroy_timer to 1. With explosion_num at zero or
 * below, nothing spawns and destroy_timer is set at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
public class Skill_ExplosiveShot : ExtraObjInNet {
    
    public int explosion_num;

    public float atk_damage_factor;

    private int atk_damage;

    private string explosion_effect_name = "fire_explode_effect";

    public Skill_ExplosiveShot() 
    {
    }

    protected override void Start() {

	    base.Start();
    }

    protected override void InitExtraObj() 
    {

        base.InitExtraObj();
	    Creature c = this.owner_net.GetComponent<Creature>();
	    this.atk_damage = (int)((float)c.propertiesInspector.attack * this.atk_damage_factor);
	    base.StartCoroutine(this.StartExplosion());
    }

    private IEnumerator StartExplosion()
    {

	    for (int i = 0; i < this.explosion_num; i++) 
        {
		    UnityEngine.GameObject explode_effect = ddSystem.effectsMgr.getEffectByName(this.explosion_effect_name);
		    Vector3 pos = base.transform.position;
		    // The offset is dir × (1.2 + 1.3 i). Facing right, explosions land at x + 1.2, 2.5 and
		    // 3.8; facing left, the row mirrors.
		    pos.x += (float)this.getDir() * 1.2f + (float)this.getDir() * i * 1.3f;
		    explode_effect.transform.position = pos;
		    explode_effect.GetComponent<Entity>().changeDir(this.getDir());
		    DamageInfo explode_d_info = explode_effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
		    explode_d_info.damage = this.atk_damage;
		    // Each explosion takes on the tag of this object's own damageObject.
		    explode_d_info.tag = base.transform.Find("noumenon/damageObject").tag;
		    explode_d_info.attacker_team_type = this.team_type;
		    yield return new WaitForSeconds(0.2f);
	    }

	    base.destroy_timer = 1f;
	    yield break;
    }

}
}
