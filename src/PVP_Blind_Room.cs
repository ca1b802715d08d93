/*
 * Decides once per room whether the PVP match is played blind, and if so puts a cover over the
 * view. Start looks up the DDSystem on the "system" object and runs BlindStart, which rolls
 * against possible using a seed from GetSyncSeed. On a blind roll it waits until every hero has
 * spawned, then creates the cover prefab under this object and gives it the local player and hero
 * transforms. Update then watches the PVP mode and tells the cover to finish once the mode reaches
 * its end state. isBlind records the roll for other code to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
    public class PVP_Blind_Room : MonoBehaviour
    {
        public GameObject  blind_cover_prefab;

        /// <summary>
        /// Component on the spawned cover object; null until a blind roll has created it.
        /// </summary>
        private BlindCoverCtrl blind_cover;
        private GameObject blindObj;

        DDSystem ddSystem;

        /// <summary>
        /// Set once the cover has been told to finish, or at once when the roll is not blind, so
        /// Update stops checking.
        /// </summary>
        private bool isOver;
        private bool isShowCover;

        /// <summary>
        /// Percent chance of a blind room. The roll is 0..99 and passes when it is &lt;= possible,
        /// so 30 lets 31 of the 100 values through and 100 or more always passes.
        /// </summary>
        public int possible = 100;

        [NonSerialized]
        public bool isBlind;

        // Use this for initialization
        void Start()
        {

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            StartCoroutine(BlindStart());

        }

        // Update is called once per frame
        void Update()
        {
            // Nothing to watch until the cover exists.
            if(!isShowCover)
            {
                return;
            }
            if (isOver)
                return;
            if (null != ddSystem.pvpMgr.pvpMode)
            {
                if(ddSystem.pvpMgr.pvpMode.IsEndMode)
                {
                    isOver = true;
                    if (null != blind_cover)
                        blind_cover.ToOver();
                }
            }
        }


        IEnumerator BlindStart()
        {
            // The seed key joins the scene name and this object's name, so each room in a scene
            // gets its own seed from GetSyncSeed.
            int random_seed = ddSystem.GetSyncSeed(SceneManager.GetActiveScene().name + "." + transform.name);
            // The global Unity random state is saved here and restored right after the roll so the
            // seeded roll does not change random streams used elsewhere.
            UnityEngine.Random.State old_seed = UnityEngine.Random.state;
            UnityEngine.Random.InitState(random_seed);
            bool is_blind_roll = UnityEngine.Random.Range(0,100) <= possible;
            UnityEngine.Random.state = old_seed;
            if (is_blind_roll)
            {
                isBlind = true;
                // Polls once per frame until the hero count reaches the configured player count.
                while (ddSystem.heros.Count < GameSettingMgr.singleton.player_num)
                {
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForSeconds(1.0f);
                isShowCover = true;
                blindObj = Instantiate(blind_cover_prefab) as GameObject;
                blindObj.transform.parent = transform;
                blind_cover = blindObj.GetComponent<BlindCoverCtrl>();
                // The cover follows the local player.
                blind_cover.owner = ddSystem.GetLocalPlayer().transform;
                // In local multiplayer, heroes 0 to 3 fill the four player slots in list order and
                // any further heroes get no slot. Online, only the hero this client owns is placed
                // in the first slot.
                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
                    {
                        if(i == 0)
                            blind_cover.f_player = ddSystem.heros[i].transform;
                        else if(i == 1)
                            blind_cover.s_player = ddSystem.heros[i].transform;
                        else if(i == 2)
                            blind_cover._3_player = ddSystem.heros[i].transform;
                        else if (i == 3)
                            blind_cover._4_player = ddSystem.heros[i].transform;
                    }
                    else if(GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
                    {
                        if(ddSystem.heros[i].IsOwner)
                            blind_cover.f_player = ddSystem.heros[i].transform;
                    }
                }
            }
            else
            {
                isBlind = false;
                // With no cover to finish, Update has nothing left to do.
                isOver = true;
            }
        }

        /// <summary>
        /// Waits half a second, then tells the cover to finish if one exists.
        /// </summary>
        IEnumerator BlindOverProcess()
        {
            yield return new WaitForSeconds(0.5f);
            if(null != blind_cover)
            {
                blind_cover.ToOver();
            }
        }
    }
}
