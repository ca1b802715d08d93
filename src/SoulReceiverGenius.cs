/*
 * Genius that scales the souls a killed boss drops. On Start it finds the "system" object and
 * subscribes to boss-killed events; on each event the master client, if this instance is in the
 * game data manager's synced genius list, rewrites the monster's small and big soul counts by the
 * current level's percentage. Intro fills the description with next and current percentages, and
 * the second game round raises MaxLevel to 7.
 */
using System.Collections.Generic;
using static Solvenex.GameDataPersistance;
using UnityEngine;
namespace Solvenex
{
    /**
 * 灵魂收藏家
 * 
 * 击杀Boss时按百分比增加掉落的灵魂
 * */
    public class SoulReceiverGenius : Genius, Observer
    {
        public List<int> add_soul_percent;
        private DDSystem ddSystem;

        protected override void Start()
        {
            base.Start();

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            BossKilledSub.GetInstance().addObserver(this);
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect()
        {
            base.TakeEffect();
        }

        public override string Intro
        {
            get
            {
                // Current-level percentage, or 0 before the first level.
                int leveladdsoul = Level == 0 ? 0 : add_soul_percent[Level - 1];
                // Next-level percentage; once maxed it repeats the last entry, so the table needs
                // at least MaxLevel entries.
                int LevelAddsoul = Level >= MaxLevel ? add_soul_percent[MaxLevel - 1] : add_soul_percent[Level];
                // The base text's {0} receives the next-level value and {1} the current one.
                string _intro = string.Format(base.Intro, LevelAddsoul, leveladdsoul);

                // At max level there is no next step, so the description's second line is dropped;
                // every kept line gets a trailing newline.
                if (Level >= MaxLevel)
                {
                    string[] _temp = _intro.Split('\n');
                    _intro = string.Empty;
                    for (int i = 0; i < _temp.Length; ++i)
                    {
                        if (i == 1)
                        {
                            continue;
                        }

                        _intro += (_temp[i] + "\n");
                    }
                }

                return _intro;
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.BossKilled:
                    // Only the master client changes drop counts.
                    if (!PhotonNetwork.isMasterClient)
                    {
                        return;
                    }
                    List<Genius> last = ddSystem.gameDataMgr.GetSyncGeniuList();
                    foreach (Genius l in last)
                    {
                        // The event is applied only when this very object is in the synced list.
                        if (l == this)
                        {
                            Monster monster = (Monster)obEvent.obj;
                            if(monster != null)
                            {
                                // A big soul counts as ten small ones: 3 small and 2 big give 23;
                                // at 50 percent that is 34.5, truncated to 34, stored as 4 small
                                // and 3 big.
                                int current_soul_num = monster.m_dropSoulNum + monster.m_dropBigSoulNum * 10;
                                int new_soul_num = (int)(current_soul_num * (add_soul_percent[Level - 1] + 100) / 100f);
                                monster.m_dropSoulNum = new_soul_num % 10;
                                monster.m_dropBigSoulNum = new_soul_num / 10;
                                UnityEngine.Debug.LogWarning("SoulReceiverGenius " + " current_soul_num : " + current_soul_num + " ,new_soul_num ；  " + new_soul_num);
                            }
                        }
                    }
                    break;
            }
        }
        public override void GameRoundUp(int gameRound)
        {
            base.GameRoundUp(gameRound);
            // From the second round on the level cap rises to 7, so add_soul_percent needs seven
            // entries for Intro and onNotify.
            if (gameRound >= 2)
            {
                MaxLevel = 7;
            }
        }
        void OnDestroy()
        {
            ClearSelfFromSub();
        }
        public void ClearSelfFromSub()
        {
            BossKilledSub.GetInstance().removeObserver(this);
        }
    }
}
