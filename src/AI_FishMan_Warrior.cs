/*
 * Drives a shield-bearing fish-man that chases and strikes heroes and, when its skill is ready and
 * a hero is within shieldDis, plays "skill"; LateUpdate sees that state and raises the shield
 * through IsShield. The IsShield setter swaps movement speed, hardness values, animator controller
 * and shield effects, and each change is undone symmetrically. While shielded,
 * CreatureBeAttackedBefore lets the master client break the shield at once for hits whose
 * knockback sign matches the facing. Other hits add hard value until it passes breakShieldValue.
 * RpcBrokenShield then runs on all clients, turning the shield off and restarting the skill
 * cooldown.
 */
using UnityEngine;
using Solvenex;

public class AI_FishMan_Warrior : Solvenex.MonsterAI {
    /// <summary>
    /// Hard-value threshold for breaking the shield, raised 1.5× in Start when more than one hero
    /// is present; e.g. 40 becomes 60.
    /// </summary>
    public int breakShieldValue;
    /// <summary>
    /// damage_factor assigned while shielded, by the setter and by ShieldAttackEnd.
    /// </summary>
    public float shieldDamageFactor;
    public float shieldMoveSpeedUp;

    public float shieldSkillCD;
    public float shieldDis;

    public RuntimeAnimatorController normalAniCtrl;
    public RuntimeAnimatorController shieldAniCtrl;

    /// <summary>
    /// Sum of hard_value + 1 over hits while shielded; reset on every toggle.
    /// </summary>
    private int totalHardValue;
    private BodyCollideDetector detector;

    private GameObject shieldEffect;
    private GameObject shieldGlow;

    private bool isShield = false;
    public bool IsShield {
        get { return isShield; }
        set {
            // Setting the same value does nothing, so speed is never added or removed twice.
            if (isShield == value) {
                return;
            }

            isShield = value;
            // symbol adds shieldMoveSpeedUp when raising and subtracts it when dropping, so a full
            // cycle leaves speed unchanged.
            int symbol = isShield ? 1 : -1;

            totalHardValue = 0;
            monster.moveSpeed_factor += symbol * shieldMoveSpeedUp;

            monster.damage_factor = (isShield ? shieldDamageFactor : 1);
            // Shielded values are 20 and 1000; unshielded values are 5 and 20.
            monster.m_beAttackedHardValueBase = (isShield ? (int)(5.0f * 4.0f) : 5);
            monster.m_fellDownHadValueBase = (isShield ? 1000 : (int)(5.0f * 4.0f));
            monsterAnim.animator.runtimeAnimatorController = isShield ? shieldAniCtrl : normalAniCtrl;
            shieldEffect.SetActive(isShield);
            shieldGlow.SetActive(isShield);
            monster.born();
        }
    }

