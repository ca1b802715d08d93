/*
 * Fires a grid of lightning strikes in front of the owner hero, then keeps the hero's weapon
 * imbued with electricity until duration passes or the hero switches weapon. InitExtraObj records
 * the current weapon name and starts the column-by-column cast coroutine. Update ends the effect
 * on timeout or weapon change by setting isOver and destroy_timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solvenex;

public class Skill_AsuraChop : ExtraObjInNet
{
    private Solvenex.HeroBase hero;

    public float duration;
    public float cast_offset;

    public Vector2 lightning_num;
    public Vector2 lightning_gap;
    public GameObject lightning_prefab;

    private bool isOver = false;

    private float duration_timer = 0;
    private string buff_weapon;
    protected override void InitExtraObj()
    {
        base.InitExtraObj();

        hero = owner_net.GetComponent<Solvenex.HeroBase>();
        // Weapon name at cast time; any later mismatch in Update ends the effect.
        buff_weapon = hero.Weapon.itemName;

        StartCoroutine(CastLightningProcess());

    }

    protected override void Update()
    {
        base.Update();
        if (!IsInitOver)
            return;
        if (isOver)
            return;
        duration_timer += Time.deltaTime;
        if (duration_timer > duration || hero.Weapon.itemName != buff_weapon)
        {
            isOver = true;
            destroy_timer = 1f;
        }
        // Re-imbues on every frame where the hand imbue slots exist but no element is active. This
        // stops once isOver makes Update return early.
        if (!hero.IsImbueElement)
        {
            if (hero.weaponImbue_lHand != null || hero.weaponImbue_rHand != null)
            {
                WeaponImbue.WeaponImbueType imbueType = WeaponImbue.WeaponImbueType.electricity;
                hero.imbueWeapon(imbueType);
            }
        }
    }
    private IEnumerator CastLightningProcess()
    {
        int cast_dir = OwnerHero.getDir();//-1左 1右
        Creature creature = owner_net.GetComponent<Creature>();
        int damage = creature.propertiesInspector.attack;

        Vector2 startPos = transform.position;

        // The grid centre is pushed cast_offset ahead in the facing direction.
        startPos.x += cast_dir * cast_offset;
        // Centre index of the grid. With lightning_num (3,2), mid is (1, 0.5), so columns sit at
        // -1, 0 and +1 gaps and rows at -0.5 and +0.5 gaps around startPos.
        Vector2 mid = new Vector2(lightning_num.x / 2 - 0.5f, lightning_num.y / 2 - 0.5f);
        for (int i = 0; i < lightning_num.x; i++)
        {
            for (int j = 0; j < lightning_num.y; j++)
            {
                Vector2 pos = startPos;
                pos.x += cast_dir * lightning_gap.x * (i - mid.x);
                pos.y += cast_dir * lightning_gap.y * (j - mid.y);
                OnEventBornLightning(pos, damage);
            }
            // All lightning_num.y strikes of one column spawn together, then the next column
            // follows 0.15 s later.
            yield return new WaitForSeconds(0.15f);
        }
    }

    protected void OnEventBornLightning(Vector2 pos, int damage)
    {
        GameObject lightning_obj = ddSystem.effectsMgr.getEffectByName(lightning_prefab.name);
        lightning_obj.transform.position = pos;
        lightning_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
        DamageInfo damageInfo = lightning_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
        // Damage is the caster's full attack, unscaled.
        damageInfo.damage = damage;
        damageInfo.tag = "mDamage_collider";
    }
}
