/*
 * Summons a pet three units in front of the caster, then follows with a quake wave beneath it.
 * Init fixes atk_damage from the owner's attack. The coroutine arms the pet's damage, waits 0.45 s
 * and spawns an enlarged quake wave with the same damage. It then waits 2 s more and sets
 * destroy_timer to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{


public class Skill_PetSummon : ExtraObjInNet {
    
    public float atk_damage_factor;

    public UnityEngine.GameObject pet_prefab;

    public UnityEngine.GameObject quakeWave_prefab;

    private int atk_damage;

    private bool isOver;

    public Skill_PetSummon() 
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
	    // Facing right, the pet appears at x + 3; facing left, at x − 3.
	    this.CastSummonPet(base.transform.position + new Vector3((float)(3 * this.getDir()), 0f, 0f), this.getDir());
    }

    protected override void Update() 
    {

	    base.Update();
	    if (!this.IsInitOver) 
        {
		    return;
	    }

	    if (this.isOver) 
        {
            return;
	    }
    }

    private void CastSummonPet(Vector3 pos, int dir)
    {
	    base.StartCoroutine(this.CastSummonPet_Process(pos, dir));
    }

    private IEnumerator CastSummonPet_Process(Vector3 pos, int dir)
    {

        pos.y = pos.y - 0.01f;
	    UnityEngine.GameObject pet_obj = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.pet_prefab);
	    pet_obj.transform.position = pos;
	    pet_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    // The pet faces -dir, back toward the caster.
	    pet_obj.GetComponent<Entity>().changeDir(-dir);
	    DamageInfo arrow_damageInfo = pet_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
		arrow_damageInfo.damage = this.atk_damage;
		arrow_damageInfo.attacker_team_type = this.team_type;
	    // Damage and team are always set, but the owning creature is linked only when
	    // damageSourceInfo exists.
	    if (this.damageSourceInfo != null) 
        {
			arrow_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    // isOver is set before the first yield, so Update returns early from then on; it does not
	    // wait for the wave.
	    this.isOver = true;
	    yield return new WaitForSeconds(0.45f);
	    GameObject quakeWave_obj = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.quakeWave_prefab);
	    quakeWave_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    quakeWave_obj.transform.position = pet_obj.transform.position + new Vector3(0f, -0.02f, 0f);
	    // The wave is 1.2 times its prefab scale, so a scale of 1 becomes 1.2.
	    quakeWave_obj.transform.localScale = quakeWave_obj.transform.localScale * 1.2f;
	    DamageInfo quakeWave_info = quakeWave_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    quakeWave_info.damage = this.atk_damage;
	    // The wave takes this object's damageObject tag and shares its damageSourceInfo through
	    // FlyingObj.
	    quakeWave_info.tag = base.transform.Find("noumenon/damageObject").tag;
	    quakeWave_info.attacker_team_type = this.team_type;
		quakeWave_obj.GetComponent<FlyingObj>().damageSourceInfo = this.damageSourceInfo;
	    yield return new WaitForSeconds(2f);
	    base.destroy_timer = 1f;
	    yield return null;
	    yield break;
    }

}
}
