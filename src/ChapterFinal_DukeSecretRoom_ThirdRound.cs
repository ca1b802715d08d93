/*
 * Runs the final secret-room cutscene for round three across all networked clients. Each client
 * walks its own heroes to a random point, and once the master client has counted every arrival it
 * broadcasts a scripted sequence (AnimTimer): a portal opens, the death NPC talks and attacks,
 * non-demon heroes drop their weapons and collapse, and the scene ends with a scene change.
 * Alternating left and right presses passed to onNotify count down awake_times and then broadcast
 * OnEventToNewLevel. In nightmare difficulty, a hero holding a souls gem makes AnimTimer call
 * OnEventToNewLevel directly. OnEventToNewLevel stops AnimTimer and plays a wake-up sequence that
 * hands control back to the players. Both endings broadcast OnEventAnimEnd, whose flag decides
 * whether DelaySceneChange loads a new scene.
 */
using OPS.Obfuscator.Attribute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class ChapterFinal_DukeSecretRoom_ThirdRound : Photon.MonoBehaviour, Observer
    {
        /// <summary>
        /// Speaks death_dialog and wakeUp_death_dialog and plays the "attack0" state in AnimTimer.
        /// </summary>
        public ChapterFinal_DeathNpc npc_death;
        public GameObject portal;
        public GameObject astonish_tip_prefab;

        /// <summary>
        /// Lines indexed by the game language; AnimTimer speaks entries 0 to 2 before the attack
        /// and the rest after it, so the list needs at least three entries.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> death_dialog;
        /// <summary>
        /// Swapped into the "die" state of non-demon heroes in AnimTimer; normal_anim_clip puts the
        /// normal clip back in ToNewLevelAnimTimer.
        /// </summary>
        public AnimationClip becontrol_anim_clip;
        public AnimationClip normal_anim_clip;
        private DDSystem ddSystem;
        /// <summary>
        /// Counts OnEventAnimEnd calls received on this client; outside local multiplayer it is
        /// compared with the player count.
        /// </summary>
        private int anim_end_num = 0;
        /// <summary>
        /// Only incremented on the master client, one per arrival message.
        /// </summary>
        private int arrive_num = 0;
        /// <summary>
        /// Lets the wake-up sequence start once, even if OnEventToNewLevel arrives both locally and
        /// by RPC, or several times from repeated input.
        /// </summary>
        private bool isHadStartToNewLevelAnim = false;
        /// <summary>
        /// Maps each dropped weapon to the hero that dropped it; created on first use in DropItem,
        /// and Add throws if the same item is dropped twice.
        /// </summary>
        private Dictionary<Item, Hero> item_dict;

        [DoNotRename]
        private DIR dir = DIR.UP;

        /// <summary>
        /// Decremented once per accepted press; the wake-up RPC fires when it goes below zero, i.e.
        /// on the 11th accepted press (10 down to -1).
        /// </summary>
        private int awake_times = 10;
        public GameObject tips_obj_prefab;
        private GameObject tips_obj;
        public List<DictionaryOfGameLanguageAndString> wakeUp_death_dialog;
        public List<DictionaryOfGameLanguageAndString> wakeUp_hero_dialog;

        void Start()
        {
            // Input is ignored so players cannot move during the cutscene; herosToPotar sets this
            // again every frame.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            // Only heroes owned by this client get a walk coroutine, so each hero is walked by
            // exactly one client.
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i].IsOwner)
                {
                    Vector3 posOffset = new Vector3(2, 0.3f, 0);
                    // Random.Range with a float bound returns a float, so the target x is 1 to 3
                    // and y is -0.2 to 0.8; herosToPotar compares it with transform.position, so
                    // it is a world position, not an offset from the hero.
                    posOffset.x += UnityEngine.Random.Range(-1, 1.0f);
                    posOffset.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                    StartCoroutine(herosToPotar(ddSystem.heros[i].NetId, posOffset));
                }
            }

            UIMgr.Instance.gameUI.Hide();
            UIMgr.Instance.bloodEdg.Hide();

            UIMgr.Instance.tipBoxMgr.HideAll();
            // Bag items lose their owner for the cutscene; ChangeAllBagItemOwnerToBagOwner in
            // ToNewLevelAnimTimer restores them.
            ddSystem.bagMgr.ChangeAllBagItemOwnerToNull();

            GameRoundUpSub.GetInstance().GameRoundUp(3);
            // Takes the seed from the first hero, so at least one hero must be present.
            ddSystem.gameDataMgr.SetEvilHunterAppearanceSeed(ddSystem.heros[0].GetComponent<HumanAppearance>().DNA);

            // Progress is saved before the cutscene starts.
            ddSystem.profileMgr.SaveProfile();
            ddSystem.gameDataMgr.SaveData();
            GameDataPersistance.SaveData();

            // The stage object survives the coming scene load; AnimTimer moves it to y = 200 at
            // the end.
            DontDestroyOnLoad(GameObject.Find("stage"));
        }

        /// <summary>
        /// Returns true only when a daily task is active and the golden armor is still locked. It
        /// then plays an unlock animation placed 10 units further along z than the camera and
        /// unlocks and saves both armors. Callers wait 2 s when it returns true. Any exception is
        /// logged and counts as false.
        /// </summary>
        private bool UnlockChallengeEquip()
        {
            try
            {
                if (!DailyTaskMgr.Instance.IsDailyTask)
                    return false;

                //解锁试炼者金甲
                if (!ddSystem.equipMgr.IsUnLock("Challenger Golden Armor"))
                {
                    GameObject obj_model = Resources.Load<GameObject>("UnlockAnim");
                    GameObject obj = GameObject.Instantiate(obj_model);
                    Vector3 fixed_pos = DDSystem.MainCamera.transform.localPosition;
                    fixed_pos.z += 10;
                    obj.transform.localPosition = fixed_pos;

                    List<Equipment> unlock_list = new List<Equipment>();

                    unlock_list.Add(ddSystem.equipMgr.getEquipmentCloneAndInit("Challenger Armor"));
                    unlock_list.Add(ddSystem.equipMgr.getEquipmentCloneAndInit("Challenger Golden Armor"));
                    obj.GetComponent<UnLockItemEvent>().Show(null, unlock_list);
                    obj.GetComponent<Animator>().Play("unlock");
                    ddSystem.equipMgr.UnLockEquipAndSave(unlock_list);
                    return true;
                }
                return false;
            } catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// Each client broadcasts this once per ending, so every client receives one call per
        /// sender. In local multiplayer each call starts DelaySceneChange. Otherwise it waits until
        /// the count reaches player_num, e.g. the second call with two players. A false flag still
        /// removes souls gems but keeps the current scene.
        /// </summary>
        [PunRPC]
        protected void OnEventAnimEnd(bool isCanChangeScene = true)
        {
            anim_end_num++;
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                //多人模式切换场景
                StartCoroutine(DelaySceneChange(isCanChangeScene));
            }
            else
            {
                if (anim_end_num >= GameSettingMgr.singleton.player_num)
                {
                    StartCoroutine(DelaySceneChange(isCanChangeScene));
                }
            }
        }

        /// <summary>
        /// Every owned hero's walk sends one call to the master. When arrive_num reaches the hero
        /// count (the second arrival with two heroes), the control animation is broadcast to all
        /// clients.
        /// </summary>
        [PunRPC]
        protected void OnEventHeroArrived()
        {
            if (PhotonNetwork.isMasterClient)
            {
                arrive_num++;
                if (arrive_num >= ddSystem.heros.Count)
                {
                    photonView.RPC("OnEventControlAnim", PhotonTargets.All);
                }
            }
        }

        [PunRPC]
        protected void OnEventControlAnim()
        {
            // Started by name so that StopCoroutine("AnimTimer") in ToNewLevelAnimTimer can stop
            // it; Unity only stops string-started coroutines by name.
            StartCoroutine("AnimTimer");
        }

        [PunRPC]
        protected void OnEventToNewLevel()
        {
            Debug.LogWarning("OnEventToNewLevel");
            if (isHadStartToNewLevelAnim)
                return;
            isHadStartToNewLevelAnim = true;
            StartCoroutine(ToNewLevelAnimTimer());
        }

        /// <summary>
        /// Removes and destroys the souls gem from every hero's bag, waits 1 s and stops the demon
        /// sound. When allowed, it loads the statistics scene if the stored round is 3, and the
        /// ending CG for any other round.
        /// </summary>
        IEnumerator DelaySceneChange(bool isCanChangeScene = true)
        {
            foreach (var item in ddSystem.heros)
            {
                Item b = ddSystem.bagMgr.GetBagSystem(item.NetId).GetTreasureByType(Props.TreasureCategory.SoulsGem);
                if (b != null)
                {
                    ddSystem.bagMgr.GetBagSystem(item.NetId).RemoveProps((Props)b);
                    b.DestorySelf();
                }
            }
            yield return new WaitForSeconds(1f);
            ddSystem.audioMgr.stopSoundEffect("story_demon_power");
            if (isCanChangeScene)
            {
                if (ddSystem.gameDataMgr.GetGameRound() == 3)
                {
                    UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.StatisticsUI);
                }
                else
                {
                    UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.CG_End);
                }
            }
        }

        /// <summary>
        /// Waits two frames, then polls every 0.1 s until all clients have loaded. It steers the
        /// hero toward the target for at most 10 s of accumulated frame time. During the first 3 s
        /// it also plays the move animation on every hero.
        /// </summary>
        IEnumerator herosToPotar(int h_netId, Vector3 h_to_pos)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            UIMgr.Instance.gameUI.Hide();
            UIMgr.Instance.tipBoxMgr.Hide();

            while (true)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            Hero h = PhotonView.Find(h_netId).GetComponent<Hero>();
            HeroAnim h_anim = PhotonView.Find(h_netId).GetComponent<HeroAnim>();


            // Raised speed cap for the walk; AnimTimer calls ResetMaxEstimatespeed afterwards.
            h.MaxEstimatespeed = 20;
            h.BroadcastMessage("ToNextStageOver");

            ddSystem.camCtrl.follow_offset = new Vector3(5, 0, 0);
            float timer = 0;
            while (timer < 10)
            {
                if (timer < 3)
                {
                    for (int i = 0; i < ddSystem.heros.Count; i++)
                    {
                        HeroAnim other_anim = ddSystem.heros[i].GetComponent<HeroAnim>();
                        other_anim.move();
                    }
                }
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
                h_anim.move();
                h.changeDir(1);

                // The vertical gap is doubled before normalising and the vector is scaled to
                // length 3, e.g. a gap of (4,1) becomes (4,2), then about (2.68,1.34).
                Vector3 move_diff = h_to_pos - h.transform.position;
                move_diff.y *= 2;
                move_diff.z = 0;
                move_diff = move_diff.normalized * 3;
                h.moveHandler.offset_x = move_diff.x;
                h.moveHandler.offset_y = move_diff.y;

                float dist = MyMath.Distance(h_to_pos, h.transform.position);
                // On arrival, the hero idles for 0.5 s and then reports to the master; breaking
                // here leaves timer below 10, so the timeout block below does not report a second
                // time.
                if (dist < 0.1f)
                {
                    h.ToIdleState();
                    yield return new WaitForSeconds(0.5f);
                    photonView.RPC("OnEventHeroArrived", PhotonTargets.MasterClient);
                    break;
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // After a 10 s timeout the hero still reports, so the master's count can complete even
            // if the target is never reached.
            if (timer >= 10)
            {
                h.ToIdleState();
                photonView.RPC("OnEventHeroArrived", PhotonTargets.MasterClient);
            }
        }

        IEnumerator AnimTimer()
        {
            yield return new WaitForSeconds(1f);
            portal.GetComponent<Animator>().Play("portalAppear", 0, 0);
            yield return new WaitForSeconds(0.5f);
            foreach (var h in ddSystem.heros)
            {
                h.ToIdleState();
                h.ResetMaxEstimatespeed();
                GameObject astonish_tip = Instantiate(astonish_tip_prefab);
                GameObjectProcessor.ChangeObjectSortingLayer(astonish_tip, "Effect");
                // Strips "(Clone)" so the tip's name equals the prefab name; every later h.tip
                // Find(astonish_tip_prefab.name) depends on this.
                astonish_tip.transform.name = astonish_tip.transform.name.Replace("(Clone)", string.Empty);
                astonish_tip.transform.parent = h.tip;
                astonish_tip.transform.localPosition = Vector3.zero;
                astonish_tip.GetComponent<Animator>().Play("dialogBox_appear");
            }
            yield return new WaitForSeconds(0.5f);
            int turn_timer = 0;
            // Runs three passes 0.5 s apart (it breaks once turn_timer passes 2); each pass gives
            // every owned hero an 80 in 100 chance (r from 0 to 99 below 80) of turning.
            while (true)
            {
                foreach (var h in ddSystem.heros)
                {
                    if (h.IsOwner)
                    {
                        int r = UnityEngine.Random.Range(0, 100);
                        if (r < 80)
                        {
                            h.moveHandler.needTurn = true;
                        }
                    }
                }
                turn_timer++;
                if (turn_timer > 2)
                    break;
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(0.5f);

            foreach (var h in ddSystem.heros)
            {
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().CrossFade("dialogBox_disappear", 0.1f);
                h.changeDir(1);
            }

            yield return new WaitForSeconds(3.5f);

            foreach (var h in ddSystem.heros)
            {
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().Play("dialogBox_appear", 0, 0);
            }

            yield return new WaitForSeconds(1f);
            foreach (var h in ddSystem.heros)
            {
                HeroAnim anim = h.GetComponent<HeroAnim>();
                anim.animator.speed = 0.7f;
                anim.move();
            }
            float moveBack_timer = 0;
            // For about 1 s, heroes step left at 0.7 units per second with the animation slowed to
            // 0.7, about 0.7 units in all.
            while (moveBack_timer <= 1)
            {
                moveBack_timer += Time.deltaTime;
                foreach (var h in ddSystem.heros)
                {
                    Vector3 h_pos = h.transform.localPosition;
                    h_pos.x -= 0.7f * Time.deltaTime;
                    h.transform.localPosition = h_pos;
                }
                yield return new WaitForEndOfFrame();
            }

            foreach (var h in ddSystem.heros)
            {
                HeroAnim anim = h.GetComponent<HeroAnim>();
                anim.animator.speed = 1;
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().CrossFade("dialogBox_disappear", 0.1f);
                h.ToIdleState();
            }
            yield return new WaitForSeconds(0.5f);
            Hero hero_1 = ddSystem.heros[0];
            int dialog_index = 0;
            // First three death lines, 3.5 s each, before the attack; dialog_index carries on from
            // 3 in the second loop below.
            while (dialog_index < 3)
            {
                npc_death.Talking(death_dialog[dialog_index][GameSettingMgr.singleton.language]);
                yield return new WaitForSeconds(3.5f);
                npc_death.EndTalking();
                dialog_index++;
            }
            npc_death.GetComponent<Animator>().CrossFade("attack0", 0.0f);

            yield return new WaitForSeconds(4f);
            foreach (var h in ddSystem.heros)
            {
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().Play("dialogBox_appear", 0, 0);
            }

            yield return new WaitForSeconds(1f);
            foreach (var h in ddSystem.heros)
            {
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().CrossFade("dialogBox_disappear", 0.1f);
                h.ToIdleState();
            }
            yield return new WaitForSeconds(0.5f);
            while (dialog_index < death_dialog.Count)
            {
                npc_death.Talking(death_dialog[dialog_index][GameSettingMgr.singleton.language]);
                yield return new WaitForSeconds(3.5f);
                npc_death.EndTalking();
                dialog_index++;
            }
            yield return new WaitForSeconds(0.5f);

            foreach (var h in ddSystem.heros)
            {
                // Only non-demon heroes drop their weapon, which is recorded in item_dict, and get
                // the controlled "die" clip.
                if (!h.IsDemon)
                {
                    DropItem(h.Weapon, h);
                    h.EmptyHand();
                    h.GetComponent<HeroAnim>().ChangeStateClip("die", becontrol_anim_clip);
                }
            }

            yield return new WaitForSeconds(0.5f);
            foreach (var h in ddSystem.heros)
            {
                HeroAnim anim = h.GetComponent<HeroAnim>();
                anim.animator.speed = 0.5f;
                anim.move();
            }
            float moveForward_timer = 0;
            // Heroes advance at 0.8 units per second for up to 2.5 s, about 2 units.
            while (moveForward_timer <= 2.5f)
            {
                moveForward_timer += Time.deltaTime;
                foreach (var h in ddSystem.heros)
                {
                    Vector3 h_pos = h.transform.localPosition;
                    h_pos.x += 0.8f * Time.deltaTime;
                    h.transform.localPosition = h_pos;
                }
                // After 0.8 s in nightmare difficulty, the first hero found with a souls gem
                // breaks it and starts the wake-up ending locally. Setting the timer to 3 ends the
                // while loop; the break only leaves the hero loop.
                if (moveForward_timer > 0.8f)
                {
                    if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
                    {
                        //噩梦模式下消耗品气息并直接破门而出
                        foreach (var h in ddSystem.heros)
                        {
                            Item b = ddSystem.bagMgr.GetBagSystem(h.NetId).GetTreasureByType(Props.TreasureCategory.SoulsGem);
                            Debug.LogWarning(b);
                            if (b != null)
                            {
                                b.GetComponent<SoulsGem>().Break(h.transform.localPosition);
                                OnEventToNewLevel();
                                moveForward_timer = 3;
                                break;
                            }
                        }
                    }
                }

                yield return new WaitForEndOfFrame();
            }
            foreach (var h in ddSystem.heros)
            {
                h.ToIdleState();
            }

            yield return new WaitForSeconds(0.5f);

            foreach (var h in ddSystem.heros)
            {
                h.GetComponent<HeroAnim>().animator.CrossFade("die", 0.1f);
            }
            yield return new WaitForSeconds(2.5f);
            ddSystem.camCtrl.GetComponent<CameraEffectCtrl>().blurCamera(true);
            yield return new WaitForSeconds(1f);
            // Heroes are moved under the system object before the stage list is destroyed and the
            // stage is moved away.
            foreach (var h in ddSystem.heros)
            {
                h.transform.parent = ddSystem.transform;
            }

            if (UnlockChallengeEquip())
                yield return new WaitForSeconds(2f);

            UIMgr.Instance.sceneChange.Cover();
            yield return new WaitForSeconds(1f);
            ddSystem.stageCtrl.DestroyStageListObj();
            // The true flag lets DelaySceneChange change the scene.
            photonView.RPC("OnEventAnimEnd", PhotonTargets.All, true);
            yield return new WaitForSeconds(0.5f);
            GameObject.Find("stage").transform.position = new Vector3(0, 200, 0);
        }

        /// <summary>
        /// Returns quietly if the system, hero or item is missing. The item is reparented to the
        /// current stage's item layer. Only the master runs the drop movement, but every client
        /// turns on the item effect and records the item.
        /// </summary>
        [DoNotRename]
        private void DropItem(Item item, Hero h)
        {
            if (ddSystem == null)
            {
                return;
            }
            if (h == null)
            {
                return;
            }
            if (item == null)
            {
                return;
            }
            item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
            if (PhotonNetwork.isMasterClient)
            {
                DropEntity dropEntity = item.GetComponent<DropEntity>();
                dropEntity.Drop(h.transform.localPosition);
            }
            item.transform.Find("item_effect").gameObject.SetActive(true);
            if (item_dict == null)
                item_dict = new Dictionary<Item, Hero>();
            item_dict.Add(item, h);
        }

        /// <summary>
        /// On the master, gives every item recorded by DropItem back to the hero that dropped it.
        /// </summary>
        private void PickupItem()
        {
            if (!PhotonNetwork.isMasterClient)
                return;
            Debug.LogWarning(item_dict.Count);
            foreach (var item in item_dict.Keys)
            {
                item.PickUpOnServer(item_dict[item].NetId, 0);
            }
        }

        /// <summary>
        /// Counts alternating left and right presses. From UP either key counts and sets which key
        /// must come next. Repeating the same key does nothing. Every press checks the counter, so
        /// once it is negative each further press sends the RPC again, and isHadStartToNewLevelAnim
        /// discards the repeats.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch (type)
            {
                case ObEventType.ButtomWasPressed:
                    InputListeningData data = (InputListeningData)obEvent.obj;
                    InputController.KeyType keyType = data.input_key;
                    if (dir == DIR.UP)
                    {
                        if (keyType == InputController.KeyType.Left)
                        {
                            dir = DIR.RIGHT;
                            awake_times--;
                        }
                        else if (keyType == InputController.KeyType.Right)
                        {
                            dir = DIR.LEFT;
                            awake_times--;
                        }
                    }
                    else if (dir == DIR.LEFT)
                    {
                        if (keyType == InputController.KeyType.Left)
                        {
                            dir = DIR.RIGHT;
                            awake_times--;
                        }
                    }
                    else if (dir == DIR.RIGHT)
                    {
                        if (keyType == InputController.KeyType.Right)
                        {
                            dir = DIR.LEFT;
                            awake_times--;
                        }
                    }
                    Debug.LogWarning("awake_times : " + awake_times);
                    if (awake_times < 0)
                    {
                        photonView.RPC("OnEventToNewLevel", PhotonTargets.All);
                    }
                    break;
                default:
                    break;
            }
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }

        /// <summary>
        /// Stops AnimTimer and restores the heroes' idle state and normal "die" clip, and clears
        /// the "skill" clip. It shows the tips and plays the wake-up lines (3.5 s each, 1 s after
        /// the last). It then hides the portal and energy balls, gives the first hero its lines,
        /// restores bag owners and UI, and broadcasts a non-scene-changing end. Input returns to
        /// GAME last.
        /// </summary>
        private IEnumerator ToNewLevelAnimTimer()
        {
            StopCoroutine("AnimTimer");
            foreach (var h in ddSystem.heros)
            {
                h.GetComponent<Animator>().Play("idle", 0);
                h.GetComponent<HeroAnim>().ChangeStateClip("die", normal_anim_clip);
                h.GetComponent<HeroAnim>().ChangeStateClip("skill", null);
            }
            yield return new WaitForSeconds(0.8f);
            foreach (var h in ddSystem.heros)
            {
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().Play("dialogBox_appear", 0, 0);
            }
            yield return new WaitForSeconds(0.5f);
            Hero hero_1 = ddSystem.heros[0];
            int dialog_index = 0;
            while (dialog_index < wakeUp_death_dialog.Count)
            {
                npc_death.Talking(wakeUp_death_dialog[dialog_index][GameSettingMgr.singleton.language]);
                if (dialog_index < wakeUp_death_dialog.Count - 1)
                    yield return new WaitForSeconds(3.5f);
                else
                    yield return new WaitForSeconds(1f);
                dialog_index++;
            }

            portal.GetComponent<ChapterFinal_portal>().HideMonster();

            yield return new WaitForSeconds(3f);
            portal.GetComponent<Animator>().Play("portalDisappear", 0, 0);
            foreach (var h in ddSystem.heros)
            {
                GameObject energyBall = h.NoumenonTransform.Find("energyBall").gameObject;
                energyBall.GetComponent<Animator>().Play("disappear", 0, 0);
            }
            yield return new WaitForSeconds(1f);
            dialog_index = 0;
            while (dialog_index < wakeUp_hero_dialog.Count)
            {
                hero_1.Talking(wakeUp_hero_dialog[dialog_index][GameSettingMgr.singleton.language]);
                yield return new WaitForSeconds(1f);
                dialog_index++;
            }
            UIMgr.Instance.tipBoxMgr.Show();
            yield return new WaitForSeconds(0.5f);
            ddSystem.bagMgr.ChangeAllBagItemOwnerToBagOwner();

            foreach (var h in ddSystem.heros)
            {
                GameObject t = h.tip.transform.Find(astonish_tip_prefab.name).gameObject;
                t.GetComponent<Animator>().CrossFade("dialogBox_disappear", 0.1f);
            }
            UIMgr.Instance.gameUI.Show();
            UIMgr.Instance.bloodEdg.Show();

            // The false flag makes DelaySceneChange only remove souls gems, keeping this scene.
            photonView.RPC("OnEventAnimEnd", PhotonTargets.All, false);


            if (UnlockChallengeEquip())
                yield return new WaitForSeconds(2f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
        }
    }
}
