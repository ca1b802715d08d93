/*
 * Controls a guard NPC that is kept only within a range of game rounds. At each hero's first
 * meeting it heals that hero to half health and asks the master client to drop items. Heroes
 * already met are kept in talk_hero_list and as a bitmask in the profile under this object's name.
 * Bit i stands for ddSystem.heros[i] when read back and for PlayerIndex when written. After a
 * first meeting, the meeting is re-armed until as many heroes have met as there are players.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex {
    public class GuardNpcFunction : SpecialNpcFunction {

        List<Hero> talk_hero_list;

        /// <summary>
        /// Bitmask of met heroes that is saved to the profile. It stays 0 unless a profile is
        /// loaded.
        /// </summary>
        int hero_data;

        //掉落幸运药剂的数量
        public int supply_num = 5;
        //掉落增益道具的数量
        public int act_props_num = 2;
        //掉落增益道具的百分比
        public int drop_act_props_percent = 60;

        public int showMinGameRound = 2;
        public int showMaxGameRound = 2;

        #region override_methods

        public override void Start() {
            base.Start();
            talk_hero_list = new List<Hero>();

            if (GameSettingMgr.singleton.isLoadProfile) {
                int heroState = ddSystem.profileMgr.profileHolder.GetCurStageNPCState(transform.name);

                for (int i = 0; i < ddSystem.heros.Count; i++) {
                    Hero hero = ddSystem.heros[i];
                    // Bit i selects hero i. A stored state of 5 (binary 101) adds heroes 0 and 2.
                    int res = (int)Mathf.Pow(2f, (float)i);
                    if ((heroState & res) > 0) {
                        talk_hero_list.Add(hero);
                    }
                }

                hero_data = heroState;
            }

            int _gameRound = ddSystem.gameDataMgr.GetGameRound();
            // Kept when showMinGameRound <= round <= showMaxGameRound, with -1 meaning no upper
            // limit. With the defaults 2 and 2, only round 2 keeps the NPC.
            if (_gameRound >= showMinGameRound) {
                if (showMaxGameRound == -1 || _gameRound <= showMaxGameRound) {
                    // 这个NPC就可以出现
                } else {
                    npc.DestorySelf();
                }
            } else {
                npc.DestorySelf();
            }
        }

        protected override void EndFirstMeeting() {
            base.EndFirstMeeting();
            // Raises HP to half of maxHp but never lowers it. With maxHp 100 and CurrentHp 30, the
            // target is 50 and 20 is added; at 60 nothing changes.
            int target_hp = (int)(0.5f * focus_hero.propertiesInspector.maxHp);
            int currentHp = focus_hero.propertiesInspector.CurrentHp;
            if (target_hp > currentHp) {
                int addhp = target_hp - currentHp;
                focus_hero.propertiesInspector.CurrentHp += addhp;
            }

            BornPotion();

            int res = (int)Mathf.Pow(2f, (float)focus_hero.PlayerIndex);
            hero_data += res;
            ddSystem.profileMgr.profileHolder.SetCurStageNPC(transform.name, hero_data);

            talk_hero_list.Add(focus_hero);
            // Re-arms the first meeting while fewer heroes than player_num have met, so each hero
            // goes through it.
            if (talk_hero_list.Count < GameSettingMgr.singleton.player_num) {
                m_isMeet = false;
                ResetFirstMeet();
            }
        }

        void BornPotion() {
            photonView.RPC("RpcGetPrepareData", PhotonTargets.MasterClient);
        }

        [PunRPC]
        public void RpcGetPrepareData() {
            // Only the master client spawns drops. It always drops supply_num supplies, then makes
            // act_props_num rolls of Random.Range(0, 100), which yields 0 to 99. Each roll
            // therefore succeeds drop_act_props_percent percent of the time, which is 60 by
            // default.
            if (PhotonNetwork.isMasterClient) {
                for (int i = 0; i < supply_num; i++) {
                    ddSystem.itemDropSys.supply_dropSys.GetSupply(transform.position);
                }

                for (int i = 0; i < act_props_num; i++) {
                    int rd = UnityEngine.Random.Range(0, 100);
                    if (rd < drop_act_props_percent) {
                        ddSystem.itemDropSys.props_dropSys.GetActProps(transform.position);
                    }
                }
            }
        }

        public override bool Talking(bool isNeedTurn = false) {
            // Any hero once m_isMeet is set, or a hero already in the list, gets ordinary talk.
            // Others go through the base class path.
            if (m_isMeet || talk_hero_list.Contains(focus_hero)) {
                npc.Talking(isNeedTurn);
                npcAnim.talking();
                HideTips();
            } else {
                return base.Talking(isNeedTurn);
            }
            return true;
        }
        #endregion
    }
}
