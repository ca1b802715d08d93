/*
 * Talent that may heal its hero when enemies die. After TakeEffect subscribes it to boss and enemy
 * kill events, each qualifying kill rolls a chance of recover_prob[Level - 1] percent and heals
 * recover_hp_percent of max HP. From game round 2 its cap rises to 7 levels.
 */
using Photon;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class LifeStealGenius : Genius, Observer
    {
        public List<int> recover_prob;
        public int recover_hp_percent = 1;

        private Hero owner;

        protected override void Start()
        {
            base.Start();
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);
            owner = h;
            // Subscribing happens here, not in Start; OnDestroy removes the talent from both
            // subjects.
            BossKilledSub.GetInstance().addObserver(this);
            EnemyKilledSub.getSingleton().addObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType t = obEvent.type;

            switch (t)
            {
                // Boss kills count whoever made the kill.
                case ObEventType.BossKilled:
                    if (owner == null)
                    {
                        return;
                    }
                    MonsterDead();
                    break;
                case ObEventType.MonsterKilled:
                    if (obEvent.obj == null)
                    {
                        return;
                    }
                    MonsterValue monsterDeadValue = (MonsterValue)obEvent.obj;
                    if (owner == null)
                    {
                        return;
                    }

                    // Ordinary kills count only when the attacker name matches the hero object's
                    // name.
                    if (monsterDeadValue != null && monsterDeadValue.attaker_name != owner.name)
                    {
                        return;
                    }
                    MonsterDead();
                    break;
            }
        }

        public override string Intro
        {
            get
            {
                int curHurt = Level == 0 ? 0 : recover_prob[Level - 1];
                // {0} is the next chance and {1} the current one; at the cap the next value
                // repeats the last entry.
                int nextHurt = Level >= MaxLevel ? recover_prob[MaxLevel - 1] : recover_prob[Level];
                string content = string.Format(base.Intro, nextHurt, curHurt);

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

        void MonsterDead()
        {
            if (owner == null)
            {
                return;
            }
            // Heals run only on the client that owns the hero, and only while the hero is alive.
            if (!owner.IsOwner)
            {
                return;
            }

            if (!owner.IsAlive)
            {
                return;
            }

            // Range(0, 100) yields 0 to 99, so a prob of 20 succeeds on 20 of 100 rolls. With the
            // default 1 percent, 250 max HP heals 2 (2.5 truncated).
            int level = UnityEngine.Random.Range(0, 100);
            if (level < recover_prob[Level - 1])
            {
                int recover_hp = (int)(owner.propertiesInspector.maxHp * recover_hp_percent / 100.0f);
                
                owner.RecoverHp(recover_hp);
            }
        }

        public override void GameRoundUp(int gameRound)
        {
            base.GameRoundUp(gameRound);
            if (gameRound >= 2)
            {
                // From round 2 the cap becomes 7, and GetGeniusInfo saves that raised cap.
                MaxLevel = 7;
            }
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            EnemyKilledSub.getSingleton().removeObserver(this);
            BossKilledSub.GetInstance().removeObserver(this);
        }
    }
}
