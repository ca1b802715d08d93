/*
 * Summons a god figure whose attack depends on the owner hero's weapon category. Init computes
 * atk_damage, then CastSummonGod starts one coroutine per category. Each coroutine instantiates
 * god_prefab at this object's position under the stage's temp_objs_layer, faces it and plays the
 * matching Animator state. It then arms the figure's damageObject and sets destroy_timer to 3. The
 * gun and staff variants spawn extra damaging effects after a delay, and the spear variant drives
 * timer, which Update uses to slide the god forward. Categories without a case summon nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Solvenex.Equipment;
using static Solvenex.Debuff;

namespace Solvenex
{

public class Skill_GodWeapons : ExtraObjInNet {
    
    /// <summary>
    /// Scales the owner's attack into atk_damage once at init; the per-weapon multipliers below
    /// apply on top of it.
    /// </summary>
    public float atk_damage_factor;

    /// <summary>
    /// Assigned in the Inspector. gun_effect and gunfire_effect are used only by the gun variant,
    /// and staff_effect only by the staff one.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject god_prefab;
    [SerializeField]
    private UnityEngine.GameObject gun_effect;
    [SerializeField]
    private UnityEngine.GameObject gunfire_effect;
    [SerializeField]
    private UnityEngine.GameObject staff_effect;

    private UnityEngine.Animator god_animator;

    private Entity god_entity;

    private int atk_damage;

    /// <summary>
    /// Spear movement window: the god slides while this is at or above zero. Starting at 2 means
    /// sliding begins as soon as the god exists.
    /// </summary>
    private float timer = 2f;

    private bool isOver;

    public Skill_GodWeapons() 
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
	    // Runs after atk_damage is set, because each variant reads it before its first yield.
	    this.CastSummonGod();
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

	    this.UpdateAttackMoving();
    }

    private void UpdateAttackMoving() 
    {

	    // Only spear summons move, by 0.1 units per frame in the god's facing direction. The step
	    // is not scaled by deltaTime, so distance depends on frame rate. The timer counts down
	    // only for spears; for other weapons it stays at 2.
	    if (this.timer >= 0f && this.OwnerHero.Weapon.category == Equipment.EquipCategory.SPEAR) 
        {
		    this.timer -= Time.deltaTime;
		    if (this.god_entity != null) 
            {
			    this.god_entity.transform.position += new Vector3(0.1f * (float)this.god_entity.getDir(), 0f, 0f);
		    }
	    }
    }

    private void CastSummonGod() 
    {
	    // Without an owner hero nothing is summoned, and this class never sets destroy_timer.
	    if (this.OwnerHero == null) 
        {
		    return;
	    }

	    // The category is read once at cast time. Each case starts a coroutine so the delayed
	    // variants can wait with WaitForSeconds.
	    switch (this.OwnerHero.Weapon.category) {
	    case Equipment.EquipCategory.Bow:
		    this.Cast_Summon_Bow();
		    break;
	    case Equipment.EquipCategory.Dual_Sword:
		    this.Cast_Summon_DB();
		    break;
	    case Equipment.EquipCategory.GUN:
		    this.Cast_Summon_Gun();
		    break;
	    case Equipment.EquipCategory.SINGLE_HANDED_MELEE:
		    this.Cast_Summon_SHW();
		    break;
	    case Equipment.EquipCategory.SPEAR:
		    this.Cast_Summon_Spear();
		    break;
	    case Equipment.EquipCategory.TWO_HANDED_MELEE:
		    this.Cast_Summon_THW();
		    break;
	    case Equipment.EquipCategory.STAFF:
		    this.Cast_Summon_Staff();
		    break;
	    default:
		    break;
	    }
    }

    private void Cast_Summon_Bow()
    {
	    base.StartCoroutine(this.Cast_Summon_Bow_Process());
    }

    private IEnumerator Cast_Summon_Bow_Process()
    {

	    // Every variant repeats the same setup: spawn at this object's position, parent to the
	    // stage's temp_objs_layer, then face the caster's direction.
	    GameObject god_obj = UnityEngine.Object.Instantiate<GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.BOW", 0);
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    // The god's damage fields are filled only when damageSourceInfo exists; otherwise the
	    // prefab's own DamageInfo values stay in place.
	    if (this.damageSourceInfo != null) 
        {
		    // Bow: 1.5 × atk_damage, so 100 gives 150.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 1.5f);
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    yield return null;
	    yield break;
    }

    private void Cast_Summon_DB()
    {
	    base.StartCoroutine(this.Cast_Summon_DB_Process());
    }

    private IEnumerator Cast_Summon_DB_Process()
    {

	    UnityEngine.GameObject god_obj = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.DB");
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (this.damageSourceInfo != null) 
        {
		    // Dual swords use the smallest share, 0.3 × atk_damage (100 gives 30), with
		    // damage_width 0.8 and hard_value 5.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 0.3f);
		    god_damageInfo.damage_width = 0.8f;
		    god_damageInfo.hard_value = 5;
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    yield return null;
	    yield break;
    }

    private void Cast_Summon_Gun() 
    {
	    base.StartCoroutine(this.Cast_Summon_Gun_Process());
    }

    private  IEnumerator Cast_Summon_Gun_Process()
    {

	    GameObject god_obj = UnityEngine.Object.Instantiate<GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.GUN", 0);
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (this.damageSourceInfo != null) 
        {
		    // Gun figure: 1.3 × atk_damage, so 100 gives 130.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 1.3f);
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    // After 0.78 s, two more hitboxes appear in front of the caster. getDir() places them, so
	    // they mirror when facing left.
	    yield return new WaitForSeconds(0.78f);
	    GameObject tmpEffect = UnityEngine.Object.Instantiate<GameObject>(this.gunfire_effect);
	    tmpEffect.transform.SetParent(ddSystem.stageCtrl.cur_stage.temp_objs_layer);
	    tmpEffect.transform.position = base.transform.position + new Vector3(3.2f * (float)this.getDir(), 1.5f, 0f);
	    DamageInfo tmpEffectInfo = tmpEffect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    tmpEffectInfo.gameObject.tag = "mDamage_collider";
	    tmpEffectInfo.attacker_team_type = this.team_type;
	    // These follow-up effects read the hero's current attack directly, not atk_damage: attack
	    // 50 gives 35 here and 55 for the impact below. They are set even when damageSourceInfo is
	    // null.
	    tmpEffectInfo.damage = (int)((float)this.OwnerHero.propertiesInspector.attack * 0.7f);
	    Entity tmpEffectEntity = tmpEffect.transform.GetComponent<Entity>();
	    tmpEffectEntity.changeDir(this.getDir());
	    tmpEffect.GetComponent<Animator>().Play("fire_explode_effect");

	    GameObject tmpObj = UnityEngine.Object.Instantiate<GameObject>(this.gun_effect);
	    tmpObj.transform.SetParent(ddSystem.stageCtrl.cur_stage.temp_objs_layer);
	    // Places the ground impact 3.6 units ahead of the caster and 0.05 above it, with
	    // hard_value 25.
	    tmpObj.transform.position = base.transform.position + new Vector3(3.6f * (float)this.getDir(), 0.05f, 0f);
	    DamageInfo tmpDmgInfo = tmpObj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    tmpDmgInfo.gameObject.tag = "mDamage_collider";
	    tmpDmgInfo.attacker_team_type = this.team_type;
	    tmpDmgInfo.damage = (int)((float)this.OwnerHero.propertiesInspector.attack * 1.1f);
	    tmpDmgInfo.hard_value = 25;
	    Entity tmpEntity = tmpObj.transform.GetComponent<Entity>();
	    tmpEntity.changeDir(this.getDir());
	    tmpObj.GetComponent<Animator>().Play("Skill_wideImpact_EE_god");
    }

    private void Cast_Summon_SHW() 
    {
	    base.StartCoroutine(this.Cast_Summon_SHW_Process());
    }

    private IEnumerator Cast_Summon_SHW_Process()
    {
	    GameObject god_obj = UnityEngine.Object.Instantiate<GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.SHW");
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (this.damageSourceInfo != null) 
        {
		    // Single-handed: 1.1 × atk_damage, width 0.6, hard_value 15.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 1.1f);
		    god_damageInfo.damage_width = 0.6f;
		    god_damageInfo.hard_value = 15;
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    yield return null;
	    yield break;
    }

    private void Cast_Summon_THW()
    {
	    base.StartCoroutine(this.Cast_Summon_THW_Process());
    }

    private IEnumerator Cast_Summon_THW_Process()
    {

	    GameObject god_obj = UnityEngine.Object.Instantiate<GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.THW");
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (this.damageSourceInfo != null) 
        {
		    // Two-handed is the largest multiplier, 2 × atk_damage (100 gives 200), with width 1
		    // and hard_value 25.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 2f);
		    god_damageInfo.damage_width = 1f;
		    god_damageInfo.hard_value = 25;
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    yield return null;
	    yield break;
    }

    private void Cast_Summon_Staff()
    {
	    base.StartCoroutine(this.Cast_Summon_Staff_Process());
    }

    private IEnumerator Cast_Summon_Staff_Process()
    {
	    GameObject god_obj = UnityEngine.Object.Instantiate<GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.STAFF");
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (this.damageSourceInfo != null) 
        {
		    // Staff figure: 0.6 × atk_damage, width 0.6, hard_value 25. The ring of bolts spawned
		    // 0.6 s later adds the rest.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 0.6f);
		    god_damageInfo.damage_width = 0.6f;
		    god_damageInfo.hard_value = 25;
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    yield return new WaitForSeconds(0.6f);

	    // Eight offsets around the caster: left and right at 3, above and below at 1.3, and four
	    // diagonals at (±1.5, ±1). The pattern is symmetric, so facing direction does not change
	    // it.
	    List<Vector3> posList = new List<Vector3>();
	    posList.Add(new Vector3(-3f, 0f, 0f));
	    posList.Add(new Vector3(3f, 0f, 0f));
	    posList.Add(new Vector3(0f, 1.3f, 0f));
	    posList.Add(new Vector3(0f, -1.3f, 0f));
	    posList.Add(new Vector3(-1.5f, 1f, 0f));
	    posList.Add(new Vector3(1.5f, 1f, 0f));
	    posList.Add(new Vector3(-1.5f, -1f, 0f));
	    posList.Add(new Vector3(1.5f, -1f, 0f));

	    for (int i = 0; i < posList.Count; i++) 
        {
		    GameObject tmpObj = UnityEngine.Object.Instantiate<GameObject>(this.staff_effect);
		    tmpObj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
		    tmpObj.transform.position = base.transform.position + posList[i];
		    DamageInfo info = tmpObj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
		    info.transform.tag = "mDamage_collider";
		    info.attacker_team_type = this.team_type;
		    // Each bolt deals the hero's full attack and carries an Electrical debuff of attack /
		    // 5 + 1, so attack 50 gives 50 damage and strength 11.
		    info.damage = this.OwnerHero.propertiesInspector.attack;
		    info.hard_value = 15;
		    info.damage_width = 0.8f;
		    info.debuff_obj = DebuffInfo.GetDebuffInfoByType(DebuffType.Electrical, this.OwnerHero.propertiesInspector.attack / 5 + 1, -1f, -1f);
	    }

	    yield break;
    }

    private void Cast_Summon_Spear() 
    {
	    base.StartCoroutine(this.Cast_Summon_Spear_Process());
    }

    private IEnumerator Cast_Summon_Spear_Process()
    {

	    GameObject god_obj = UnityEngine.Object.Instantiate<GameObject>(this.god_prefab);
	    god_obj.transform.position = base.transform.position;
	    god_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    this.god_entity = god_obj.GetComponent<Entity>();
	    this.god_entity.changeDir(this.getDir());
	    this.god_animator = god_obj.GetComponent<Animator>();
	    this.god_animator.Play("Base Layer.SPEAR");
	    DamageInfo god_damageInfo = god_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (this.damageSourceInfo != null) 
        {
		    // Spear figure: 0.7 × atk_damage, width 1, hard_value 15.
		    god_damageInfo.damage = (int)((float)this.atk_damage * 0.7f);
		    god_damageInfo.damage_width = 1f;
		    god_damageInfo.hard_value = 15;
		    god_damageInfo.tag = "mDamage_collider";
		    god_damageInfo.attacker_team_type = this.team_type;
		    god_damageInfo.creature = this.damageSourceInfo.owner;
	    }

	    base.destroy_timer = 3f;
	    // Slide timing: timer starts at 2, so the god moves from the first frame. At 0.63 s it is
	    // cut to 0.13, stopping the slide around 0.76 s. At 0.93 s another 0.13 s burst runs until
	    // about 1.06 s.
	    yield return new WaitForSeconds(0.63f);
	    this.timer = 0.13f;
	    yield return new WaitForSeconds(0.3f);
	    this.timer = 0.13f;
	    yield break;
    }

}
}
