namespace Solvenex
{
    /// <summary>
    /// Arena mode in which every hero has a special status for the whole match: as a Wolf a
    /// werewolf does not turn back (CharacterWereWolf). The master picks the status when the match
    /// starts and sends it to every client (DDSystem.RpcPVPSpecialSetStatusType).
    /// </summary>
    public class PVPSpecialStatusMode : PVPKillMode
    {
        public enum StatusType
        {
            Wolf,
        }

        private StatusType status_type = StatusType.Wolf;

        public override void StartGameMode()
        {
            base.StartGameMode();
            if (PhotonNetwork.isMasterClient)
            {
                ddSystem.photonView.RPC("RpcPVPSpecialSetStatusType", PhotonTargets.All, (int)status_type);
            }
        }

        public StatusType GetStatusType()
        {
            return status_type;
        }

        public void SetStatusType(int type)
        {
            status_type = (StatusType)type;
        }
    }
}
