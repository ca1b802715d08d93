using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Arena mode scored by kills: each hero killed by another gives the killer's team a point;
    /// the master counts and tells the others (RpcPVPKiller_AddKillerNum). The match ends on time.
    /// </summary>
    public class PVPKillMode : PVPMode
    {
        private Dictionary<string, int> killer_num = new Dictionary<string, int>();

        protected override void InitModePara()
        {
            base.InitModePara();
            killer_num.Clear();
        }

        protected override bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!base.HeroBeKiller(dead_info))
            {
                return false;
            }
            if (!PhotonNetwork.isMasterClient || dead_info.killer == null)
            {
                return false;
            }
            Hero killer = dead_info.killer.GetComponent<Hero>();
            if (killer == null || killer.transform == dead_info.theDead)
            {
                return false;
            }
            int num;
            killer_num.TryGetValue(killer.name, out num);
            num++;
            AddKillerNum(killer.MyTeamType, killer.name, num);
            ddSystem.photonView.RPC("RpcPVPKiller_AddKillerNum", PhotonTargets.Others, killer.MyTeamType, killer.name, num);
            return true;
        }

        /// <summary>
        /// The killer now has kill_num kills; the team's score follows.
        /// </summary>
        public void AddKillerNum(Creature.TeamType team_type, string killer_name, int kill_num)
        {
            int old_num;
            killer_num.TryGetValue(killer_name, out old_num);
            killer_num[killer_name] = kill_num;
            SetTeamScore(team_type, kill_num - old_num);
        }

        public int GetKillerNum(string killer_name)
        {
            int num;
            killer_num.TryGetValue(killer_name, out num);
            return num;
        }
    }
}
