/*
 * Sends waves of bone spikes creeping forward from where the caster stood. Start captures the
 * caster's position and facing once and starts a coroutine. After each barrageInterval the
 * coroutine spawns two spikes on odd waves and three on even waves, each wave barrageDistance
 * further out, then restarts itself until barrageWaves is reached. Every spike gets the damage
 * computed in InitExtraObj from the caster's attack, plus this object's tag, team and owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using Solvenex;

public class Skill_CreepingBarrage : ExtraObjInNet
{
    public float attackFactor = 1.2f; //参考攻击力系数

    public GameObject barragePrefab; //骨刺预制体
    
    public float barrageInterval = 0.8f; //逐波骨刺产生间隔
    public float barrageRange = 3f; //首波骨刺与创建位置距离
    public float barrageDistance = 2f; //两波骨刺间距
    public int barrageWaves = 4; //总波数

    private int curWave = 1; //当前波次
    private float curBarrageDis = 0; //当前骨刺范围，即前一波骨刺距离

    private Vector2 startPosition = Vector2.zero;
    private int dir = 1;
    
    private int atkDamage = 0;

    protected override void Start()
    {
        base.Start();

        // Captured once, so later spikes do not follow the caster as it moves.
        startPosition = OwnerHero.transform.position;
        dir = OwnerHero.getDir();
        BornBarrage();

        // With 4 waves 0.8 apart, the last wave lands about 3.2 seconds in; this timer runs one
        // interval past the last wave.
        destroy_timer = barrageInterval * (barrageWaves + 1);
    }

    protected override void InitExtraObj()
    {
        base.InitExtraObj();

        Creature caster = owner_net.GetComponent<Creature>();
        // Attack 50 with the default factor 1.2 gives 60 after truncation.
        atkDamage = (int)(caster.propertiesInspector.attack * attackFactor);
    }

    private void BornBarrage()
    {
        curBarrageDis = 0;
        curWave = 1;
        StartCoroutine(IEBornBarrage());
    }

    private IEnumerator IEBornBarrage()
    {
        //stop
        if(curWave > barrageWaves)
            yield break;
        
        //wait for next wave
        yield return new WaitForSeconds(barrageInterval);
        
        //odd wave 
        if (curWave%2 == 1)
        {
            GameObject progenitor = Instantiate(barragePrefab,
                ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            GameObject progenitor2 = Instantiate(barragePrefab,
                ddSystem.stageCtrl.cur_stage.temp_objs_layer);

            // dir scales the whole vector, so facing -1 also flips the vertical offset: from start
            // (0, 0) with the default range, the first wave sits at (-3, -0.8) and (-3, 0.8).
            progenitor.transform.position = startPosition + dir *
                new Vector2(barrageRange + curBarrageDis, 0.8f); //骨刺向上偏移0.8
            progenitor2.transform.position = startPosition + dir *
                new Vector2(barrageRange + curBarrageDis, -0.8f); //骨刺向下偏移0.8
            
            SetBarrageInfoAndDo(progenitor);
            SetBarrageInfoAndDo(progenitor2);
        }
        //even wave
        else
        {
            GameObject progenitor = Instantiate(barragePrefab,
                ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            GameObject progenitor2 = Instantiate(barragePrefab,
                ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            GameObject progenitor3 = Instantiate(barragePrefab,
                ddSystem.stageCtrl.cur_stage.temp_objs_layer);

            progenitor.transform.position = startPosition + dir *
                new Vector2(barrageRange + curBarrageDis, 1.6f); //骨刺向上偏移1.6
            progenitor2.transform.position = startPosition + dir *
                new Vector2(barrageRange + curBarrageDis, 0f); //骨刺不偏移
            progenitor3.transform.position = startPosition + dir *
                new Vector2(barrageRange + curBarrageDis, -1.6f); //骨刺向下偏移1.6
            
            SetBarrageInfoAndDo(progenitor);
            SetBarrageInfoAndDo(progenitor2);
            SetBarrageInfoAndDo(progenitor3);
        }

        // With default values the waves stand at distances 3, 5, 7 and 9 from the start.
        curBarrageDis += barrageDistance; //更新骨刺范围（前一波影响骨刺范围）
        curWave++; //更新波次（影响偏移数）
        StartCoroutine(IEBornBarrage());
    }

    private void SetBarrageInfoAndDo(GameObject barrage)
    {
        // A HugeAxeTrap on the prefab gets the same damage when present.
        HugeAxeTrap trap = barrage.GetComponent<HugeAxeTrap>();
        if (trap != null)
        {
            trap.damage = atkDamage;
        }

        DamageInfo hitDamageInfo = barrage.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
        hitDamageInfo.damage = atkDamage;
        hitDamageInfo.tag = damageInfo.tag;
        hitDamageInfo.attacker_team_type = team_type;

        //骨刺此时不会继承种子尚未生成的父对象owner_net
        barrage.SendMessage("MsgSetupOwner", ownerNetId, SendMessageOptions.DontRequireReceiver);
        barrage.SendMessage("MsgSetupOwnerTeamType",
            team_type, SendMessageOptions.DontRequireReceiver);

        // activate is played only when the base layer has that state; the prefab must carry an
        // Animator.
        Animator animator = barrage.GetComponent<Animator>();
        if (animator.HasState(0, Animator.StringToHash("Base Layer.activate")))
        {
            animator.Play("activate");
        }
    }
}
