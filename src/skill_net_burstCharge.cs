/*
 * Runs a timed fire buff on the owner hero. InitExtraObj starts the timers, subscribes to attack
 * events and lights the weapon's hand effect. Update counts the timers down and drops a burning
 * ground patch at the hero every groundFrameTime while the buff lasts. A matching spear skill
 * attack during the buff, with the explosion cooldown clear, spawns an explosion on the hit
 * target. When the buff ends, or the object is destroyed first, skillEnd makes sure the hand
 * effect is switched off once.
 */
using UnityEngine;

public class skill_net_burstCharge : Solvenex.ExtraObjInNet,Solvenex.Observer
{
	public float explodeTime = 0.2f;
	public float durationTime = 1f;
	public float explodeDamageFactor = 0.5f;
	public int explodeHardValueDamage = 15;
	public string explodeEffectName = "fire_explodeCharge_effect";

	public float frameDamageFactor = 0.1f;
	public float groundFrameTime = 0.1f;
	public string groundFrameEffectName = "ignition_fire_burstCharge";

    public string weaponPath = "noumenon/Rhand/Rweapon";
    public string weaponffectName = "effect_fireBullet_burstCharge";
    public string weaponEffectPath = "noumenon/burstCharge_effect";
    private float explodeTimer;
	private float durationTimer;
	/// <summary>
	/// Cooldown until the next ground patch; zero or less means one is due.
	/// </summary>
	private float groundFrameTimer = 0.1f;
	/// <summary>
	/// Ground patch damage, fixed at init from the hero's attack, so attack 50 × 0.1 gives 5.
	/// </summary>
	private int frameDamage = 1;
	private bool skillEnd;
    private Transform weaponEffect;

    public void ClearSelfFromSub()
    {
        Solvenex.CharacterAttackSub.GetInstance().removeObserver(this);
    }
    public void onNotify(Solvenex.ObEvent obEvent)
    {
        // Ignored once the buff time is over or while the explodeTime cooldown from a previous
        // explosion runs, so by default explosions come at most once per 0.2 seconds.
        if (durationTimer <= 0)
            return;
        if (explodeTimer > 0)
            return;
        if (owner_net == null || OwnerHero == null)
            return;
        Solvenex.ObEventType type = obEvent.type;
        if (type != Solvenex.ObEventType.CharacterAttack)
        {
            return;
        }
        Solvenex.AttackInfo atk_info = (Solvenex.AttackInfo)obEvent.obj;
        // Only this action name triggers an explosion, centred on the attack's injurer.
        if (atk_info.action_name == "spear_skillAction3_burstcharge")
        {
            PlayExplode(atk_info.injurer);
        }
    }
    protected override void Start()
	{
		base.Start();
    }
	protected override void InitExtraObj()
	{
        base.InitExtraObj();
        explodeTimer = 0;
		durationTimer = durationTime;
		groundFrameTimer = 0;
        Solvenex.CharacterAttackSub.GetInstance().addObserver(this);
        // The object lives 1.5 times the buff duration, 1.5 seconds for the default of 1.
        destroy_timer = durationTime * 1.5f;
		frameDamage = (int)(OwnerHero.propertiesInspector.attack * frameDamageFactor);
        // The hand effect is looked up once here; if the path or WeaponImbue is missing it stays
        // null and the hand calls do nothing.
        weaponEffect = FindEffectTransform(weaponPath, weaponEffectPath);
        skillEnd = false;
        PlayFireHand();
    }
	protected override void Update()
	{
		base.Update();

		TimerHandle();
		PlayGroundFrame();
    }

    protected override void OnDestroy()
    {
        if (!skillEnd)
        {
            StopFireHand();
            skillEnd = true;
        }
        weaponEffect = null;
        base.OnDestroy();
    }
	private void TimerHandle()
	{
		durationTimer -= Time.deltaTime;
        // Setting skillEnd keeps StopFireHand from running again in OnDestroy.
        if (durationTimer <= 0 && !skillEnd)
        {
            StopFireHand();
            skillEnd = true;
        }
		if (explodeTimer > 0)
		{
			explodeTimer -= Time.deltaTime;
		}
		if (groundFrameTimer > 0)
		{
			groundFrameTimer -= Time.deltaTime;
		}
	}

