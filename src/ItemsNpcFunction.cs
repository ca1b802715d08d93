/*
 * Hides part of an item NPC's chests, and either the NPC or a tips object, once other code sets
 * m_showChest_num, and grants an achievement at the first meeting. Update polls for that value and
 * runs Init once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Solvenex {
    public class ItemsNpcFunction : SpecialNpcFunction {
        public List<Chest> m_chestList;
        [NonSerialized]
        public int m_showChest_num = -1;

        bool isInit = false;
        public GameObject tips_npc;

        public override void Start() {
            base.Start();
        }

        protected override  void Update() {
            base.Update();
            if (!isInit && m_showChest_num != -1) {
                isInit = true;
                Init();
            }
        }

        void Init() {
            // Counts above the list size are clamped. With 5 chests and a count of 2, chests 2 to
            // 4 are moved to local (300, 300) and only the first two stay. A count of 0 moves
            // every chest and the NPC itself.
            if (m_showChest_num > m_chestList.Count) {
                m_showChest_num = m_chestList.Count;
            }
            if (m_showChest_num == 0) {
                for (int i = 0; i < m_chestList.Count; i++) {
                    if (m_chestList[i] != null) {
                        m_chestList[i].transform.localPosition = new Vector3(300f, 300f);
                    }
                }
                if (npc != null) {
                    npc.transform.localPosition = new Vector3(300f, 300f);
                }
            } else {
                for (int i = m_showChest_num; i < m_chestList.Count; i++) {
                    m_chestList[i].transform.localPosition = new Vector3(300f, 300f);
                }
                if (tips_npc != null) {
                    tips_npc.transform.localPosition = new Vector3(300f, 300f);
                }
            }
        }

        public override bool Talking(bool isNeedTurn = false) {
            // Stops when the base class reports it handled the talk; otherwise falls back to plain
            // talk and the talking animation.
            if (base.Talking(isNeedTurn)) {
                return true;
            }
            npc.Talking(isNeedTurn);
            npcAnim.talking();
            return true;
        }

        public override void FirstMeetting() {
            base.FirstMeetting();
            ddSystem.achievementMgr.GainAchievement(AchievementType.Thief_s_Gratitude);
        }

        protected override void EndFirstMeeting() {
            base.EndFirstMeeting();
        }
    }
}
