using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Arena mode where every hero fights in a special status, drawn by the master at the start of
    /// the match and sent to everyone (RpcPVPSpecialSetStatusType): as a werewolf (Wolf), which
    /// then lasts the whole match. Scored by the last hero standing.
    /// </summary>
    public class PVPSpecialStatusMode : PVPMode
    {
        public enum StatusType
        {
            None,
            Wolf,
        }

        private StatusType status_type = StatusType.None;

        public StatusType GetStatusType()
        {
            return status_type;
        }

        public override void StartGameMode()
        {
            base.StartGameMode();
            if (PhotonNetwork.isMasterClient)
            {
                int type = Random.Range((int)StatusType.Wolf, (int)StatusType.Wolf + 1);
                SetStatusType(type);
                ddSystem.photonView.RPC("RpcPVPSpecialSetStatusType", PhotonTargets.Others, type);
            }
        }

        public void SetStatusType(int type)
        {
            status_type = (StatusType)type;
            if (status_type != StatusType.Wolf)
            {
                return;
            }
            foreach (Hero hero in ddSystem.heros)
            {
                if (hero != null && hero.IsOwner && !hero.isBecomeWolf())
                {
                    hero.becomeWerewolf();
                }
            }
        }

        protected override bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!base.HeroBeKiller(dead_info) || !PhotonNetwork.isMasterClient)
            {
                return false;
            }
            Hero survivor = null;
            int n = 0;
            foreach (Hero hero in ddSystem.heros)
            {
                if (!hero.IsDie)
                {
                    n++;
                    survivor = hero;
                }
            }
            if (n == 1)
            {
                SetTeamScore(survivor.MyTeamType, 1);
                ddSystem.photonView.RPC("RpcPVPSetTeamScore", PhotonTargets.Others, (int)survivor.MyTeamType, 1);
                GameOver();
            }
            return true;
        }
    }
}
