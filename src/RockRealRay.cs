/*
 * Moves this object by a facing-scaled offset when it initialises, arms its damage child with half
 * the hero's attack, then plays the loop and end animations on a timer.
 */
using UnityEngine;
using Solvenex;
public class RockRealRay : Solvenex.ExtraObjInNet {
    public Vector3 offset = Vector3.zero;
    protected override void InitExtraObj() {
        base.InitExtraObj();
        // x is scaled by getDir(), y is kept and z is dropped. For example, offset (1,2,3) with
        // getDir() of -1 shifts by (-1,2,0).
        transform.position += Vector3.Scale(offset, new Vector3(OwnerHero.getDir(), 1f, 0));
        Transform tmp = transform.Find("noumenon/damageObject");
        tmp.tag = "mDamage_collider";
        DamageInfo tmpInfo = tmp.GetComponent<DamageInfo>();
        tmpInfo.damage = (int)(OwnerHero.propertiesInspector.attack * 0.5f);
        tmpInfo.hard_value = 10;
        tmpInfo.attacker_team_type = OwnerHero.MyTeamType;
        tmpInfo.creature = OwnerHero.transform;
        StartCoroutine(DelayEndCastRay());
    }
    System.Collections.IEnumerator DelayEndCastRay() {
        Animator anim = GetComponent<Animator>();
        yield return new WaitForSeconds(0.25f);
        anim.Play("rockReal_ImpactLightEffect_loop");
        yield return new WaitForSeconds(1.25f);
        anim.Play("rockReal_ImpactLightEffect_end");
    }
}
