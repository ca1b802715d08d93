/*
 * Plays the scripted cutscene after chapter three's first round and then sends all players to the
 * statistics screen. Start caches animators, flags each actor as a chapter entity, stops the
 * stage's update, resets the all-clients-loaded flag and reports this client's load. StartAnim
 * waits for that flag, then drives the scene with timed waits. The paladin squad runs in, the
 * leader and the earl alternate lines and the beetles are summoned. Then the squad is knocked
 * back, the defeated leader flees, and the earl and monster speak. Finally each client RPCs
 * OnEventAnimEnd to all clients, which count the calls and start the scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Solvenex
{
    public class Chapter3_ImperialWarCtrl : Photon.MonoBehaviour
    {

        public Creature evil_earl;
        public Transform beettariusC;
        public Transform beettariusD;
        public PaladinNpc npc_leader;
        public List<PaladinNpc> npc_list;
        public PaladinNpc defeated_leader;
        public Creature monster_1;
        private Animator evil_earl_animator;
        private Animator beettariusC_animator;
        private Animator beettariusD_animator;
        private Animator npc_leader_animator;
        private Animator defeated_leader_animator;
        private List<Animator> npc_animator_list;
        /// <summary>
        /// leaderDialog_list and evilEarlDialog_list are read with the same index, so the earl's
        /// list needs at least as many entries as the leader's.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> leaderDialog_list;
        public List<DictionaryOfGameLanguageAndString> evilEarlDialog_list;
        public DictionaryOfGameLanguageAndString leader_rush_dialog;
        public DictionaryOfGameLanguageAndString leader_beDefeated_dialog;
        public DictionaryOfGameLanguageAndString evilEarl_last_dialog;
        public DictionaryOfGameLanguageAndString monster_1_dialog;
        public GameObject astonish_tip_prefab;
        private DDSystem ddSystem;
        private Chapter3_Camera chapter3_cam;
        /// <summary>
        /// Counts OnEventAnimEnd calls. Each client sends one to all clients, so online it reaches
        /// player_num when every client has finished the cutscene.
        /// </summary>
        private int anim_end_num;
        // Initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            chapter3_cam = Camera.main.GetComponent<Chapter3_Camera>();
            ddSystem.damageValueMgr.gameObject.SetActive(false);
            evil_earl_animator = evil_earl.GetComponent<Animator>();
            beettariusC_animator = beettariusC.GetComponent<Animator>();
            beettariusD_animator = beettariusD.GetComponent<Animator>();
            npc_leader_animator = npc_leader.GetComponent<Animator>();
            defeated_leader_animator = defeated_leader.GetComponent<Animator>();
            GameStage stage = GameObject.Find("stage").GetComponent<GameStage>();
            ddSystem.stageCtrl.setCurrentStage(stage);
            stage.stopUpdate = true;
            npc_animator_list = new List<Animator>();
            npc_leader.entity.IsChapterEntity = true;
            evil_earl.IsChapterEntity = true;
            beettariusC.GetComponent<Entity>().IsChapterEntity = true;
            beettariusD.GetComponent<Entity>().IsChapterEntity = true;
            monster_1.IsChapterEntity = true;
            defeated_leader.entity.IsChapterEntity = true;
            // Every squad member's animator is cached in the same order as npc_list, so both lists
            // stay aligned.
            for (int i = 0; i < npc_list.Count; i++)
            {
                npc_list[i].entity.IsChapterEntity = true;
                npc_animator_list.Add(npc_list[i].GetComponent<Animator>());
            }
            // The flag must be reset before StartAnim first checks it and before this client
            // reports, or StartAnim could see a stale "all loaded" value.
            ddSystem.stageCtrl.ResetEveryClientsLoadSceneOverTag();
            StartCoroutine(StartAnim());
            // The stage object survives the next scene load. At the end of StartAnim it is moved
            // away and renamed.
            DontDestroyOnLoad(stage.gameObject);
            // Local play has a single client, so after half a second it marks every client as
            // loaded itself. Online, this client only reports its own load, and StartAnim waits
            // until the stage controller sets the all-loaded flag.
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                StartCoroutine(DelayLoadSceneOverOnLocalPlay());
            }
            else
            {
                ddSystem.stageCtrl.OneClientLoadSceneOver();
            }
        }

        private IEnumerator DelayLoadSceneOverOnLocalPlay()
        {
            yield return new WaitForSeconds(0.5f);
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.stageCtrl.EveryClientsLoadSceneOver();
        }

        [PunRPC]
        protected void OnEventAnimEnd()
        {
            anim_end_num++;
            // In local multiplayer, the first call already starts the scene change. Online, the
            // change starts when the count reaches player_num: with three players, the third RPC
            // received starts it.
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                StartCoroutine(DelaySceneChange());
            }
            else if (anim_end_num >= GameSettingMgr.singleton.player_num)
            {
                StartCoroutine(DelaySceneChange());
            }
        }

        private IEnumerator DelaySceneChange()
        {
            yield return new WaitForSeconds(1f);
            // Damage numbers hidden in Start are shown again before leaving the scene.
            ddSystem.damageValueMgr.gameObject.SetActive(true);
            UIMgr.Instance.sceneChange.ChangeSceneOnServer(SceneChange.LoadScene.StatisticsUI);
        }

        private IEnumerator StartAnim()
        {
            while (true)
            {
                // Polls every 0.1 seconds, so the cutscene starts on all clients only after
                // everyone has loaded.
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForEndOfFrame();
            UIMgr.Instance.sceneChange.Default();
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.first_round_over_str[GameSettingMgr.singleton.language], Color.white);
            yield return new WaitForSeconds(2.5f);
            UIMgr.Instance.sceneChange.Empty();
            yield return new WaitForSeconds(0.3f);
            ddSystem.audioMgr.StopBkgMusic();
            ddSystem.audioMgr.playBkgMusic(AudioCategory.bossBGM_nightmareGuard.ToString());
            npc_leader_animator.CrossFade(Animator.StringToHash("run"), 0.1f);
            foreach (Animator npc_anim in npc_animator_list)
            {
                npc_anim.CrossFade(Animator.StringToHash("run"), 0.1f);
            }
            float move_timer = 0;
            // Runs until accumulated frame time passes 4.5 seconds. The leader and squad move
            // right at 3 units per second, about 13.5 units in total, and the run sound is
            // requested each frame.
            while (move_timer <= 4.5f)
            {
                move_timer += Time.deltaTime;
                Vector3 temp = npc_leader.transform.localPosition;
                temp.x += 3 * Time.deltaTime;
                npc_leader.transform.localPosition = temp;
                foreach (PaladinNpc npc in npc_list)
                {
                    temp = npc.transform.localPosition;
                    temp.x += 3 * Time.deltaTime;
                    npc.transform.localPosition = temp;
                }
                ddSystem.audioMgr.playSoundEffect(AudioCategory.character_run.ToString(), true, false, true);
                yield return new WaitForEndOfFrame();
            }
            ddSystem.audioMgr.stopSoundEffect(AudioCategory.character_run.ToString());

            // start dialog
            npc_leader_animator.CrossFade(Animator.StringToHash("idle"), 0.2f);
            foreach (Animator npc_anim in npc_animator_list)
            {
                npc_anim.CrossFade(Animator.StringToHash("idle"), 0.2f);
            }
            yield return new WaitForSeconds(1.5f);
            int dialog_index = 0;
            // Each round plays the leader's line, checks every 0.5 seconds until its box reports
            // the end, holds 1 second and closes it. The earl's line at the same index then
            // follows the same pattern, so the two speakers strictly alternate.
            while (dialog_index < leaderDialog_list.Count)
            {
                npc_leader.Talking(leaderDialog_list[dialog_index][GameSettingMgr.singleton.language], true, false, false);
                while (!npc_leader.dialogBox.isTalkingEnd)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                yield return new WaitForSeconds(1f);
                npc_leader.EndTalking();
                evil_earl.Talking(evilEarlDialog_list[dialog_index][GameSettingMgr.singleton.language], true, false, false);
                while (!evil_earl.dialogBox.isTalkingEnd)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                yield return new WaitForSeconds(1f);
                evil_earl.EndTalking();
                dialog_index++;
            }
            npc_leader.Talking(leader_rush_dialog[GameSettingMgr.singleton.language], true, false, false);
            yield return new WaitForSeconds(1.5f);
            npc_leader_animator.CrossFade(Animator.StringToHash("itemActivate"), 0.1f);
            yield return new WaitForSeconds(0.5f);
            // BornBeetrius runs alongside this coroutine. Its 1.5 seconds of waits fall inside the
            // 2-second run below, so the beetles appear while the squad is still charging.
            StartCoroutine(BornBeetrius());
            npc_leader_animator.CrossFade(Animator.StringToHash("run"), 0.1f);
            foreach (Animator npc_anim in npc_animator_list)
            {
                npc_anim.CrossFade(Animator.StringToHash("run"), 0.1f);
            }
            // npc move
            float run_timer = 0;
            // The second charge moves at 2 units per second for just over 2 seconds, about 4
            // units.
            while (run_timer <= 2f)
            {
                run_timer += Time.deltaTime;
                Vector3 temp = npc_leader.transform.localPosition;
                temp.x += 2 * Time.deltaTime;
                npc_leader.transform.localPosition = temp;
                foreach (Npc npc in npc_list)
                {
                    temp = npc.transform.localPosition;
                    temp.x += 2 * Time.deltaTime;
                    npc.transform.localPosition = temp;
                }
                yield return new WaitForEndOfFrame();
            }

            // defeat npc anim
            npc_leader_animator.CrossFade(Animator.StringToHash("idle"), 0.2f);
            foreach (Animator npc_anim in npc_animator_list)
            {
                npc_anim.CrossFade(Animator.StringToHash("idle"), 0.2f);
            }
            // The defeated_leader object takes the running leader's place, and the running leader
            // is moved to (1000, 1000), far outside the view.
            defeated_leader.transform.localPosition = npc_leader.transform.localPosition;
            // All knockbacks share the same parameters, and only the direction's y varies, fanning
            // the squad slightly up or down.
            defeated_leader.HardValueHandle(10, -0.2f, new Vector3(-1, 0, 0), 1f, 10, 0.8f);
            npc_leader.transform.localPosition = new Vector3(1000, 1000);
            chapter3_cam.MoveCamera(-3f, 1f);
            // npc_list is read at indices 0 to 7, so it must hold at least eight members. They are
            // hit in three waves 0.1 seconds apart.
            npc_list[0].HardValueHandle(10, -0.2f, new Vector3(-1, 0.1f, 0), 1f, 10, 0.8f);
            npc_list[1].HardValueHandle(10, -0.2f, new Vector3(-1, 0, 0), 1f, 10, 0.8f);
            npc_list[2].HardValueHandle(10, -0.2f, new Vector3(-1, -0.1f, 0), 1f, 10, 0.8f);
            npc_list[5].HardValueHandle(10, -0.2f, new Vector3(-1, 0, 0), 1f, 10, 0.8f);
            yield return new WaitForSeconds(0.1f);
            npc_list[3].HardValueHandle(10, -0.2f, new Vector3(-1, 0, 0), 1f, 10, 0.8f);
            npc_list[4].HardValueHandle(10, -0.2f, new Vector3(-1, -0.1f, 0), 1f, 10, 0.8f);
            yield return new WaitForSeconds(0.1f);
            npc_list[6].HardValueHandle(10, -0.2f, new Vector3(-1, 0, 0), 1f, 10, 0.8f);
            npc_list[7].HardValueHandle(10, -0.2f, new Vector3(-1, 0, 0), 1f, 10, 0.8f);
            yield return new WaitForSeconds(2f);

            // leader be defeated
            defeated_leader.Talking(leader_beDefeated_dialog[GameSettingMgr.singleton.language], true, false, false);
            yield return new WaitForSeconds(4f);
            defeated_leader.EndTalking();
            defeated_leader.entity.changeDir(-1);
            defeated_leader_animator.CrossFade(Animator.StringToHash("run"), 0.1f);
            // move_timer is reused after being reset to 0. The leader runs left at 4 units per
            // second for about 2 seconds.
            move_timer = 0;
            while (move_timer <= 2f)
            {
                move_timer += Time.deltaTime;
                Vector3 temp = defeated_leader.transform.localPosition;
                temp.x += -4 * Time.deltaTime;
                defeated_leader.transform.localPosition = temp;
                yield return new WaitForEndOfFrame();
            }
            chapter3_cam.MoveCamera(3f, 2f);
            yield return new WaitForSeconds(2f);

            // Evil Earl last talking and Boss anim
            evil_earl.Talking(evilEarl_last_dialog[GameSettingMgr.singleton.language], true, false, false);
            yield return new WaitForSeconds(3);
            evil_earl.EndTalking();
            beettariusC_animator.CrossFade(Animator.StringToHash("attack1"), 0.1f);
            beettariusD_animator.CrossFade(Animator.StringToHash("attack1"), 0.1f);
            monster_1.Talking(monster_1_dialog[GameSettingMgr.singleton.language], true, false, false);
            yield return new WaitForSeconds(1);
            monster_1.EndTalking();
            chapter3_cam.AnimEnd();

            // load next scene
            yield return new WaitForSeconds(2.5f);
            // The stage kept alive by DontDestroyOnLoad is moved 200 units up and renamed, so a
            // later GameObject.Find("stage") no longer matches it.
            GameObject stage_obj = GameObject.Find("stage");
            if (stage_obj != null)
            {
                stage_obj.transform.position = new Vector3(0, 200, 0);
                stage_obj.name = "stage_2_delete";
            }
            ddSystem.stageCtrl.DestroyStageListObj();
            // Each client sends exactly one end notice to all clients, which OnEventAnimEnd
            // counts.
            photonView.RPC("OnEventAnimEnd", PhotonTargets.All);
        }

        /// <summary>
        /// The earl's attack plays 0.5 seconds after the leader's item animation. One second later
        /// both beetles start their born animation and are placed at x 15 on two different rows one
        /// frame after that.
        /// </summary>
        private IEnumerator BornBeetrius()
        {
            yield return new WaitForSeconds(0.5f);
            evil_earl_animator.CrossFade(Animator.StringToHash("attack0"), 0.1f);
            yield return new WaitForSeconds(1f);
            beettariusC_animator.Play(Animator.StringToHash("born"));
            beettariusD_animator.Play(Animator.StringToHash("born"));
            yield return new WaitForEndOfFrame();
            beettariusC.transform.localPosition = new Vector3(15f, 0.5f, -2);
            beettariusD.transform.localPosition = new Vector3(15f, -1.3f, -2);
        }

        /// <summary>
        /// Walks mover toward tar_pos for at most 1.5 seconds, or until its world position is
        /// within 0.1 units, then returns it to idle. Direction is computed from world positions,
        /// but the step is applied to localPosition.
        /// </summary>
        private IEnumerator MoveToTarget(Creature mover, Vector3 tar_pos)
        {
            Animator anim = mover.GetComponent<Animator>();
            anim.CrossFade(Animator.StringToHash("run"), 0.1f);
            float timer = 0;
            while (timer < 1.5f)
            {
                Vector3 diff = tar_pos - mover.transform.position;
                // The vertical difference is doubled before normalizing, and the y step is scaled
                // by 0.6 afterwards. For a target 3 right and 1 up, diff becomes (3, 2),
                // normalized to about (2.50, 1.66). The mover then travels about 2.50 units per
                // second in x and 1.0 in y.
                diff.y *= 2;
                diff.z = 0;
                diff = diff.normalized * 3;
                Vector3 pos = mover.transform.localPosition;
                pos.x += diff.x * Time.deltaTime;
                pos.y += diff.y * Time.deltaTime * 0.6f;
                mover.transform.localPosition = pos;
                float dist = MyMath.Distance(tar_pos, mover.transform.position);
                if (dist < 0.1f)
                {
                    break;
                }
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            anim.CrossFade(Animator.StringToHash("idle"), 0.1f);
        }
    }
}
