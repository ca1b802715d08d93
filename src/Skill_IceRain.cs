/*
 * Fires bullet_count ice bullets from the owner hero's Extra_DamageObject, one every
 * bullet_interval seconds, after switching that component's projectile prefab to ice_bullet. Init
 * does nothing beyond starting the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 技能【年年】冰雨
/// </summary>
public class Skill_IceRain : Solvenex.ExtraObjInNet
{

    /// <summary>
    /// 冰雨弹道预制体
    /// </summary>
    public GameObject ice_bullet;


    /// <summary>
    /// 释放冰雨的数量
    /// </summary>
    public int bullet_count;


    /// <summary>
    /// 发射技能的间隔
    /// </summary>
    public float bullet_interval;




    Solvenex.Extra_DamageObject extra_damage_obj;



    protected override void InitExtraObj()
    {
        base.InitExtraObj();

        this.extra_damage_obj = this.OwnerHero.GetComponent<Solvenex.Extra_DamageObject>();

        StartCoroutine(this.CastIceRain_Process());
    }



    /// <summary>
    /// 持续释放冰雨协同程序
    /// </summary>
    IEnumerator CastIceRain_Process()
    {
        // One wait object is reused, and the first bullet fires immediately, so 5 bullets at 0.3 s
        // span 1.2 s.
        var wait = new WaitForSeconds(this.bullet_interval);
        extra_damage_obj.extra_damageObject = ice_bullet;        //设置发射的弹道预制体
        for (int i = 0; i < this.bullet_count; ++i)
        {
            extra_damage_obj.bornExtraDamageObj(Solvenex.Creature.CreatureType.Player);
            yield return wait;
        }
    }

}
