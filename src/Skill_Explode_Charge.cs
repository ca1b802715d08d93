/*
 * Turns a hero's attacks into follow-up explosions for a limited number of hits. Initialisation
 * looks for an explode_charge particle system under the WeaponImbue of up to two weapon
 * transforms. It plays any it finds, subscribes to CharacterAttackSub and sets destroy_timer to
 * 10. Each CharacterAttack event from the hero spawns the named effect at the injured target, arms
 * its damage and then blocks new triggers for 0.3 seconds, which Update counts down. The object
 * unsubscribes, stops the particles and shortens destroy_timer to 0.5 after active_times triggers.
 * It does the same on the first hero attack when no particle system was found.
 */
using System;
using UnityEngine;

namespace Solvenex
{
public class Skill_Explode_Charge : ExtraObjInNet, Observer {
    /// <summary>
    /// Number of triggers allowed before finishing; with 3, the third qualifying attack sets
    /// isOver.
    /// </summary>
    public int active_times;

    public float damage_factor;

    public string explode_effect_name;

    public string weapon_path;

    public string weapon_path_option;

    private HeroBase hero;

    private UnityEngine.ParticleSystem explode_charge_ps;

    private UnityEngine.ParticleSystem explode_charge_ps_option;

    /// <summary>
    /// Counts the triggers so far and is compared against active_times after each one.
    /// </summary>
    private int active_timer;

    private bool isOver;

    /// <summary>
    /// Cooldown gate read by onNotify. A trigger clears it, and Update sets it again once
    /// canActive_timer drops below zero.
    /// </summary>
    private bool canActive;

    private float canActive_timer;

    public Skill_Explode_Charge() 
    {
    }

    protected override void Start() 
    {

	    base.Start();
    }

    protected override void InitExtraObj() 
    {

        base.InitExtraObj();
	    this.hero = this.owner_net.GetComponent<HeroBase>();
	    // Each weapon path is optional. A missing transform, WeaponImbue or
	    // noumenon/explode_charge child leaves the matching particle field null, and later code
	    // skips that field.
	    Transform w1 = this.hero.transform.Find(this.weapon_path);
	    if (w1 != null) 
        {
		    WeaponImbue imbue = w1.GetComponentInChildren<WeaponImbue>();
		    if (imbue != null) 
            {
			    Transform tmp = imbue.transform.Find("noumenon/explode_charge");
			    if (tmp != null) 
                {
				    this.explode_charge_ps = tmp.GetComponent<UnityEngine.ParticleSystem>();
			    }
		    }
	    }

	    Transform w2 = this.hero.transform.Find(this.weapon_path_option);
	    if (w2 != null) 
        {
		    WeaponImbue imbue2 = w2.GetComponentInChildren<WeaponImbue>();
		    if (imbue2 != null) 
            {
			    Transform tmp2 = imbue2.transform.Find("noumenon/explode_charge");
			    if (tmp2 != null) {
				    this.explode_charge_ps_option = tmp2.GetComponent<UnityEngine.ParticleSystem>();
			    }
		    }
	    }

	    if (this.explode_charge_ps != null) 
        {
		    this.explode_charge_ps.Play();
		    this.explode_charge_ps.startLifetime = this.explode_charge_ps.startLifetime;
	    }

	    if (this.explode_charge_ps_option != null) 
        {
		    this.explode_charge_ps_option.Play();
		    this.explode_charge_ps_option.startLifetime = this.explode_charge_ps_option.startLifetime;
	    }

	    CharacterAttackSub.GetInstance().addObserver(this);
	    // Starts true, so the first qualifying attack fires without waiting for a cooldown.
	    this.canActive = true;
	    base.destroy_timer = 10f;
    }

    protected override void Update() 
    {

	    base.Update();
	    if (!this.IsInitOver) 
        {
		    return;
	    }

	    if (!this.canActive) 
        {
		    this.canActive_timer -= Time.deltaTime;
		    if (this.canActive_timer < 0f) {
			    this.canActive = true;
		    }
	    }
    }

    public void onNotify(ObEvent obEvent) 
    {

	    if (this.isOver) 
        {
		    return;
	    }

	    if (!this.canActive) 
        {
		    return;
	    }

	    ObEventType type = obEvent.type;
	    if (type == ObEventType.CharacterAttack) 
        {
		    AttackInfo info = (AttackInfo)obEvent.obj;
		    // The attacker is matched by transform name, not by reference, so any attacker whose
		    // name equals the hero's also counts.
		    if (info != null && info.attacker != null && info.attacker.name.Equals(this.hero.transform.name)) {

			    // Without either charge particle system the skill deals no damage; the else branch
			    // ends it on the first matching attack.
			    if (this.explode_charge_ps != null || this.explode_charge_ps_option != null) 
                {
				    UnityEngine.GameObject tmpEffObj = ddSystem.effectsMgr.getEffectByName(this.explode_effect_name);
				    tmpEffObj.transform.position = info.injurer.position;
				    Entity tmpEffEntity = tmpEffObj.GetComponent<Entity>();
				    tmpEffEntity.changeDir(this.hero.getDir());

				    DamageInfo tmpDamageInfo = tmpEffObj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    if(this.hero is FallenHunter)
                    {
                        tmpDamageInfo.tag = "eDamage_collider";
                    }
                    else
                    {
                        tmpDamageInfo.tag = "mDamage_collider";
                    }
				    // Example: attack 40 and damage_factor 1.5 give 60. The int cast truncates, so
				    // 41 × 1.25 = 51.25 becomes 51.
				    tmpDamageInfo.damage = (int)((float)this.hero.propertiesInspector.attack * this.damage_factor);
				    tmpDamageInfo.attacker_team_type = this.team_type;

				    // Starts a 0.3-second cooldown that Update counts down before another attack
				    // can trigger.
				    this.canActive = false;
				    this.canActive_timer = 0.3f;
				    this.active_timer++;
				    if (this.active_timer >= this.active_times) 
                    {
					    this.isOver = true;
					    if (this.explode_charge_ps != null) 
                        {
						    this.explode_charge_ps.Stop();
					    }

					    if (this.explode_charge_ps_option != null) 
                        {
						    this.explode_charge_ps_option.Stop();
					    }

					    // Unsubscribing stops further events, and isOver also turns away any that
					    // still arrive.
					    CharacterAttackSub.GetInstance().removeObserver(this);
					    base.destroy_timer = 0.5f;
				    }
			    }
			    else 
                {
				    this.isOver = true;
				    CharacterAttackSub.GetInstance().removeObserver(this);
				    base.destroy_timer = 0.5f;
			    }
		    }
	    }
    }

    protected override void DestroyObj() 
    {

	    base.DestroyObj();
	    if (this.explode_charge_ps != null) {
		    this.explode_charge_ps.Stop();
	    }

	    if (this.explode_charge_ps_option != null) 
        {
		    this.explode_charge_ps_option.Stop();
	    }
    }

    protected override void OnDestroy() 
    {

	    base.OnDestroy();
	    // Also unsubscribes on destruction, for when the object is destroyed before active_times
	    // triggers have happened.
	    this.ClearSelfFromSub();
    }

    public void ClearSelfFromSub() 
    {
	    CharacterAttackSub.GetInstance().removeObserver(this);
    }
}
}
