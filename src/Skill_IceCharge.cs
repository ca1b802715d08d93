/*
 * Gives the owning hero a timed ice charge. Init turns on the ice effect under the weapon and
 * shield mounts, fixes damage as attack times damageFactor, and waits 0.3 seconds before the first
 * wave. While curDuration counts down, each time curWaveTimer expires it checks the hero's
 * animation. An attack in its first half launches one ice wave, and a counterattack launches
 * three, each placed further along the stored facing. When duration runs out, or on destroy, the
 * hand effects are hidden.
 */
using System.Collections;
using UnityEngine;
using Solvenex;

public class Skill_IceCharge : ExtraObjInNet
{
    public float duration = 15;
    public float effectInterval = 1.5f; //技能触发间隔
    public float damageFactor = 0.5f; //攻击倍率
    public float iceWaveDis = 0.8f; //冰浪释放距离
    public float iceWaveInterval = 0.18f; //冰浪释放间隔
    public float iceWavePushingDis = 2.2f; //冰浪生成推进距离
    public string iceWaveEffectName; //效果预制体
    public string weaponPath = "noumenon/Lhand/Lweapon"; //武器挂点路径;
    public string shieldPath = "noumenon/Rhand/Rweapon"; //手盾挂点路径;
    public string effectPath = "noumenon/ice_charge"; //Buff效果路径;

    private float curDuration;
    private float curWaveTimer;
    private int damage;
    private HeroAnim heroAnim;
    private int curWaveNum;
    private float curPushingDis; //当前波次累积推进距离
    private Transform heroLeftHandEffect;
    private Transform heroRightHandEffect;
    private int heroCurDir;
    private Vector3 heroCurPosition;


    protected override void Start ()
    {
        base.Start ();
    }

    protected override void InitExtraObj ()
    {
        base.InitExtraObj ();
        heroAnim = OwnerHero.anim;
        curDuration = duration;
        curWaveTimer = 0.3f;
        curWaveNum = 0;
        damage = (int)(OwnerHero.propertiesInspector.attack * damageFactor);
        heroLeftHandEffect = FindEffectTransform (weaponPath, effectPath);
        heroRightHandEffect = FindEffectTransform (shieldPath, effectPath);
        if (heroLeftHandEffect != null) {
            heroLeftHandEffect.gameObject.SetActive (true);
        }
        if (heroRightHandEffect != null) {
            heroRightHandEffect.gameObject.SetActive (true);
        }
        heroCurPosition = OwnerHero.transform.position;
        heroCurDir = OwnerHero.getDir ();
    }

    protected override void Update ()
    {
        base.Update ();
        // Returns once destroy_timer has been raised above -1, as the branch below does when
        // duration runs out, so no further waves start.
        if (destroy_timer > -1) {
            return;
        }
        if (curDuration > 0) {
            curDuration -= Time.deltaTime;
        } else {
            destroy_timer = 1;
            // The right-hand effect is hidden here only when a left-hand effect was found.
            if (heroLeftHandEffect == null) {
                return;
            }
            if (heroLeftHandEffect != null) {
                heroLeftHandEffect.gameObject.SetActive (false);
            }
            if (heroRightHandEffect != null) {
                heroRightHandEffect.gameObject.SetActive (false);
            }
            return;
        }
        IceWaveStrike ();
    }

    protected override void OnDestroy ()
    {
        if (heroLeftHandEffect == null) {
            base.OnDestroy();
            return;
        }
        if (heroLeftHandEffect != null) {
            heroLeftHandEffect.gameObject.SetActive (false);
        }
        if (heroRightHandEffect != null) {
            heroRightHandEffect.gameObject.SetActive (false);
        }
        base.OnDestroy ();
    }

    //冰波冲击
    private void IceWaveStrike ()
    {
        if (curWaveTimer > 0) {
            curWaveTimer -= Time.deltaTime;
            return;
        }
        // Position and facing are captured at launch, so later waves of the same strike keep the
        // starting point even if the hero moves.
        curWaveNum = 0;
        curPushingDis = 0;
        if (heroAnim.isAttacking () && heroAnim.cur_stateInfo.normalizedTime < 0.5f) {
            heroCurPosition = OwnerHero.transform.position;
            heroCurDir = OwnerHero.getDir ();
            StartCoroutine (IEIceWaveStrike (1));
        } else if (heroAnim.isCounterAttack ()) {
            heroCurPosition = OwnerHero.transform.position;
            heroCurDir = OwnerHero.getDir ();
            StartCoroutine (IEIceWaveStrike (3));
        }
    }

    /// <summary>
    /// Each call resets curWaveTimer to effectInterval, so the next strike waits that long after
    /// the final call. With maxWaves 3 and the defaults, waves spawn at pushes 0, 2.2 and 4.4, 0.18
    /// seconds apart. The fourth call then exits because curWaveNum is 3.
    /// </summary>
    private IEnumerator IEIceWaveStrike (int maxWaves)
    {
        curWaveTimer = effectInterval;
        if (curWaveNum > maxWaves - 1) {
            yield break;
        }
        BornEffect ();
        yield return new WaitForSeconds (iceWaveInterval);
        curPushingDis += iceWavePushingDis;
        curWaveNum++;
        StartCoroutine (IEIceWaveStrike (maxWaves));
    }

    private void BornEffect ()
    {
        if (ddSystem == null) {
            return;
        }
        var obj = ddSystem.effectsMgr.getEffectByName (iceWaveEffectName);
        // Flips the effect to face heroCurDir whatever the sign of the prefab's scale.
        obj.transform.SetLocalScaleX (heroCurDir * Mathf.Abs (obj.transform.localScale.x));
        // The x offset is facing × (iceWaveDis + curPushingDis). With facing -1, the third default
        // wave lands 0.8 + 4.4 = 5.2 units left, and the Vector2 cast sets z to 0.
        obj.transform.position = (Vector2)heroCurPosition + (heroCurDir * new Vector2 (iceWaveDis + curPushingDis, 0));
        if (damage > 0) {
            var dmg_object = obj.transform.Find ("noumenon/damageObject");
            var info = dmg_object.GetComponent<DamageInfo> ();
            if (info != null) {
                info.damage = damage;
                info.tag = "mDamage_collider";
                info.attacker_team_type = team_type;
                info.creature = OwnerHero.transform;
            }
        }
    }

    //查找挂载Buff特效
    private Transform FindEffectTransform (string objPath, string effectPath)
    {
        WeaponImbue weaponImbue = null;
        // Checks the mount path first, so a hero without that mount yields null instead of an
        // exception.
        if (OwnerHero.transform.Find (objPath) != null) {
            weaponImbue = OwnerHero.transform.Find (objPath).GetComponentInChildren<WeaponImbue> ();
        }
        if (weaponImbue == null) {
            return null;
        }
        return weaponImbue.transform.Find (effectPath);
    }
}
