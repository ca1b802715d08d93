/*
 * Scripts the networked first-round cutscene in the duke's secret room. Start locks input, hides
 * the UI, clears bags, saves progress and sends each locally owned hero walking to a random spot.
 * Arrivals are counted on the master client through RPCs, and once every hero is in, all clients
 * spawn one dagger per hero. Daggers kill the heroes while the mysterious NPC walks in and is
 * swapped for the earl, who speaks each dialog line in turn. After optional equipment unlocks and
 * stage teardown, OnEventAnimEnd is sent to all clients, and they change scene once enough of
 * those calls have arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Solvenex
{
    public class ChapterFinal_DukeSecretRoom_FirstRound : Photon.MonoBehaviour
    {
        public GameObject npcMysterious;
        public GameObject npcEarl;
        public GameObject flying_dagger;
        private DDSystem ddSystem;
        private List<GameObject> dagger_list;
        private UIMgr uiMgr;
        private float dagger_speed = 12f;

        public List<DictionaryOfGameLanguageAndString> earl_dialog;
        /// <summary>
        /// Index of the next earl line. NextEarlSentence advances it, and IsEndEarlDialog compares
        /// it with the list count.
        /// </summary>
        private int m_currentEarlDialogIndex;

        private int anim_end_num;
        private int arrive_num;

        public string NextEarlSentence()
        {
            // Post-increment returns the current line and moves to the next; callers check
            // IsEndEarlDialog before each call.
            return earl_dialog[m_currentEarlDialogIndex++][GameSettingMgr.singleton.language];
        }

        public bool IsEndEarlDialog()
        {
            if (m_currentEarlDialogIndex >= earl_dialog.Count)
                return true;
            return false;
        }

        public bool IsHasEarlDialog()
        {
            return earl_dialog.Count > 0;
        }

        // Use this for initialization
        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();

            // Input stays ignored for the whole cutscene; herosToPotar also reapplies this every
            // frame.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

            dagger_list = new List<GameObject>();

            npcMysterious.GetComponent<Entity>().IsChapterEntity = true;
            npcEarl.GetComponent<Entity>().IsChapterEntity = true;

            // Each client only walks the heroes it owns, so every hero sends exactly one arrival
            // RPC.
            for (int i = 0; i < ddSystem.heros.Count; ++i)
                if (ddSystem.heros[i].IsOwner)
                {
                    // Target is (1.5, 0.5) jittered by ±1 on x and ±0.5 on y, so x falls in
                    // 0.5–2.5 and y in 0–1.
                    Vector3 player_born_point = new Vector3(1.5f, 0.5f, 0f);
                    player_born_point.x += Random.Range(-1f, 1f);
                    player_born_point.y += Random.Range(-0.5f, 0.5f);

                    StartCoroutine(herosToPotar(ddSystem.heros[i].NetId, player_born_point));
                }

            uiMgr.gameUI.Hide();
            uiMgr.bloodEdg.Hide();
            uiMgr.tipBoxMgr.HideAll();
            ddSystem.bagMgr.ClearAllBag();
            GameRoundUpSub.GetInstance().GameRoundUp(1);

            ddSystem.profileMgr.SaveProfile();
            ddSystem.gameDataMgr.SaveData();
            GameDataPersistance.SaveData();

            GameObject stage = GameObject.Find("stage");
            // Keeps the stage object across the upcoming scene load; DelaySceneChange later moves
            // it aside and renames it.
            DontDestroyOnLoad(stage);
        }

        private bool UnlockChallengeEquip()
        {
            // Returns true only during a daily task when the golden armor is still locked. That
            // true adds a 2-second wait in EarlTalkingTimer, and any exception is logged and
            // counted as no unlock.
            try
            {
                if (!DailyTaskMgr.Instance.IsDailyTask)
                    return false;

                if (!ddSystem.equipMgr.IsUnLock("Challenger Golden Armor"))
                {
                    var res = Resources.Load<GameObject>("UnlockAnim");

                    var res_clone = (GameObject) Instantiate(res);
                    var cam_pos = DDSystem.MainCamera.transform.localPosition;
                    // Places the unlock animation 10 units further along z than the camera, so it
                    // appears in front of the view.
                    cam_pos.z += 10.0f;
                    res_clone.transform.localPosition = cam_pos;
                    var unLock = res_clone.GetComponent<UnLockItemEvent>();

                    var equip_list = new List<Equipment>();
                    equip_list.Add(ddSystem.equipMgr.getEquipmentCloneAndInit("Challenger Armor"));
                    equip_list.Add(ddSystem.equipMgr.getEquipmentCloneAndInit("Challenger Golden Armor"));

                    unLock.Show(null, equip_list);
                    res_clone.GetComponent<Animator>().Play("unlock");

                    ddSystem.equipMgr.UnLockEquipAndSave(equip_list);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex); 
                return false;
            }
            
        }
        
        [PunRPC]
        protected void OnEventAnimEnd()
        {
            ++anim_end_num;
            // In local multiplayer the first call starts the scene change; otherwise it waits
            // until calls from all player_num players have been counted.
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                StartCoroutine(DelaySceneChange());
            }
            else
            {
                if (anim_end_num >= GameSettingMgr.singleton.player_num)
                    StartCoroutine(DelaySceneChange());
            }
        }

        private IEnumerator DelaySceneChange()
        {
            yield return new WaitForSeconds(1.0f);

            GameObject stage_obj = GameObject.Find("stage");
            if (stage_obj != null)
            {
                // Moves the old stage out of view and renames it so later lookups of "stage" no
                // longer find it.
                stage_obj.transform.position = new Vector3(0.0f, 200.0f, 0.0f);
                stage_obj.name = "stage_2_delete";
            }

            // Polls every 0.1 seconds until the stage controller reports all client stages
            // destroyed, then asks the server to load the FirstRoundOver scene.
            while (true)
            {
                if (ddSystem.stageCtrl.isClientDestroyAllStage)
                    break;
                yield return new WaitForSeconds(0.1f);
            }
            uiMgr.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.FirstRoundOver);
        } // DelaySceneChange

        private IEnumerator herosToPotar(int h_netId, Vector3 h_to_pos)
        {
            // Waits until every client has finished loading the scene before moving the hero.
            while (true)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                    break;
                yield return new WaitForSeconds(0.1f);
            }

            Hero h = PhotonView.Find(h_netId).GetComponent<Hero>();
            HeroAnim h_anim = PhotonView.Find(h_netId).GetComponent<HeroAnim>();

            h.BroadcastMessage("ToNextStageOver");
            h.MaxEstimatespeed = 20.0f;

            float timer = 0.0f;
            // The walk gives up after 10 seconds; if the hero never reaches the spot, it still
            // sends the arrival RPC.
            while (timer < 10.0f)
            {
                // For the first 3 seconds every hero plays its move animation, not just the one
                // being walked.
                if (timer < 3.0f)
                {
                    for (int i = 0; i < ddSystem.heros.Count; ++i)
                    {
                        HeroAnim h_anim_temp = ddSystem.heros[i].GetComponent<HeroAnim>();
                        h_anim_temp.move();
                    }
                }
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
                h_anim.move();
                h.changeDir(1);
                Vector3 move_diff = (h_to_pos - h.transform.position);
                // Doubling y before normalizing tilts the step toward vertical. For a difference
                // of (2, 0.5), this becomes (2, 1), then ≈(3.58, 1.79) after scaling to length 4.
                move_diff.y *= 2.0f;
                move_diff.z = 0.0f;
                move_diff = move_diff.normalized * 4.0f;
                h.moveHandler.offset_x = move_diff.x;
                h.moveHandler.offset_y = move_diff.y;

                var dist = MyMath.Distance(h_to_pos, h.transform.position);
                // Within 0.1 units the hero stops, pauses half a second, reports arrival and
                // leaves the loop with timer under 10, so the timeout branch below is skipped.
                if (dist < 0.1f)
                {
                    h_anim.idle();
                    yield return new WaitForSeconds(0.5f);
                    photonView.RPC("OnEventHeroArrived", PhotonTargets.All);
                    break;
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            if (timer >= 10.0f)
            {
                h_anim.idle();
                photonView.RPC("OnEventHeroArrived", PhotonTargets.All);
            }
        }

        [PunRPC]
        protected void OnEventHeroArrived()
        {
            if (PhotonNetwork.isMasterClient)
            {
                // Only the master counts. When arrivals reach the hero count, it tells every
                // client to spawn the daggers.
                ++arrive_num;
                if (arrive_num < ddSystem.heros.Count)
                    return;
                photonView.RPC("OnEventBornDagger", PhotonTargets.All);
            }
        }

        [PunRPC]
        protected void OnEventBornDagger()
        {
            uiMgr.gameOverMenu.isGameOver = true;
            for (int i = 0; i < ddSystem.heros.Count; ++i)
            {
                GameObject dagger = (GameObject) Instantiate(flying_dagger);
                Vector3 dagger_position = ddSystem.heros[i].transform.position;
                // Each dagger starts 12 units left of its hero and is stored at the hero's index,
                // which UpdateDagger relies on.
                dagger_position.x -= 12f;
                dagger.transform.position = dagger_position;
                dagger_list.Add(dagger);
            }
            StartCoroutine(UpdateDagger());
            StartCoroutine(MysteriousNpcMoveOnServer());
        }

        /// <summary>
        /// Daggers fly right at dagger_speed (12 units/s), so a still hero 12 units away is hit
        /// after about one second. A hit within 0.3 units kills the hero once. The loop ends when
        /// all heroes are hit or after 5 seconds.
        /// </summary>
        private IEnumerator UpdateDagger()
        {
            List<int> hit = new List<int>();
            float timer = 0f;
            while (timer < 5f)
            {
                for (int i = 0; i < ddSystem.heros.Count; ++i)
                {
                    if (!hit.Contains(i))
                    {
                        Hero h = ddSystem.heros[i];
                        // Marks the hero as a chapter entity; OnDestroy clears this flag on every
                        // hero.
                        h.IsChapterEntity = true;
                        GameObject dagger = dagger_list[i];
                        Vector3 dagger_pos = dagger.transform.position;
                        dagger_pos.x += dagger_speed * Time.deltaTime;
                        dagger.transform.position = dagger_pos;
                        var dis = MyMath.Distance(dagger_pos, h.transform.position);
                        if (dis < 0.3f)
                        {
                            hit.Add(i);
                            dagger.GetComponent<Animator>().Play("hit", 0, 0f);
                            GameObject blood = ddSystem.effectsMgr.getEffectByName("blood_spread_effect");
                            blood.transform.position = h.transform.position;
                            h.IsAlive = false;
                            h.HardValueHandle(1, 0.1f, new Vector3(1f, 0f, 0f), 1.0f, 10, 0.8f);
                        }
                    }
                }
                if (hit.Count >= ddSystem.heros.Count)
                {
                    break;
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// After 1 second the NPC appears at x = -11 and walks right at 2 units/s for 5 seconds,
        /// ending near x = -1.
        /// </summary>
        private IEnumerator MysteriousNpcMoveOnServer()
        {
            yield return new WaitForSeconds(1.0f);
            Vector3 earl_born_pos = new Vector3(-11f, 0.2f, 0.0f);
            npcMysterious.transform.position = earl_born_pos;
            Animator npcMysterious_animator = npcMysterious.GetComponent <Animator>();
            npcMysterious_animator.Play("move", 0, 0f);
            float timer = 0f;
            while (timer < 5.0f)
            {
                Vector3 npcMysterious_pos = npcMysterious.transform.position;
                npcMysterious_pos.x += 2f * Time.deltaTime;
                npcMysterious.transform.position = npcMysterious_pos;

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            npcMysterious_animator.Play("idle", 0, 0f);
            yield return new WaitForSeconds(1.0f);
            OnEventShowEarl();
        }

        private void OnEventShowEarl()
        {
            GameObject effect = ddSystem.effectsMgr.getEffectByName("summon_effect");
            Vector3 eff_pos = npcMysterious.transform.position;
            eff_pos.y -= 0.02f;
            effect.transform.position = eff_pos;
            // The earl takes the mysterious NPC's spot, and the NPC is moved far off-screen
            // instead of being destroyed.
            npcEarl.transform.position = npcMysterious.transform.position;
            npcMysterious.transform.position = new Vector3(50.0f, 30.0f, 0.0f);
            StartCoroutine(EarlTalkingTimer());
        }

        private IEnumerator EarlTalkingTimer()
        {
            var earl = npcEarl.GetComponent<Creature>();
            var animator = npcEarl.GetComponent<Animator>();
            // One line every 5 seconds, so three lines take 15 seconds before the laugh.
            while (!IsEndEarlDialog())
            {
                animator.CrossFade("talking", 0.1f);
                earl.Talking(NextEarlSentence());
                yield return new WaitForSeconds(5f);
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.evil_laugh.ToString());
            earl.EndTalking();
            yield return new WaitForSeconds(1.5f);

            ddSystem.audioMgr.StopBkgMusic();

            if (UnlockChallengeEquip())
                yield return new WaitForSeconds(2);

            // Covers the screen before the stage is moved and destroyed, so the teardown is
            // hidden.
            uiMgr.sceneChange.Cover(SceneChange.LoadScene.Null); 
            yield return new WaitForSeconds(1.5f);

            GameObject stage_obj = GameObject.Find("stage");
            if (stage_obj != null)
            {
                stage_obj.transform.position = new Vector3(0.0f, 200.0f, 0.0f);
                stage_obj.name = "stage_2_delete";
            }

            ddSystem.stageCtrl.DestroyStageListObj();

            // Sent to all clients so each one counts this player's finish toward the scene change.
            photonView.RPC("OnEventAnimEnd", PhotonTargets.All);

            ddSystem.achievementMgr.GainAchievement(AchievementType.The_Secret_Chamber);
        }

        private void OnDestroy()
        {
            // Undoes the IsChapterEntity flag that UpdateDagger set on each hero.
            foreach (var hero in ddSystem.heros)
                hero.IsChapterEntity = false;
        }
    } // class ChapterFinal_DukeSecretRoom_FirstRound
} // namespace