    protected override void Start() {
        base.Start();
        if (ddSystem.heros.Count > 1) {
            breakShieldValue = (int)(breakShieldValue * 1.5f);
        }
        skill_timer = 0.0f;
        skill_rate = shieldSkillCD;

        detector = GetComponentInChildren<BodyCollideDetector>();
        // Both effect objects are found by fixed paths, and the IsShield setter uses them, so
        // Start must run before the shield changes.
        shieldEffect = transform.Find("noumenon/fishMan_shaman/body/handR/palmR/sheild/ice_charge").gameObject;
        shieldGlow = transform.Find("noumenon/fishMan_shaman/body/handR/palmR/sheild/fishMan_shield_effect").gameObject;
    }
    protected override void resetTarget() {
        base.resetTarget();
        // Searches 8 units for a new target and 18 when re-evaluating an existing one.
        if (null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 8);
        } else {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 18);
        }
    }
    protected override void Update() {
        base.Update();
        if (!monster.IsAlive) {
            monsterAnim.animator.speed = 1;
            monster.AnimatorSpeedFactor = 1;
        }
    }
    private void LateUpdate() {
        // Runs after Update each frame. While shielded, its damage_factor (0.5 when not attacking,
        // otherwise 1) overrides the values from the setter and the ShieldAttack methods.
        if (!IsShield && !monsterAnim.isNotInState("skill")) {
            StartShield();
        }

        if (IsShield && !monsterAnim.isAttacking()) {
            monster.damage_factor = 0.5f;
        } else {
            monster.damage_factor = 1f;
        }
    }
    protected override void move() {
        base.move();
        // rate 0 rests. Beyond 2 units, 1–5 use a Y-preferred chase and 6–9 a three-way chase. Up
        // close, 1–3 back away, 4–7 circle and 8–9 rest.
        if (m_moveType == ActionType.shift) {
            int rate = Random.Range(0, 10);
            if (rate == 0) {
                beginRest(Random.Range(0.5f, 1.5f));
            } else if (dist_2_target > 2) { //追击目标
                if (rate < 6) {
                    beginMoveToTargetYPrefered(4f, 5, 1.2f);
                } else {
                    beginMoveToTargetThreeWay(6, 2.5f);
                }
            } else { //近距离
                if (rate < 4) {//逃避
                    beginMoveAwayForTarget(Random.Range(1f, 2f), 4f, 0.2f);
                } else if (rate < 8) { //转圈
                    beginMoveToAround(Random.Range(0.5f, 2f), 4f, 3f);
                } else {
                    beginRest(Random.Range(0.5f, 1f));
                }
            }
        }

        if (this.monster.moveHandler.isBlock()) {
            beginBlockMove(2f);
        }
    }

    protected override void attack() {
        base.attack();
        // A normal strike takes precedence; the shield skill is tried only when no strike fires
        // and the shield is down.
        if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < .2f && monsterAnim.isCanAtk()) {
            doAttack = false;
            turnToTarget();
            monsterAnim.attack0();
            beginRest(Random.Range(0.2f, 1f));
        } else if (!IsShield && doSkill && dist_2_target < shieldDis && diff_y_abs < 2 && monsterAnim.isCanSkill()) {
            turnToTarget();
            monsterAnim.skill();
        }
    }

    public void StartShield() {
        IsShield = true;
    }

    /// <summary>
    /// anim picks the reaction: true plays "skillA" and false plays "beAttakedB". The cooldown
    /// becomes skill_rate × 0.8–1.1, since Random.Range(8, 12) yields 8 to 11; e.g. shieldSkillCD
    /// 20 gives 16–22.
    /// </summary>
    public void RpcBrokenShield(bool anim = true) {
        if (!IsShield) { return; }
        IsShield = false;
        doSkill = false;
        detector.special_beAtkEffect = string.Empty;
        if (anim) {
            monsterAnim.animator.CrossFade("skillA", .1f);
        } else {
            monsterAnim.animator.CrossFade("beAttakedB", .1f);
        }
        skill_timer = Random.Range(8, 12) * skill_rate / 10.0f;
    }

    void ShieldAttackStart() {
        monster.damage_factor = (1.0f);
    }
    void ShieldAttackEnd() {
        monster.damage_factor = (shieldDamageFactor);
    }
    void CreatureBeAttackedBefore(DamageInfo damageInfo) {
        if (!IsShield) {
            return;
        }
        int backSymbol = damageInfo.back_dis > 0 ? 1 : -1;
        // Compares the knockback sign with the facing; a match breaks the shield at once.
        bool isAttackFronCounter = backSymbol * this.monster.getDir() > 0;

        // The "breakShield" hit effect is used only for hits that do not match and land while not
        // attacking.
        detector.special_beAtkEffect = monsterAnim.isAttacking() || isAttackFronCounter ? string.Empty : "breakShield";
        if (!PhotonNetwork.isMasterClient) { return; }
        DDSystem.FuncRpcBool funcBrokenShield = new DDSystem.FuncRpcBool(RpcBrokenShield);
        if (isAttackFronCounter) {
            DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, funcBrokenShield, this.photonView.viewID, new object[] { false });
        } else {
            // Each hit adds its hard value plus 1; e.g. breakShieldValue 60 with hits of 9 breaks
            // on the seventh hit, when the total reaches 70.
            totalHardValue += damageInfo.hard_value + 1;
            if (totalHardValue > breakShieldValue && PhotonNetwork.isMasterClient) {
                DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, funcBrokenShield, this.photonView.viewID, new object[] { true });
            }
        }
    }
}
