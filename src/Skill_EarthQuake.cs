/*
 * Turns an owner hero's attack into a ground-shock skill. InitExtraObj computes realDamage from
 * the owner's attack and damageFactor. It then calls EarthQuakeEffect2, which pulls the shockwave
 * and splashing-stone effects from the pool, writes realDamage and effectRange into the
 * shockwave's DamageInfo and places both effects just ahead of the hero. EarthQuakeEffect is a
 * per-monster variant that hits each qualifying monster in range directly through its
 * BodyCollideDetector, using the owner's own damage object. OnDestroy clears isForceAttack on that
 * owner damage object.
 */
using UnityEngine;
using Solvenex;

public class Skill_EarthQuake : ExtraObjInNet {
    private Vector2 startPosition;
    private int realDamage;
    public float damageFactor = 0.3f;
    public float hardValueDamage = 25;
    [Range(1, 100)]
    public float effectRange = 5;
    public float enemyFellDownDis = 0.1f;
    public float enemyFellDownHeight = 0.1f;
    public float enemyFellBackDis = 0.1f;
    public string shockWaveEffectName = "skill_shockwave";
    public string splashingStoneEffectName = "skill_splashingStone";
    public float hitGroundPointShiftX = 1.1f;

    protected override void Start () {
        base.Start ();
        startPosition = OwnerHero.transform.position;
    }

    protected override void InitExtraObj () {
        base.InitExtraObj ();
        var creature = owner_net.GetComponent<Creature> ();
        // Example: attack 100 with the default factor 0.3 gives 30; the cast truncates toward
        // zero.
        realDamage = (int)(creature.propertiesInspector.attack * damageFactor);
        EarthQuakeEffect2 ();
    }

    protected override void OnDestroy () {
        // Runs on every destroy; the owner, its child path or the DamageInfo may be missing, and
        // the base teardown still runs then.
        Transform damageOjb = owner_net != null && OwnerHero != null ? OwnerHero.transform.Find ("noumenon/damageObject") : null;
        DamageInfo dmgInfo = damageOjb != null ? damageOjb.GetComponent<DamageInfo> () : null;
        if (dmgInfo == null) {
            base.OnDestroy ();
            return;
        }
        // Clears the force-attack flag on the owner's damage object once this skill goes away.
        dmgInfo.isForceAttack = false;
        base.OnDestroy ();

    }

    private void EarthQuakeEffect2 () {
        // 获取原始方向
        var dir = OwnerHero.getDir ();
        // 从特效池中获取特效
        var shockwave_effect = ddSystem.effectsMgr.getEffectByName (shockWaveEffectName);
        Transform shockwaveDamageObj = null;
        if (shockwave_effect != null) {
            shockwaveDamageObj = shockwave_effect.transform.Find ("noumenon/damageObject");
        }
        var splash_stone_effect = ddSystem.effectsMgr.getEffectByName (splashingStoneEffectName);
        // Despite its name, this DamageInfo comes from the shockwave effect; the splashing-stone
        // effect is only positioned.
        DamageInfo stoneDamageInfo = null;
        if (shockwaveDamageObj != null) {
            stoneDamageInfo = shockwaveDamageObj.GetComponent<DamageInfo> ();
        }
        // Without that DamageInfo, neither effect is moved or given damage.
        if (stoneDamageInfo == null) {
            return;
        }
        // 设置伤害
        stoneDamageInfo.damage = realDamage;
        // damage_width carries effectRange, which the inspector limits to 1–100.
        stoneDamageInfo.damage_width = effectRange;

        // 设置位置
        PlayHitGroundEffect (shockwave_effect, dir);
        PlayHitGroundEffect (splash_stone_effect, dir);
    }

    private void EarthQuakeEffect () {
        if (ddSystem == null) {
            return;
        }
        // Ends this object one second later. Dead, flying, boss, debuff-immune and hiding monsters
        // are skipped before the range test.
        destroy_timer = 1f;
        MonsterAI element;
        for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++) {
            Monster cur_monster = null;
            if (ddSystem.stageCtrl.cur_stage.monster_layer.GetChild (i) != null) {
                cur_monster = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild (i).GetComponent<Monster> ();
            }
            if (cur_monster == null || !cur_monster.IsAlive || cur_monster.m_isFlyingCreature || cur_monster.m_isBoss || !cur_monster.m_isEffectByDebuff) {
                continue;
            }
            element = cur_monster.GetComponent<MonsterAI> ();
            if (element != null && element.IsHiding) {
                continue;
            }
            // Distance is measured from this object's position, and a monster exactly at
            // effectRange is not hit.
            if ((cur_monster.transform.position - transform.position).magnitude < effectRange) {
                EatEarthQuake (cur_monster.transform);
            }
        }
        int dir = OwnerHero.getDir ();
        var shockwave_effect = ddSystem.effectsMgr.getEffectByName (shockWaveEffectName);
        var splash_stone_effect = ddSystem.effectsMgr.getEffectByName (splashingStoneEffectName);
        PlayHitGroundEffect (shockwave_effect, dir);
        PlayHitGroundEffect (splash_stone_effect, dir);
    }

    private void PlayHitGroundEffect (GameObject effect, int dir) {
        if (effect == null) {
            return;
        }
        // Offsets along x by dir: owner at (4, 1) facing -1 gives (2.9, 1) with the default shift
        // of 1.1; the Vector2 cast sets z to 0.
        effect.transform.position = (Vector2)OwnerHero.transform.position + dir * new Vector2 (hitGroundPointShiftX, 0);
    }
    private void EatEarthQuake (Transform t) {
        BodyCollideDetector element = null;
        if (t.Find ("noumenon") != null) {
            element = t.Find ("noumenon").GetComponent<BodyCollideDetector> ();
        }
        if (element != null) {

            // Reuses the owner hero's damage object: its damage, hardness and knock-down values
            // are overwritten before each monster's BodyCollideDetector is triggered with it, and
            // the last values stay on it afterwards.
            Transform damageOjb = OwnerHero.transform.Find ("noumenon/damageObject");
            DamageInfo dmgInfo = damageOjb.GetComponent<DamageInfo> ();
            if (dmgInfo == null) {
                return;
            }
            dmgInfo.damage = realDamage;
            dmgInfo.hard_value = 25;
            dmgInfo.fell_down_height = enemyFellDownHeight;
            dmgInfo.fell_dowm_dis = enemyFellDownDis;
            dmgInfo.back_dis = enemyFellBackDis;
            element.TriggerAttack (damageOjb.gameObject, false);
        }
    }
}
