/*
 * Lazily created singleton holding whether DLC can be played, first read from the lobby
 * controller. A DLC stage is unlocked by this local flag in single player and by the network
 * lobby's flag otherwise; every other stage type is always unlocked.
 */
using UnityEngine;

namespace Solvenex
{
    public class ContentUnlockCtrl
    {
        private static ContentUnlockCtrl m_intance;

        public static ContentUnlockCtrl Instance
        {
            get
            {
                if (m_intance == null)
                {
                    m_intance = new ContentUnlockCtrl();
                    // Seeded once on first access; later changes come only through
                    // UnlockDLCContent.
                    m_intance.Reset();
                }
                return m_intance;
            }
        }

        public bool isCanPlayDLC { get; protected set; }

        void Reset()
        {
            isCanPlayDLC = NetworkMgr.gameLobbyCtrl.IsCanPlayDLC;
        }

        public void UnlockDLCContent(bool isUnlock)
        {
            isCanPlayDLC = isUnlock;
        }

        public bool IsUnlockStageLevel_InNet(StageType type)
        {
            bool isUnlock = true;
            // Any stage type other than DLC returns true.
            if (type == StageType.DLC)
            {
                if (GameSettingMgr.singleton.gameType == GameType.SinglePlayer)
                {
                    isUnlock = isCanPlayDLC;
                }
                else
                {
                    isUnlock = NetworkMgr.punGameLobbyCtrl.canPlay_dlc;
                }
            }
            return isUnlock;
        }
    }
}
