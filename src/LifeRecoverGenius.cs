/*
 * Talent that heals its hero over time after a drop to low health. When armed and health falls
 * below 30 percent, it disarms, heals at once, and then heals about once a second for
 * duration_list[Level - 1] seconds. TakeEffect sets the hero and arms the talent, and an
 * EffectiveStageChange event re-arms it, so it fires at most once per arming. Each heal adds
 * recover_hp_percent of max HP, shows the number and attaches a supply effect to the hero.
 */
using Photon;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class LifeRecoverGenius : Genius, Observer
    {
        private Hero owner;
        public int recover_hp_percent = 5;

        public List<int> duration_list;

        private DDSystem ddSystem;

        /// <summary>
        /// 倒计时
        /// </summary>
        private float timer;

        /// <summary>
        /// Set by TakeEffect and by EffectiveStageChange, cleared when the heal triggers.
        /// </summary>
        private bool isCanTrigger;

        /// <summary>
        /// Counts down the one second between heals while timer runs.
        /// </summary>
        private float interval_timer;

        /// <summary>
        /// 延迟触发计时器
        /// </summary>
        private float delayTriggerTimer;

        protected override void Start()
        {
            base.Start();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            EffectiveStageChangeSub.GetInstance().addObserver(this);
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);
            owner = h;
            timer = 0;
            isCanTrigger = true;
        }

        protected override void Update()
        {
            if (owner == null)
            {
                return;
            }

            // While positive it counts up and blocks the rest of Update; once past 2 seconds it is
            // set to -1, which ends the wait.
            if (delayTriggerTimer > 0)
            {
                delayTriggerTimer += Time.deltaTime;

                if (delayTriggerTimer > 2.0f)
                {
                    delayTriggerTimer = -1;
                }
                return;
            }

            // Death cancels a running heal but leaves isCanTrigger as it was.
            if (!owner.IsAlive)
            {
                timer = 0;
                return;
            }

            base.Update();

            float curHp = (float)owner.propertiesInspector.CurrentHp / (float)owner.propertiesInspector.maxHp;
            if (isCanTrigger)
            {
                if (curHp < 0.3f)
                {
                    isCanTrigger = false;
                    timer = duration_list[Level - 1];//此时倒计时开始

                    // The first heal happens here, and the next one a second later through
                    // interval_timer.
                    interval_timer = 1;
                    Healing();
                }
            }

            if (timer > 0)
            {
                timer -= Time.deltaTime;

                interval_timer -= Time.deltaTime;

                if(interval_timer <= 0)
                {
                    interval_timer = 1;
                    Healing();
                }
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType t = obEvent.type;

            switch (t)
            {

                case ObEventType.EffectiveStageChange:
                    if (owner == null)
                    {
                        return;
                    }
                    isCanTrigger = true;
                    break;
            }
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver(this);
        }

        /// <summary>
        /// 回血
        /// </summary>
        private void Healing()
        {
            // Floors the heal: 5 percent of 230 max HP is 11.5, giving 11.
            int recover_num = Mathf.FloorToInt(recover_hp_percent / 100.0f * owner.propertiesInspector.maxHp);
            owner.propertiesInspector.CurrentHp += recover_num;

            owner.DamageValueShow(recover_num);

            GameObject effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
            if (effect != null)
            {
                // The effect is parented to the hero's noumenon child, offset by minus that
                // child's local x and minus BodyHeight, then turned to face the hero's direction.
                Transform noumenon = owner.transform.Find("noumenon");
                effect.transform.parent = noumenon;
                effect.transform.localPosition = new Vector3(-noumenon.transform.localPosition.x, -owner.BodyHeight, 0);
                effect.GetComponent<Entity>().changeDir(owner.getDir());
            }
        }

        public override string Intro
        {
            get
            {
                int curDuration = Level == 0 ? 0 : duration_list[Level - 1];
                // At the cap the next value repeats the last entry; placeholders are {0} next
                // duration and {1} current duration.
                int nextDuration = Level >= MaxLevel ? duration_list[MaxLevel - 1] : duration_list[Level];

                string content = string.Format(base.Intro, nextDuration, curDuration);

                // At the cap the line at index 1 is removed, as in the other talents' Intro.
                if (Level >= MaxLevel)
                {
                    string[] temps = content.Split('\n');
                    content = string.Empty;

                    for (int i = 0; i < temps.Length; i++)
                    {
                        if (i == 1)
                        {
                            continue;
                        }
                        content += temps[i] + '\n';
                    }
                }

                return content;
            }
        }
    }
}
