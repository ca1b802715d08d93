/*
 * A talent that sends its hero berserk when health falls below 40%, at most once between re-arms.
 * TakeEffect binds the hero and arms the trigger. Update watches the health ratio and counts the
 * buff down. GoBallistic applies the speed and damage multipliers, and StopEffect undoes them.
 * Stage changes, heard through the subscription made in Start, re-arm the trigger; on boss stages
 * this waits for the boss stage controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
  public class BerserkerGenius : Genius, Observer
  {
    Hero owner = null;
    DDSystem ddSystem = null;
    /// <summary>
    /// Set by TakeEffect and by stage changes, and cleared when berserk starts, so health dropping
    /// again does nothing until the next re-arm.
    /// </summary>
    bool isCanTrigger = false;
    public float damage_factor = 1.25f;
    public float speedAdd_factor = 1.25f;
    float timer = -1;
    public List<int> duration_list;
    public GameObject inspire_effect_prefab = null;
    bool isShowEffect = false;
    float berserker_effect_timer = 0;
    GameObject effect_obj = null;

    // Use this for initialization
    protected override void Start()
    {
      base.Start();
      ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      EffectiveStageChangeSub.GetInstance().addObserver(this);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    public override void TakeEffect(Hero h)
    {
      base.TakeEffect(h);
      owner = h;
      timer = 0;
      isShowEffect = false;
      isCanTrigger = true;
    }

    float delayTriggerTimer;
    bool isBerserker;
    // Update is called once per frame
    protected override void Update()
    {
      if (owner == null) return;
      // While this timer is positive it counts up and Update does nothing else; once past 2
      // seconds it becomes -1 and normal updates resume.
      if(delayTriggerTimer > 0)
      {
        delayTriggerTimer += Time.deltaTime;
        if(delayTriggerTimer > 2f)delayTriggerTimer = -1;
        return;
      }
      base.Update();

      if (isBerserker)
      {
        if (!owner.IsAlive)
        {
          timer = 0;
          StopEffect();
        }
      }

      // The float casts keep the ratio fractional: 30 of 100 HP gives 0.3, which is under the 0.4
      // threshold.
      float hp = (float)owner.propertiesInspector.CurrentHp / (float)owner.propertiesInspector.maxHp;
      if (isCanTrigger && hp < 0.4f)
      {
        isCanTrigger = false;
        isShowEffect = true;
        // A running buff is only extended to a full duration, because calling GoBallistic again
        // would multiply the factors a second time.
        if (timer > 0)
        {
          timer = duration_list[Level - 1];
        }
        else
        {
          GoBallistic();
        }
      }

      if (isShowEffect)
      {
        berserker_effect_timer -= Time.deltaTime;
        // While shown, the buff visual is fetched again every 0.8 seconds, placed under the
        // noumenon child and turned to the hero's direction.
        if (berserker_effect_timer < 0)
        {
          berserker_effect_timer = 0.8f;
          GameObject l_effect_obj = ddSystem.effectsMgr.getEffectByName("getBerserkerBuff");
          if (l_effect_obj != null)
          {
            Transform l_noumenon = owner.transform.Find("noumenon");
            l_effect_obj.transform.parent = l_noumenon;
            l_effect_obj.transform.localPosition = new Vector3(-l_noumenon.transform.localPosition.x, -owner.BodyHeight, 0);
            l_effect_obj.GetComponent<Entity>().changeDir(owner.getDir());
          }
        }
      }

      if (timer > 0)
      {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
          StopEffect();
        }
      }
    }

    public void onNotify(ObEvent obEvent)
    {
      switch (obEvent.type)
      {
        case ObEventType.EffectiveStageChange:
     
          Debug.LogWarning("BerserkerGenius onNotify");
          if (owner == null) return;
          // On stages whose name contains "boss", re-arming waits for DelayTrigger; elsewhere it
          // happens at once.
          if (ddSystem.profileMgr.profileHolder.curStage.Contains("boss"))
          {
            StartCoroutine(DelayTrigger());
          }
          else
          {
            isCanTrigger = true;
          }
          break;
      }
    }

    IEnumerator DelayTrigger()
    {
      // After half a second this polls each frame until BossStageCtrl reports IsEndPainting; if no
      // such object exists, the trigger is re-armed without waiting.
      yield return new WaitForSeconds(0.5f);
      GameObject stage_obj = GameObject.Find("BossStageCtrl");
      if(stage_obj != null)
      {
        BossStageCtrl bossStageCtrl = stage_obj.GetComponent<BossStageCtrl>();
        while (true)
        {
          if (bossStageCtrl.IsEndPainting)
          {
            isCanTrigger = true;
            break;
          }
          yield return new WaitForEndOfFrame();
        }
      }
      else
      {
        isCanTrigger = true;
      }
    }

    void OnDestroy()
    {
      ClearSelfFromSub();
    }

    public void ClearSelfFromSub()
    {
      EffectiveStageChangeSub.GetInstance().removeObserver(this);
    }

    void GoBallistic()
    {
      isBerserker = true;
      // Animation speed changes only when the owner flag is set, but movement and damage always
      // change; with 1.25, movement gains 0.25 and damage is multiplied by 1.25.
      if(owner.IsOwner)owner.multiplyAnimSpeedFactor(speedAdd_factor);
      owner.moveSpeed_factor += speedAdd_factor - 1f;
      owner.attack_damage_factor *= damage_factor;
      // Durations are indexed by Level - 1, so duration_list needs one entry for each level from 1
      // up to the cap.
      timer = duration_list[Level - 1];

      GameObject l_effect_obj = ddSystem.effectsMgr.getEffectByName("getBerserkerBuff");
      Transform l_noumenon = owner.transform.Find("noumenon");
      l_effect_obj.transform.parent = l_noumenon;
      l_effect_obj.transform.localPosition = new Vector3(-l_noumenon.transform.localPosition.x, -owner.BodyHeight, 0);
      l_effect_obj.GetComponent<Entity>().changeDir(owner.getDir());

      effect_obj = GameObject.Instantiate(inspire_effect_prefab) as GameObject;
      effect_obj.transform.name = inspire_effect_prefab.transform.name;
      effect_obj.transform.parent = owner.tip;
      effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.1f);
      effect_obj.transform.localScale = new Vector3(1.4f, 1.4f, 1);
      effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;
    }

    void StopEffect()
    {
      // The guard keeps the factors from being undone twice, since both the death check and the
      // countdown reach here.
      if (!isBerserker)return;
      isBerserker = false;
      // Each change from GoBallistic is inverted in turn, and the inspire effect is destroyed only
      // when both it and the tip still exist.
      if (owner.IsOwner)owner.multiplyAnimSpeedFactor(1/speedAdd_factor);
      isShowEffect = false;
      owner.moveSpeed_factor -= speedAdd_factor - 1f;
      owner.attack_damage_factor /= damage_factor;
      if (owner.tip != null && effect_obj != null)
      {
        UnityEngine.GameObject.Destroy(effect_obj);
      }
    }

    public override string Intro {
      get {
        // Level 0 shows a current duration of 0. The described duration is the next level's entry,
        // or the last one at the cap, where the second line is dropped.
        int current_duration = Level == 0 ? 0 : duration_list[Level - 1];
        int describe_duration = Level >= MaxLevel ? duration_list[MaxLevel - 1] : duration_list[Level];
        string l_intro = string.Format(base.Intro, 
                                       describe_duration, 
                                       current_duration);
        if(Level >= MaxLevel)
        {
          string[] l_str = l_intro.Split('\n');
          l_intro = string.Empty;
          for(int i = 0;i < l_str.Length;++i)
          {
            if(i == 1)
            {
              continue;
            }
            l_intro += l_str[i] + "\n";
          }
        }
        return l_intro;
      }
    }
  }
}
