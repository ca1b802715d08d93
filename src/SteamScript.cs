/*
 * Keeps a persistent object that registers Steam callbacks and pauses the game while the Steam
 * overlay is open. Start marks the object to survive scene loads. The first Update calls init,
 * which registers the stats and overlay callbacks and requests the current user stats if
 * SteamManager reports Steam as initialized. Otherwise it logs a warning and never retries.
 * Disabling the component shuts the Steam API down.
 */
using UnityEngine;
using Steamworks;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    [DoNotRenameAttribute]
    public class SteamScript : MonoBehaviour
    {

        /// <summary>
        /// The callback handles are held in fields so the registrations stay referenced for as long
        /// as this component lives.
        /// </summary>
        protected Callback<UserStatsReceived_t> m_UserStatsReceived;
        protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

        // Use this for initialization
        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        #region steam api set

        // Update is called once per frame
        private bool isInit;
        void Update()
        {
            // The isInit flag makes init run once, on the first frame rather than in Start.
            if (!isInit)
            {
                isInit = true;
                init();
            }
        }

        void init()
        {

            if (SteamManager.Initialized)
            {
                m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

                m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
                SteamUserStats.RequestCurrentStats();

            }
            else
            {
                Debug.LogWarning("Steam Mannager is not init");
            }
        }

        void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            Debug.Log("steam user state received call back .  " + pCallback.m_nGameID + "  " + pCallback.m_eResult);
        }

        //when player open/close the steam pannel in game
        void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            // Looks up the system object and its DDSystem on every overlay event. The pause and
            // resume below only happen while input is on the GroundPlayer layer.
            DDSystem system = GameObject.Find("system").GetComponent<DDSystem>();
            //if player is not controlling the ground character . do nothing
            if (InputCtrl.InputLayer.GroundPlayer != system.inputCtrl.inputLayer)
            {
                return;
            }

            // m_bActive equal to 1 means the overlay opened. In either branch, a missing UI_Root,
            // UIMgr or pause menu means nothing is done.
            if (pCallback.m_bActive == 1)//if player active open the steam pannel . then the game will be pause automatic
            {
                GameObject m_ui = GameObject.Find("UI_Root");
                if (null != m_ui)
                {
                    UIMgr uimgr = m_ui.GetComponent<UIMgr>();
                    if (null != uimgr && null != uimgr.pauseMenu)
                    {
                        uimgr.pauseMenu.PauseGame();
                    }
                }
            }
            else
            {
                GameObject m_ui = GameObject.Find("UI_Root");
                if (null != m_ui)
                {
                    UIMgr uimgr = m_ui.GetComponent<UIMgr>();
                    if (null != uimgr && null != uimgr.pauseMenu)
                    {
                        uimgr.pauseMenu.ResumeGame();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// This runs on disable, so turning off the component or its object, and not only quitting,
        /// shuts the Steam API down.
        /// </summary>
        private void OnDisable()
        {
            ShutDownSteamAPI();
        }

        public void ShutDownSteamAPI()
        {
            SteamAPI.Shutdown();
            Debug.Log("shut down steam api");
        }
    }
}