	private void PlayExplode(Transform target)
	{
		// Any missing link (system, named effect or its Effect_Animator) skips the explosion and
		// leaves the cooldown unset.
		if (ddSystem == null)
            return;
		var effect = ddSystem.effectsMgr.getEffectByName(explodeEffectName);
		if (effect == null)
            return;
        var effect_anim = effect.GetComponent<Solvenex.Effect_Animator>();
        if (effect_anim == null)
            return;
        DamageInfoSetting(effect);
        effect.transform.position = target.position;
        effect_anim.init();
        // Starts the cooldown that onNotify checks.
        explodeTimer = explodeTime;
    }

	private void PlayGroundFrame()
	{
        if (ddSystem == null || OwnerHero == null)
            return;
        if (groundFrameTimer > 0 || durationTimer <= 0)
            return;
		var frameEffect = ddSystem.effectsMgr.getEffectByName(groundFrameEffectName);
		if (frameEffect)
		{
			DamageInfoSettingFrame(frameEffect);
			frameEffect.transform.position = OwnerHero.transform.position;
        }
		// The cooldown restarts even when effectsMgr returned no patch.
		groundFrameTimer = groundFrameTime;
    }

    private void PlayFireHand()
    {
        if (weaponEffect == null)
            return;
        Solvenex.ParticlePlayEvent particle = weaponEffect.GetComponent<Solvenex.ParticlePlayEvent>();
        // PlayFireHand plays particle system 0 and stops 1; StopFireHand does the reverse.
        particle.PlayParticleSystem(0);
        particle.StopParticleSystem(1);
    }

    private void StopFireHand()
    {
        if (weaponEffect == null)
            return;
        Solvenex.ParticlePlayEvent particle = weaponEffect.GetComponent<Solvenex.ParticlePlayEvent>();
        particle.StopParticleSystem(0);
        particle.PlayParticleSystem(1);
    }

    private void DamageInfoSetting(GameObject explodeEffect)
	{
		Solvenex.Creature creature = OwnerHero.GetComponent<Solvenex.Creature>();
		Solvenex.DamageInfo damageInfo = null;
		if (explodeEffect.transform.Find("noumenon/damageObject") != null)
		{
			damageInfo = explodeEffect.transform.Find("noumenon/damageObject").GetComponent<Solvenex.DamageInfo>();
		}
		// Explosion damage uses the Creature's attack, so attack 80 × 0.5 gives 40, with hardness
		// 15 and an explode-direction hit.
		damageInfo.damage = (int)(creature.propertiesInspector.attack * explodeDamageFactor);
		damageInfo.hard_value = explodeHardValueDamage;
		damageInfo.tag = "mDamage_collider";
		damageInfo.creature = OwnerHero.transform;
		damageInfo.atk_dir = Solvenex.ActionInfo.AttackDir.Explode;
	}

	private void DamageInfoSettingFrame(GameObject frameEffect)
	{
		Solvenex.Creature creature = OwnerHero.GetComponent<Solvenex.Creature>();
		Solvenex.DamageInfo damageInfo = null;
		if (frameEffect.transform.Find("noumenon/damageObject") != null)
		{
			damageInfo = frameEffect.transform.Find("noumenon/damageObject").GetComponent<Solvenex.DamageInfo>();
		}
		damageInfo.damage = frameDamage;
		damageInfo.hard_value = 0;
		damageInfo.tag = "mDamage_collider";
		damageInfo.creature = OwnerHero.transform;
		damageInfo.atk_dir = Solvenex.ActionInfo.AttackDir.Both;
		// Each patch also applies a Burned debuff with the same amount as its direct damage.
		damageInfo.debuff_obj = Solvenex.Debuff.DebuffInfo.GetDebuffInfoByType(Solvenex.Debuff.DebuffType.Burned, frameDamage, -1, -1);
    }

    private Transform FindEffectTransform(string objPath, string effectPath)
    {
        Solvenex.WeaponImbue weapon = null;
        if (OwnerHero.transform.Find(objPath) != null)
        {
            // The weapon is searched among the children at objPath, and the effect path is then
            // resolved under that weapon's transform.
            weapon = OwnerHero.transform.Find(objPath).GetComponentInChildren<Solvenex.WeaponImbue>();
        }
        if (weapon == null)
            return null;
        return weapon.transform.Find(effectPath);
    }
}
