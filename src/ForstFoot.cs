/*
 * Periodically sets the owner's feet burning and leaves damaging trail marks while they move.
 * PickUp puts a copy of the ignition effect on each foot, gathers their particle systems into
 * _psList and starts the first burn. Update runs the cycle from ignitionTimer, which StartIgnition
 * resets: burning stops after ignitionDuration and restarts after ignitionInterval. With the
 * defaults the feet burn 5 seconds out of every 10, with a foot sound every 2 seconds while
 * burning. OnDestroy removes both foot effects.
 */
using System.Collections.Generic;
using UnityEngine;
using Solvenex;

/// <summary>
/// 冰霜之足
/// 周期性点燃双脚，移动时留下造成伤害与减益的痕迹。
/// </summary>
public class ForstFoot : PropTreasure
{
    public GameObject ignitionEffectPrefab;
    public string ignitionFootAudio;
    public Solvenex.Debuff.DebuffType ignitionDebuff;
    public float ignitionDuration = 5f;
    public float ignitionInterval = 10f;
    public float ignitionDamageFactor = 0.2f;
    private HeroAnim heroAnim;
    private GameObject leftIgnitionEffect;
    private GameObject rightIgnitionEffect;
    private Vector3 lastBurnPos;
    private float ignitionTimer;
    private float audioTimer;
    private bool isIgnition;
    private List<ParticleSystem> _psList;

    protected override void PickUp()
    {
        base.PickUp();
        _psList = new List<ParticleSystem>();
        heroAnim = props.owner.GetComponent<HeroAnim>();

        leftIgnitionEffect = Instantiate(ignitionEffectPrefab);
        leftIgnitionEffect.transform.parent = props.owner.transform.Find("noumenon/Lfoot");
        leftIgnitionEffect.transform.localPosition = Vector3.zero;
        _psList.AddRange(leftIgnitionEffect.GetComponentsInChildren<ParticleSystem>());

        rightIgnitionEffect = Instantiate(ignitionEffectPrefab);
        rightIgnitionEffect.transform.parent = props.owner.transform.Find("noumenon/Rfoot");
        rightIgnitionEffect.transform.localPosition = Vector3.zero;
        _psList.AddRange(rightIgnitionEffect.GetComponentsInChildren<ParticleSystem>());

        StartIgnition();
    }

    private void Update()
    {
        if (props.owner == null || !props.isPickup) {
            return;
        }
        // Both timers grow every frame, even when not burning. StartIgnition and StopIgnition
        // return early when the state would not change, so calling them again here has no effect.
        if (ignitionTimer > ignitionInterval) {
            StartIgnition();
        } else if (ignitionTimer > ignitionDuration) {
            StopIgnition();
        }
        if (isIgnition && heroAnim.isMoving()) {
            Vector3 pos = props.owner.transform.position;
            // Vertical distance counts extra because the squared y gap is doubled before the
            // square root. For example, dx 0.6 and dy 0.4 give √(0.36 + 0.32), about 0.82, which
            // passes the 0.8 threshold.
            float distance = (pos.x - lastBurnPos.x) * (pos.x - lastBurnPos.x) + (pos.y - lastBurnPos.y) * (pos.y - lastBurnPos.y) * 2f;
            distance = Mathf.Pow(distance, 0.5f);
            if (distance > 0.8f) {
                GameObject fire = ddSystem.effectsMgr.getEffectByName("ignition_fire_ice");
                pos.y -= 0.02f;
                fire.transform.position = pos;
                DamageInfo damageInfo = fire.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                // Rounds up, so attack 12 with factor 0.2 gives 2.4 and then 3.
                damageInfo.damage = Mathf.CeilToInt(ignitionDamageFactor * props.owner.propertiesInspector.attack);
                damageInfo.tag = "mDamage_collider";
                damageInfo.attacker_team_type = props.owner.MyTeamType;
                damageInfo.debuff_obj = Solvenex.Debuff.DebuffInfo.GetDebuffInfoByType(ignitionDebuff, damageInfo.damage, -1f, -1f);
                float angle = Mathf.Atan2(pos.y - lastBurnPos.y, pos.x - lastBurnPos.x) * Mathf.Rad2Deg;
                // Folds the movement angle into the range -90 to 90 so the mark is never upside
                // down. Moving left at 180 becomes 0, and 135 becomes -45.
                if (angle > 90f) {
                    angle = -180f + angle;
                } else if (angle < -90f) {
                    angle = 180f + angle;
                }
                fire.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
                // lastBurnPos is updated only when a mark is placed, so the next mark measures its
                // distance from the last one.
                lastBurnPos = pos;
            }
        }
        if (isIgnition && audioTimer > 2f) {
            audioTimer = 0f;
            ddSystem.audioMgr.playSoundEffect(ignitionFootAudio, false, false, true);
        }
        audioTimer += Time.deltaTime;
        ignitionTimer += Time.deltaTime;
    }

    private void StartIgnition()
    {
        if (isIgnition) {
            return;
        }
        isIgnition = true;
        ignitionTimer = 0f;
        audioTimer = 0f;
        lastBurnPos = props.owner.transform.position;
        foreach (ParticleSystem ps in _psList) {
            ps.Play();
        }
    }

    private void StopIgnition()
    {
        if (!isIgnition) {
            return;
        }
        isIgnition = false;
        foreach (ParticleSystem ps in _psList) {
            ps.Stop();
        }
    }

    private void OnDestroy()
    {
        if (null != leftIgnitionEffect) {
            Destroy(leftIgnitionEffect);
        }
        if (null != rightIgnitionEffect) {
            Destroy(rightIgnitionEffect);
        }
    }
}
