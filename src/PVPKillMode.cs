using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Arena mode scored by kills: when a hero kills another hero, the master tells every client
    /// (DDSystem.RpcPVPKiller_AddKillerNum), and the killer's team scores one point a kill.
    /// </summary>
    public class PVPKillMode : PVPMode
    {
        protected override bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!base.HeroBeKiller(dead_info))
            {
                return false;
            }
            if (!PhotonNetwork.isMasterClient)
            {
                return false;
            }
            if (dead_info.killer == null)
            {
                return false;
            }
            Hero killer = dead_info.killer.GetComponent<Hero>();
            if (killer == null || killer.transform == dead_info.theDead)
            {
                return false;
            }
            ddSystem.photonView.RPC("RpcPVPKiller_AddKillerNum", PhotonTargets.All, killer.MyTeamType, killer.name, 1);
            return true;
        }

        public void AddKillerNum(Creature.TeamType team_type, string killer_name, int kill_num)
        {
            SetTeamScore(team_type, kill_num);
        }
    }
}
