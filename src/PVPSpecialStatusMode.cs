using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Arena mode where a special status, drawn by the master at the start of the match and sent
    /// to everyone (RpcPVPSpecialSetStatusType), holds for every hero; scored by the last hero
    /// standing.
    /// </summary>
    public class PVPSpecialStatusMode : PVPMode
    {
        /// <summary>
        /// The statuses a match may draw: the debuffs a hero can carry.
        /// </summary>
        public Debuff.DebuffType[] status_list = { Debuff.DebuffType.Burned, Debuff.DebuffType.Freezing, Debuff.DebuffType.Poisoned, Debuff.DebuffType.Electrical, Debuff.DebuffType.Confused, Debuff.DebuffType.Slippery };

        public int status_damage = 1;
        public float status_duration = 99999f;
        public float status_interval = 3f;

        public int StatusType { get; private set; }

        public override void StartGameMode()
        {
            base.StartGameMode();
            if (PhotonNetwork.isMasterClient && status_list.Length > 0)
            {
                int status_type = (int)status_list[Random.Range(0, status_list.Length)];
                SetStatusType(status_type);
                ddSystem.photonView.RPC("RpcPVPSpecialSetStatusType", PhotonTargets.Others, status_type);
            }
        }

        public void SetStatusType(int status_type)
        {
            StatusType = status_type;
            foreach (Hero hero in ddSystem.heros)
            {
                if (hero != null && hero.IsOwner)
                {
                    hero.GetDebuff((Debuff.DebuffType)status_type, status_damage, status_duration, status_interval);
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
