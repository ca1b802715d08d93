/*
 * Runs a two-stage demon lord boss fight whose AI logic runs only on the Photon master client.
 * Update waits for every hero to come near, then runs the update method for the current phase
 * (platform, normal fly, corner fly or walk); each one counts down timers, steers through the
 * monster's move handler and starts animator attacks. Phase changes play "discover", set
 * m_isStateChanging and finish in an RPC that swaps in an override controller through
 * ChangeAnimTimer, which clears the flag a second later. Attack handlers named Evt… run on the
 * master and broadcast RPCs, so each client spawns its own bullets and explosions from shared
 * positions or seeds. After death, coroutines move the boss to phase_3_pos, walk every owned hero
 * into place, count their arrival reports on the master, play player and boss dialogue and then
 * the death animation, while EvtTurnToP2 brings in the second-stage parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// Boss AI for the demon lord's first stage; the second stage is started through
    /// AI_Boss_DemonLord_Final on p2_body once EvtTurnToP2 runs.
    /// </summary>
    public class AI_Boss_DemonLord : BossAI
    {
        /// <summary>
        /// Top-level phases held in m_state; None waits for every hero to come within 14 units, and
        /// Fly and Walk are set by their RPC handlers, OnEventOvrdToFlyAnim and
        /// OnEventOvrdToWalkAnim.
        /// </summary>
        public enum BossState
        {
            None = 0,
            On_Platform,
            Fly,
            Walk,
        }

        #region anim
        public AnimationClip idle;//0
        public AnimationClip idle_On_Platform;//1
        public AnimationClip fly_idle;//2
        public AnimationClip flying;//3
        public AnimationClip landing;//4
        public AnimationClip changePhase_1;//5
        public AnimationClip phase_1_atk;//6
        public AnimationClip charge_shoot;//7
        public AnimationClip combo_shoot;//8
        public AnimationClip evil_explosion;//9
        public AnimationClip flying_atk_charge;
        public AnimationClip flying_atk_bullet;
        #endregion

        /// <summary>
        /// Given to each fly bullet as born_height in OnEventBornFlyBullet.
        /// </summary>
        float fly_bullet_height = 3.5f;

        /// <summary>
        /// Prefabs chosen by a 0–99 roll in UpdateFly and UpdateWalk (20% soldier, 20% mage, 30%
        /// imp, 30% dog) and created by name through PhotonNetwork.Instantiate, so each name must
        /// match a networked prefab resource.
        /// </summary>
        public GameObject demon_soldier;
        public GameObject demon_mage;
        public GameObject demon_imp;
        public GameObject demon_dog;

        public BoxCollider2D summon_area;
        /// <summary>
        /// Spawn point for every demon summoned during the Fly and Walk phases.
        /// </summary>
        public Transform join_pos;
        /// <summary>
        /// Enabled when the fight begins, together with the camera limits below.
        /// </summary>
        public BoxCollider2D air_wall;
        /// <summary>
        /// Packed camera bounds: x is written to cam_min_x and y to cam_max_x.
        /// </summary>
        public Vector2 cam_limit;

        /// <summary>
        /// Set by PaintingEnd; Update does nothing until it is true.
        /// </summary>
        bool m_isStart;

        /// <summary>
        /// Latched the first time the monster is found not alive; after that Update returns early
        /// on every client and the death sequence is left to BossDie and its coroutines.
        /// </summary>
        bool m_isBossDIe;
        BossState m_state;
        /// <summary>
        /// True from the moment a phase method starts the "discover" transition until one second
        /// after ChangeAnimTimer installs the next controller; every phase update returns at once
        /// while it is set.
        /// </summary>
        bool m_isStateChanging;
        public BossState State { get { return m_state; } }

        Monster monster;
        MonsterAnim monsterAnim;
        DDSystem ddSystem;
        DamageInfo m_damageInfo;
        /// <summary>
        /// Nearest hero, looked up at once when null and otherwise re-picked every second through
        /// reset_target_timer, which all three moving phases share.
        /// </summary>
        Transform atk_target;
        float reset_target_timer;

        /// <summary>
        /// Boss position sampled once per master Update before the phase methods run; their bounds
        /// and distance checks read this copy.
        /// </summary>
        Vector3 m_boss_pos;

        /// <summary>
        /// Intro lines, each a per-language string; BeforeBossPainting shows them in order and
        /// Start sums their lengths to time the boss painting.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> m_startDialog;
        int m_currentStartDialogIndex;

        /// <summary>
        /// Lines the boss speaks in BeginP2Talking, after the player's line and before the death
        /// animation.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> m_deadDialog;
        int m_currentDeadDialogIndex;

        /// <summary>
        /// One entry, chosen at random on the master, is spoken by a random living hero before the
        /// boss's dead dialogue.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> player_dialog;

        /// <summary>
        /// Override controllers are never assigned directly; ChangeAnimTimer installs a fresh copy
        /// of them.
        /// </summary>
        public AnimatorOverrideController OnPlatform_ovrd;
        /// <summary>
        /// Base seconds between demon summons, chosen by hero count in Start and scaled by
        /// CD_Interval; each summon waits a random multiple of it.
        /// </summary>
        float join_demon_interval;
        float join_demon_timer;
        float platform_atk_interval;
        float platform_atk_timer;
        /// <summary>
        /// Multiplier on the boss attack for the explosion cast under a random hero in
        /// EvtPhase1AtkCastExplosion.
        /// </summary>
        float phase_1_atk_damage_factor;

        public AnimatorOverrideController fly_ovrd;

        /// <summary>
        /// Seconds left in the Fly phase, rolled 3–5 on entry; once it runs out, the next idle
        /// frame starts the "discover" transition.
        /// </summary>
        float fly_timer;

        float fly_bullet_interval;
        float fly_bullet_timer;

        float fly_charge_interval;
        float fly_charge_timer;

        public GameObject fly_bullet_prefab;
        float fly_bullet_damage_factor;
        float fly_speed;

        public Vector2 fly_limit_x;
        public Vector2 fly_limit_y;

        /// <summary>
        /// Normal-fly movement flags; UpdateFly checks them in the order to-point, rest, to-target,
        /// away-from-target, so only the first one set acts in a frame.
        /// </summary>
        bool is_fly_to_p;
        Vector3 fly_to_p;

        bool is_fly_rest;
        float fly_rest_timer;

        bool is_fly_to_t;
        bool is_fly_away_t;

        /// <summary>
        /// Scratch list of aim points, created on first use and cleared at each call of
        /// EvtFlyBulletAtk.
        /// </summary>
        List<Vector3> suit_bullet_pos_list;

        /// <summary>
        /// Chooses UpdateAnotherFly (corner bullet then charge) over UpdateFly while in Fly; rolled
        /// 50/50 on entering Fly and set again after a normal-fly rest.
        /// </summary>
        public bool isAnother_fly;
        /// <summary>
        /// Set while the corner pattern's charge (attack1) plays; the next idle frame after that
        /// returns the boss to UpdateFly.
        /// </summary>
        bool ready_to_normal;
        bool isToCorner;
        /// <summary>
        /// The two corner points, filled in Start; to_corner_p is drawn from them.
        /// </summary>
        List<Vector2> corner_list;
        Vector2 to_corner_p;

        /// <summary>
        /// One-shot requests consumed on the next idle frame of UpdateAnotherFly: the bullet after
        /// reaching a corner, the charge after the bullet.
        /// </summary>
        bool fly_do_bullet;
        bool fly_do_charge;
        /// <summary>
        /// Vector to the target captured when the charge starts, with its y tripled; it becomes the
        /// dash direction once attack1 plays.
        /// </summary>
        Vector2 fly_charge_dir;

        public AnimatorOverrideController walk_ovrd;

        /// <summary>
        /// Seconds left in the Walk phase, rolled 8–13 on entry.
        /// </summary>
        float walk_timer;
        //-----------------------
        float walk_bullet_interval;
        float walk_bullet_timer;

        float walk_charge_interval;
        float walk_charge_timer;

        float walk_bullet_damage_factor;

        public GameObject walk_bullet_prefab;

        /// <summary>
        /// Walk movement flags, checked in the order rest, to-point, to-target, away-from-target,
        /// like the fly ones.
        /// </summary>
        bool is_walk_rest;
        float walk_rest_timer;

        bool is_walk_to_p;

        bool is_walk_to_t;
        bool is_walk_away_t;

        Vector2 walk_to_p;

        float walk_speed;

        /// <summary>
        /// Set to 0.2 after each walk attack; while it is positive the movement block runs only in
        /// "idle", not in "move".
        /// </summary>
        float walk_beginAtk_timer;

        /// <summary>
        /// Point the boss moves to after it dies, in BossToPhase3Pos.
        /// </summary>
        public Transform phase_3_pos;

        /// <summary>
        /// Positions EvtTurnToP2 gives the second-stage parts; until then Start keeps them at (60,
        /// 60, 0).
        /// </summary>
        public Vector3 p2_body_pos;
        public Vector3 p2_lHand_pos;
        public Vector3 p2_rHand_pos;

        public GameObject p2_body;
        public GameObject p2_lHand;
        public GameObject p2_rHand;
        public GameObject p2_environment;


        /// <summary>
        /// Returns the current start line in the current language and then advances the index; call
        /// IsEndStartDialog first, since reading past the end throws from the list indexer.
        /// </summary>
        string NextStartDialog()
        {
            return m_startDialog[m_currentStartDialogIndex++][GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// True once every start line has been used, and at once for an empty list.
        /// </summary>
        bool IsEndStartDialog()
        {
            if (m_currentStartDialogIndex >= m_startDialog.Count)
                return true;
            return false;
        }

        /// <summary>
        /// Dead-dialogue version of NextStartDialog, with the same rule of checking IsEndDeadDialog
        /// first.
        /// </summary>
        string NextDeadDialog()
        {
            return m_deadDialog[m_currentDeadDialogIndex++][GameSettingMgr.singleton.language];
        }

        bool IsEndDeadDialog()
        {
            if (m_currentDeadDialogIndex >= m_deadDialog.Count)
                return true;
            return false;
        }

        /// <summary>
        /// Runs before the fight: finds components, sets timings by hero count and difficulty
        /// scale, hides the second-stage parts and sends the intro length to the stage controller.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            this.monster = GetComponent<Monster>();
            this.monsterAnim = GetComponent<MonsterAnim>();
            this.ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            this.m_damageInfo = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            // A solo player gets longer cooldowns than a group, e.g. platform attack 4 s vs 3 s
            // and walk charge 6 s vs 5.5 s; the fly bullet interval is 2.5 s in both.
            int hero_num = this.ddSystem.heros.Count;
            if (hero_num == 1)
            {
                this.join_demon_interval = 8.0f;
                this.platform_atk_interval = 4.0f;
                this.fly_bullet_interval = 2.5f;
                this.fly_charge_interval = 3.5f;
                this.walk_bullet_interval = 3.5f;
                this.walk_charge_interval = 6.0f;

            }
            else
            {
                this.join_demon_interval = 5.0f;
                this.platform_atk_interval = 3.0f;
                this.fly_bullet_interval = 2.5f;
                this.fly_charge_interval = 3.3f;
                this.walk_bullet_interval = 3.3f;
                this.walk_charge_interval = 5.5f;
            }

            // Difficulty scaling by multiplication; with CD_Interval 1.2 a group's platform
            // interval becomes 3 × 1.2 = 3.6 s.
            this.join_demon_interval *= GameSettingMgr.singleton.CD_Interval;
            this.platform_atk_interval *= GameSettingMgr.singleton.CD_Interval;
            this.fly_bullet_interval *= GameSettingMgr.singleton.CD_Interval;
            this.fly_charge_interval *= GameSettingMgr.singleton.CD_Interval;
            this.walk_bullet_interval *= GameSettingMgr.singleton.CD_Interval;
            this.walk_charge_interval *= GameSettingMgr.singleton.CD_Interval;

            // Damage factors applied to propertiesInspector.attack and truncated to int at each
            // use.
            this.phase_1_atk_damage_factor = 1.2f;
            this.fly_bullet_damage_factor = 1.0f;

            // First delays; these timers count down only in their own phase method and are reset
            // only when they fire, so leftover time carries across phase changes.
            this.join_demon_timer = 1.0f;

            this.fly_bullet_timer = 0.3f;

            this.fly_charge_timer = 5.0f;

            this.walk_bullet_timer = 0.5f;

            this.walk_charge_timer = 3.0f;

            this.walk_bullet_damage_factor = 0.9f;

            // Base speeds, scaled per move: normal fly uses 1.5× to a point and 2× away, corner
            // fly 2.5×, walk 1.3× to a point and 1.1× away.
            this.fly_speed = 4.0f;
            this.walk_speed = 4.0f;

            // Corner targets in world units for the corner-fly pattern.
            this.corner_list = new List<Vector2>();
            this.corner_list.Add(new Vector2(17, 0.0f));
            this.corner_list.Add(new Vector2(-1, 0.0f));

            // Keeps the second-stage body and hands out of view until EvtTurnToP2 places them.
            Vector3 direc_pos = new Vector3(60, 60, 0);
            p2_body.transform.position = direc_pos;
            p2_lHand.transform.position = direc_pos;
            p2_rHand.transform.position = direc_pos;
            // Sums the characters of all start lines in the current language; e.g. three
            // 40-character lines give 120 × 0.04 + 2.3 = 7.1 s before the painting can show.
            int char_num = 0;
            for (int i = 0; i < m_startDialog.Count; i++)
            {
                char_num += m_startDialog[i][GameSettingMgr.singleton.language].Length;
            }

            BossStageCtrl bossStageCtrl = GameObject.Find("BossStageCtrl").GetComponent<BossStageCtrl>();
            bossStageCtrl.can_show_boss_painting_timer = char_num * 0.04f + 2.3f;
        }

        /// <summary>
        /// Starts the intro by name, because StopCoroutine with a string only stops coroutines that
        /// were started with that same string, as StopPainting does.
        /// </summary>
        public override void StartAnim()
        {
            base.StartAnim();

            StartCoroutine("BeforeBossPainting");
        }

        /// <summary>
        /// Shows each intro line for its length × 0.04 + 1 s, e.g. 25 characters stay 2 s; the
        /// length is read before NextStartDialog advances the index, so it belongs to the line
        /// being shown.
        /// </summary>
        IEnumerator BeforeBossPainting()
        {
            while (!IsEndStartDialog())
            {
                monsterAnim.Talking();
                int lengthDialog = m_startDialog[m_currentStartDialogIndex][GameSettingMgr.singleton.language].Length;
                monster.Talking(NextStartDialog(), true, false, false);
                yield return new WaitForSeconds(lengthDialog * 0.04f + 1.0f);
            }
            // After the last line: back to idle, end the bubble, then after 0.8 s fade to
            // "attack1".
            monsterAnim.animator.CrossFade("idle", 0.1f);
            monster.EndTalking();
            yield return new WaitForSeconds(0.8f);
            monsterAnim.animator.CrossFade("attack1", 0.1f);
        }

        [DoNotRenameAttribute()]
        public override void PaintingEnd()
        {
            // Opens the gate in Update; the fight logic starts only from here.
            base.PaintingEnd();
            //finish
            m_isStart = true;
        }

        /// <summary>
        /// Cuts the intro short and jumps straight to "attack1" without the 0.8 s idle pause;
        /// m_isStart is still left to PaintingEnd.
        /// </summary>
        public override void StopPainting()
        {
            base.StopPainting();
            StopCoroutine("BeforeBossPainting");

            Debug.Log("stop");
            monster.EndTalking();
            monsterAnim.animator.CrossFade("attack1", 0.1f);
        }

        //-------------------------------------------------

        [PunRPC]
        protected void OnEventSetupCameraLimit()
        {
            this.air_wall.enabled = true;
            this.ddSystem.camCtrl.cam_min_x = cam_limit.x;
            this.ddSystem.camCtrl.cam_max_x = cam_limit.y;
        }

        /// <summary>
        /// Per-frame driver; the gates run in order, and the alive check sits before the master
        /// check so every client latches m_isBossDIe.
        /// </summary>
        void Update()
        {
            if (false == this.photonView.isActived)
            {
                return;
            }

            if (false == m_isStart)
            {
                return;
            }

            if (m_isBossDIe)
            {
                return;
            }

            // On the frame death is detected, the code goes on, so the master still runs one last
            // phase update.
            if (false == this.monster.IsAlive)
            {
                m_isBossDIe = true;
            }

            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            // tmp starts true and any non-null hero farther than 14 units clears it; with no hero
            // entries the fight starts at once, and null entries are skipped.
            bool tmp = true;
            switch (m_state)
            {
                case BossState.None:
                    {
                        tmp = true;
                        for (int i = 0; i < ddSystem.heros.Count; i++)
                        {
                            if (ddSystem.heros[i] != null)
                            {
                                if (MyMath.Distance(ddSystem.heros[i].transform.position, this.transform.position) > 14.0f)
                                {
                                    tmp = false;
                                }
                            }
                        }
                        if (tmp)
                        {
                            // The master applies the limits right away and the RPC repeats them on
                            // all clients.
                            m_state = BossState.On_Platform;
                            this.air_wall.enabled = true;
                            this.ddSystem.camCtrl.cam_min_x = cam_limit.x;
                            this.ddSystem.camCtrl.cam_max_x = cam_limit.y;
                            this.photonView.RPC("OnEventSetupCameraLimit", PhotonTargets.All);
                        }

                    }
                    break;
            }

            // The position is taken after the None check and before the phase dispatch, so every
            // phase method reads the same frame's position.
            m_boss_pos = this.transform.position;
            switch (m_state)
            {
                case BossState.On_Platform:
                    {
                        UpdateOnPlatform();
                    }
                    break;

                // Fly has two patterns chosen by isAnother_fly; they share atk_target,
                // reset_target_timer and the corner fields.
                case BossState.Fly:
                    {
                        if (false == this.isAnother_fly)
                        {
                            UpdateFly();
                        }
                        else
                        {
                            UpdateAnotherFly();
                        }
                    }
                    break;

                case BossState.Walk:
                    {
                        UpdateWalk();
                    }
                    break;
            }
        }

        //------------------
        void OvrtToOnPlatform()
        {
            // Only the master may broadcast phase changes; other clients get them through the RPC.
            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            this.photonView.RPC("OnEventOvrdToOnPlatform", PhotonTargets.All);
        }

        [PunRPC]
        protected void OnEventOvrdToOnPlatform()
        {
            // The RPC sets m_state at once on every client, but the phase logic stays paused until
            // ChangeAnimTimer clears m_isStateChanging.
            StartCoroutine(ChangeAnimTimer(OnPlatform_ovrd));
            m_state = BossState.On_Platform;
        }

        [DoNotRenameAttribute()]
        void EvtOvrdToFlyAnim()
        {
            // Master-only entry to the Fly phase; the sorting is restored here and again in the
            // RPC handler, which also runs on the master.
            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            GetComponent<BossDemonLord_sortingFront>().RecoverSortingEntity();
            this.photonView.RPC("OnEventOvrdToFlyAnim", PhotonTargets.All);
        }

        [PunRPC]
        protected void OnEventOvrdToFlyAnim()
        {
            GetComponent<BossDemonLord_sortingFront>().RecoverSortingEntity();
            StartCoroutine(ChangeAnimTimer(fly_ovrd));
            m_state = BossState.Fly;

            // Doubles the estimated speed on every entry to Fly; entering Walk resets it through
            // ResetMaxEstimatespeed.
            monster.MaxEstimatespeed *= 2.0f;

            // Random values here are rolled separately on each client, but only the master's copy
            // matters, since only it runs the phase updates.
            fly_timer = Random.Range(3.0f, 5.0f);

            monster.m_isCalculHardValue = false;

            if (Random.Range(0, 2) == 0)
            {
                this.isAnother_fly = true;
            }
            else
            {
                this.isAnother_fly = false;
            }

            // Every entry starts the corner pattern from its first step, heading to a randomly
            // chosen corner, if isAnother_fly was rolled true.
            this.ready_to_normal = false;
            this.isToCorner = true;
            this.to_corner_p = corner_list[Random.Range(0, corner_list.Count)];
        }

        [DoNotRenameAttribute()]
        void EvtOvrdToWalkAnim()
        {
            // Master-only entry to the Walk phase, sent to all clients as OnEventOvrdToWalkAnim.
            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            this.photonView.RPC("OnEventOvrdToWalkAnim", PhotonTargets.All);
        }

        [PunRPC]
        protected void OnEventOvrdToWalkAnim()
        {
            StartCoroutine(ChangeAnimTimer(walk_ovrd));
            m_state = BossState.Walk;
            monster.ResetMaxEstimatespeed();

            // Walk lasts 8–13 s and turns hard-value calculation back on; UpdateWalk turns it off
            // again when the phase ends.
            walk_timer = Random.Range(8.0f, 13.0f);
            monster.m_isCalculHardValue = true;
        }

        /// <summary>
        /// Swaps in an instantiated copy of the given override controller, so the asset itself is
        /// not the one being played.
        /// </summary>
        IEnumerator ChangeAnimTimer(AnimatorOverrideController anim_controller)
        {
            Debug.LogWarning(anim_controller.name);
            AnimatorOverrideController ovrdCtrl = GameObject.Instantiate(anim_controller);
            // MonsterAnim stays disabled while the new controller is forced into "idle" at time 0,
            // evaluated at once and rebound, and is enabled again after two end-of-frame waits.
            monsterAnim.animator.runtimeAnimatorController = ovrdCtrl as RuntimeAnimatorController;
            monsterAnim.enabled = false;
            monsterAnim.animator.Play("idle", 0, 0);
            monsterAnim.animator.Update(0);
            monsterAnim.animator.Rebind();

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            monsterAnim.enabled = true;

            // A one-second grace after the swap before the phase update runs again.
            yield return new WaitForSeconds(1.0f);
            m_isStateChanging = false;
        }

        /// <summary>
        /// Platform phase: periodic attack0 plus a move into the next phase once the monster layer
        /// has exactly four children.
        /// </summary>
        void UpdateOnPlatform()
        {
            // During the transition, once "discover" is past 55% of its length, a −8 x offset is
            // applied each frame so the boss leaves the platform.
            if (m_isStateChanging)
            {
                if (false == monsterAnim.isNotInState("discover"))
                {
                    float normalized = monsterAnim.cur_stateInfo.normalizedTime;
                    if (normalized > 0.55f)
                    {
                        monster.moveHandler.offset_x = -8.0f;
                    }
                }
                return;
            }

            // platform_atk_timer starts at 0, so the first attack fires on the first platform
            // frame; after that it waits 0.8–1.2 × interval, e.g. 2.4–3.6 s for a 3 s interval.
            platform_atk_timer -= Time.deltaTime;
            if (platform_atk_timer < 0)
            {
                platform_atk_timer = Random.Range(0.8f, 1.2f) * platform_atk_interval;
                monsterAnim.attack0();
            }

            // The check only starts the transition from "idle"; in any other state it is tried
            // again next frame.
            if (this.ddSystem.stageCtrl.cur_stage.monster_layer.childCount == 4)
            {
                if (false == monsterAnim.isNotInState("idle"))
                {
                    monsterAnim.animator.Play("discover", 0, 0);
                    m_isStateChanging = true;
                }
            }
        }

        /// <summary>
        /// Creates a networked demon at pos aimed at the nearest hero, facing it (or facing −1 with
        /// no hero), with no drops, half hp and 80% attack, e.g. attack 12 becomes 9.
        /// </summary>
        void SpawnDemon(GameObject demon_prefab, Vector3 pos)
        {
            // The position is set again after Instantiate so the object sits exactly at pos
            // locally.
            GameObject demo_obj = PhotonNetwork.Instantiate(demon_prefab.name, pos, Quaternion.identity, 0);
            demo_obj.transform.position = pos;
            Transform attack_hero = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer, demo_obj.transform);
            MonsterAI demon_AI = demo_obj.GetComponent<MonsterAI>();
            demon_AI.setAttackTarget(attack_hero);

            Monster demon = demo_obj.GetComponent<Monster>();
            demon.m_isDropThings = false;
            if (attack_hero != null)
            {
                if (attack_hero.position.x > pos.x)
                {
                    demon.changeDir(1);
                }
                else
                {
                    demon.changeDir(-1);
                }
            }
            else
            {
                demon.changeDir(-1);
            }

            MonsterData demon_data = demo_obj.GetComponent<MonsterData>();
            demon_data.hp = demon_data.hp / 2;
            demon_data.attack = (int)(demon_data.attack * 0.8f);
        }

        /// <summary>
        /// Waits delay seconds, then spawns the given prefab at summon_pos through SpawnDemon.
        /// </summary>
        IEnumerator SummonDemonDelay(Vector3 summon_pos, float delay, GameObject demon_prefab)
        {
            yield return new WaitForSeconds(delay);
            SpawnDemon(demon_prefab, summon_pos);
        }

        /// <summary>
        /// Master only: explodes under a random hero's feet, 0.03 below them, for attack × 1.2,
        /// e.g. 50 becomes 60.
        /// </summary>
        [DoNotRenameAttribute()]
        void EvtPhase1AtkCastExplosion()
        {
            if (PhotonNetwork.isMasterClient)
            {
                if (this.ddSystem.heros.Count > 0)
                {
                    int rand_index = Random.Range(0, this.ddSystem.heros.Count);
                    Vector3 pos = this.ddSystem.heros[rand_index].transform.position;
                    pos.y -= 0.03f;
                    monster.BornExplosion("demon_power_explode", pos, (int)(monster.propertiesInspector.attack * phase_1_atk_damage_factor));
                }
            }
        }

        /// <summary>
        /// Normal fly: keep a target, summon allies when more than one hero is present, move only
        /// while idle, then check bullet, charge and phase timers.
        /// </summary>
        void UpdateFly()
        {
            if (m_isStateChanging)
            {
                return;
            }

            // Looks up the target at once when it is null, otherwise every 1 s, so a nearer hero
            // takes over within a second.
            if (null == atk_target)
            {
                atk_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform);
            }
            else
            {
                this.reset_target_timer -= Time.deltaTime;
                if (this.reset_target_timer < 0)
                {
                    this.reset_target_timer = 1.0f;
                    atk_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform);
                }
            }

            // With no hero left in the hero layer, the frame ends here and no timer runs.
            if (null == atk_target)
            {
                return;
            }

            // Summons only happen with more than one hero; each wait is 1.2–2.0 × interval, e.g.
            // 6–10 s for an interval of 5.
            if (this.ddSystem.heros.Count > 1)
            {
                join_demon_timer -= Time.deltaTime;
                if (join_demon_timer < 0)
                {
                    join_demon_timer = Random.Range(1.2f, 2.0f) * join_demon_interval;//---
                                                                    /// spawn
                    int rand_demon = Random.Range(0, 100);
                    GameObject demon_prefab = null;
                    if (rand_demon < 20)
                    {
                        demon_prefab = this.demon_soldier;
                    }
                    else if (rand_demon < 40)
                    {
                        demon_prefab = this.demon_mage;
                    }
                    else if (rand_demon < 70)
                    {
                        demon_prefab = this.demon_imp;
                    }
                    else
                    {
                        demon_prefab = this.demon_dog;
                    }
                    SpawnDemon(demon_prefab, join_pos.position);
                }
            }

            // 3D distance to the target, used by the approach, retreat and hover choices below.
            float dist = MyMath.Distance(this.transform.position, atk_target.position);

            // Movement decisions are made only in "idle"; first the boss turns when getDir() times
            // the x gap to the target is negative, meaning the target is behind it.
            if (false == monsterAnim.isNotInState("idle"))
            {
                if (monster.getDir() * (atk_target.position.x - this.transform.position.x) < 0)
                {
                    this.monster.moveHandler.needTurn = true;
                }

                // Moves to a chosen point at 1.5× speed; arriving within 0.5 starts a 1–2 s rest,
                // and that frame's move is still applied.
                if (is_fly_to_p)
                {
                    float dist_target = MyMath.Distance(this.transform.position, fly_to_p);
                    if (dist_target < 0.5f)
                    {
                        is_fly_to_p = false;
                        is_fly_rest = true;
                        fly_rest_timer = Random.Range(1.0f, 2.0f);
                    }

                    Vector2 move_dir = MyAI.moveToTargetYPreferred(fly_to_p, this.transform.position, fly_speed * 1.5f);
                    monster.moveHandler.offset_x = move_dir.x;
                    monster.moveHandler.offset_y = move_dir.y;
                }
                else if (is_fly_rest)
                {
                    fly_rest_timer -= Time.deltaTime;
                    if (fly_rest_timer < 0.0f)
                    {
                        is_fly_rest = false;
                        if (Random.Range(0, 10) < 5)
                        {
                            isAnother_fly = true;
                            ready_to_normal = false;
                            isToCorner = true;
                            to_corner_p = corner_list[Random.Range(0, corner_list.Count)];
                        }
                    }
                }
                else if (is_fly_to_t)
                {
                    Vector2 move_dir = MyAI.moveToTargetYPreferred(atk_target, this.transform, fly_speed, 3);
                    monster.moveHandler.offset_x = move_dir.x;
                    monster.moveHandler.offset_y = move_dir.y;

                    if (dist < 4.0f)
                    {
                        is_fly_to_t = false;
                        is_fly_to_p = false;
                        is_fly_away_t = false;
                        is_fly_rest = true;
                        fly_rest_timer = Random.Range(0.5f, 2.0f);
                    }
                }
                else if (is_fly_away_t)
                {
                    Vector2 move_dir = MyAI.moveAwayTarget(this.atk_target, this.transform, fly_speed * 2.0f);
                    monster.moveHandler.offset_x = move_dir.x;
                    monster.moveHandler.offset_y = move_dir.y;

                    if (dist > 6.5f)
                    {
                        is_fly_away_t = false;
                        is_fly_to_p = false;
                        is_fly_to_t = false;
                        is_fly_rest = true;
                        fly_rest_timer = Random.Range(0.5f, 2.0f);
                    }
                }
                else
                {
                    if (dist > 7.5f || Mathf.Abs(m_boss_pos.y - atk_target.position.y) > 1.5f)
                    {
                        is_fly_to_t = true;
                    }
                    else if (dist < 2.0f)
                    {
                        is_fly_away_t = true;
                    }
                }

                // Going past a horizontal limit starts a to-point move back inside: 4–10 units
                // right past the left limit, or an offset between −4 and −10 past the right one,
                // with ±1 y jitter clamped to fly_limit_y.
                if (false == is_fly_to_p)
                {
                    if (m_boss_pos.x < fly_limit_x.x)
                    {
                        is_fly_to_p = true;
                        fly_to_p = this.transform.position;
                        fly_to_p.x += Random.Range(4.0f, 10.0f);
                        fly_to_p.y += Random.Range(-1.0f, 1.0f);

                        if (fly_to_p.y > fly_limit_y.y)
                        {
                            fly_to_p.y = fly_limit_y.y;
                        }
                        else if (fly_to_p.y < fly_limit_y.x)
                        {
                            fly_to_p.y = fly_limit_y.x;
                        }
                    }
                    else if (m_boss_pos.x > fly_limit_x.y)
                    {
                        is_fly_to_p = true;
                        fly_to_p = this.transform.position;
                        fly_to_p.x += Random.Range(-4.0f, -10.0f);
                        fly_to_p.y += Random.Range(-1.0f, 1.0f);

                        if (fly_to_p.y > fly_limit_y.y)
                        {
                            fly_to_p.y = fly_limit_y.y;
                        }
                        else if (fly_to_p.y < fly_limit_y.x)
                        {
                            fly_to_p.y = fly_limit_y.x;
                        }
                    }
                }

                // Vertical limits cancel only the part of offset_y that would push further out, so
                // moving back inward still works.
                if (m_boss_pos.y < fly_limit_y.x)
                {
                    if (monster.moveHandler.offset_y < 0)
                    {
                        monster.moveHandler.offset_y = 0;
                    }
                }
                else if (m_boss_pos.y > fly_limit_y.y)
                {
                    if (monster.moveHandler.offset_y > 0)
                    {
                        monster.moveHandler.offset_y = 0;
                    }
                }
            }

            {
                // During attack1 with a dash under way, the dash stops when the boss reaches the
                // left limit facing left, or 1 unit before the right limit facing right; the zero
                // speed is sent to the other clients.
                if (false == monsterAnim.isNotInState("attack1"))
                {
                    if (this.monster.isDashFont)
                    {
                        if (m_boss_pos.x < fly_limit_x.x)
                        {
                            if (monster.getDir() < 0)
                            {
                                this.monster.dashFront_speed = 0.0f;
                                photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, this.monster.dashFront_speed);
                            }
                        }
                        else if (m_boss_pos.x > fly_limit_x.y - 1.0f)
                        {
                            if (monster.getDir() > 0)
                            {
                                this.monster.dashFront_speed = 0.0f;
                                photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, this.monster.dashFront_speed);
                            }
                        }
                    }
                }
            }

            // When the bullet timer is due and the boss is idle, attack0 is used if some hero is
            // ahead 1–6 units in x and within 1.5 in y, and attack2 otherwise; in other animation
            // states the timer stays negative and fires on the next idle frame.
            fly_bullet_timer -= Time.deltaTime;
            if (fly_bullet_timer < 0)
            {
                if (false == monsterAnim.isNotInState("idle"))
                {
                    bool heros_in_defray = false;
                    for (int i = 0; i < ddSystem.heros.Count; i++)
                    {
                        if (ddSystem.heros[i] != null)
                        {
                            Vector3 t_pos = ddSystem.heros[i].transform.position;
                            float ugly_x = t_pos.x - this.transform.position.x;
                            float ugly_y = t_pos.y - this.transform.position.y;

                            float ugly_abs_x = Mathf.Abs(ugly_x);
                            float ugly_abs_y = Mathf.Abs(ugly_y);

                            if (ugly_x * monster.getDir() > 0)
                            {
                                if (ugly_abs_x > 1.0f)
                                {
                                    if (ugly_abs_x < 6.0f)
                                    {
                                        if (ugly_abs_y < 1.5f)
                                        {
                                            heros_in_defray = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (heros_in_defray)
                    {
                        fly_bullet_timer = Random.Range(0.8f, 1.2f) * fly_bullet_interval;
                        monsterAnim.attack0();
                    }
                    else
                    {
                        fly_bullet_timer = Random.Range(0.8f, 1.2f) * fly_bullet_interval;
                        monsterAnim.attack2();
                    }

                }
            }

            // A charge (attack1) needs a hero ahead more than 6 units in x and within 1 in y;
            // without one the timer is not reset, so the check repeats every idle frame.
            fly_charge_timer -= Time.deltaTime;
            if (fly_charge_timer < 0.0f)
            {
                if (false == monsterAnim.isNotInState("idle"))
                {
                    bool heros_in_rect = false;
                    for (int i = 0; i < ddSystem.heros.Count; i++)
                    {
                        if (ddSystem.heros[i] != null)
                        {
                            Vector3 t_pos = ddSystem.heros[i].transform.position;
                            float ugly_x = t_pos.x - this.transform.position.x;
                            float ugly_y = t_pos.y - this.transform.position.y;

                            float ugly_abs_x = Mathf.Abs(ugly_x);
                            float ugly_abs_y = Mathf.Abs(ugly_y);

                            if (ugly_x * monster.getDir() > 0)
                            {
                                if (ugly_abs_x > 6.0f)
                                {
                                    if (ugly_abs_y < 1.0f)
                                    {
                                        heros_in_rect = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (heros_in_rect)
                    {
                        fly_charge_timer = Random.Range(0.8f, 1.2f) * fly_charge_interval;
                        monsterAnim.attack1();
                    }
                }
            }

            //---
            fly_timer -= Time.deltaTime;
            if (fly_timer < 0)
            {
                if (false == monsterAnim.isNotInState("idle"))
                {
                    monsterAnim.animator.CrossFade("discover", 0.1f);
                    m_isStateChanging = true;
                }
            }
        }

        [DoNotRenameAttribute()]
        void EvtFlyBulletAtk()
        {
            // Master only; the aim point is worked out here and sent so every client spawns the
            // same bullet.
            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (null == suit_bullet_pos_list)
            {
                suit_bullet_pos_list = new List<Vector3>();
            }

            suit_bullet_pos_list.Clear();

            // Normal pattern: aims at heroes ahead 2–7 units in x whose y gap fits a cone of 1.2 +
            // 0.1 × x gap, e.g. 1.7 at 5 units, jittered by ±2.5 in x and ±0.6 in y.
            if (false == isAnother_fly)
            {
                ///优先打玩家
                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    if (ddSystem.heros[i] != null)
                    {
                        Vector3 t_pos = ddSystem.heros[i].transform.position;
                        float ugly_x = t_pos.x - this.transform.position.x;
                        float ugly_y = t_pos.y - this.transform.position.y;

                        float ugly_abs_x = Mathf.Abs(ugly_x);
                        float ugly_abs_y = Mathf.Abs(ugly_y);

                        if (monster.getDir() * ugly_x > 0)
                        {
                            if (ugly_abs_x > 2.0f)
                            {
                                if (ugly_abs_x < 7.0f)
                                {
                                    if (ugly_abs_y < 1.2f + ugly_abs_x * 0.1f)
                                    {
                                        //zhui
                                        t_pos.x += Random.Range(-2.5f, 2.5f);
                                        t_pos.y += Random.Range(-0.6f, 0.6f);

                                        suit_bullet_pos_list.Add(t_pos);
                                    }
                                }
                            }
                        }
                    }
                }

                // A random candidate is used; with none, the shot lands 2–9 units in front of the
                // boss with ±1 y jitter.
                Vector3 bullet_t_pos = Vector3.zero;
                if (suit_bullet_pos_list.Count > 0)
                {
                    bullet_t_pos = suit_bullet_pos_list[Random.Range(0, suit_bullet_pos_list.Count)];
                }
                else
                {
                    bullet_t_pos = this.transform.position;
                    bullet_t_pos.x += Random.Range(2.0f, 9.0f) * monster.getDir();
                    bullet_t_pos.y += Random.Range(-1.0f, 1.0f);
                }
                this.photonView.RPC("OnEventBornFlyBullet", PhotonTargets.All, bullet_t_pos);
            }
            else
            {
                ///随机一个玩家
                Vector3 t_pos = Vector3.zero;
                // Corner pattern: a random hero index with ±2.5/±0.5 jitter; if that entry is null
                // the aim point stays at Vector3.zero, the world origin.
                int rand_index = Random.Range(0, ddSystem.heros.Count);
                if (ddSystem.heros[rand_index] != null)
                {
                    t_pos = ddSystem.heros[rand_index].transform.position;
                    t_pos.x += Random.Range(-2.5f, 2.5f);
                    t_pos.y += Random.Range(-0.5f, 0.5f);
                }

                this.photonView.RPC("OnEventBornFlyBullet", PhotonTargets.All, t_pos);
            }
        }

        /// <summary>
        /// Every client creates its own, non-networked bullet 1.6 units in front of the boss,
        /// facing the aim point along x, and sets its target, height, speed 10 and damage of attack
        /// × 1.0.
        /// </summary>
        [PunRPC]
        protected void OnEventBornFlyBullet(Vector3 t_pos)
        {
            GameObject bullet = GameObject.Instantiate(fly_bullet_prefab);
            bullet.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            Vector3 born_pos = this.transform.position;
            born_pos.x += 1.6f * monster.getDir();
            bullet.transform.position = born_pos;

            Entity bullet_entity = bullet.GetComponent<Entity>();

            if (t_pos.x > bullet.transform.position.x)
            {
                bullet_entity.changeDir(1);
            }
            else
            {
                bullet_entity.changeDir(-1);
            }

            Anim_MagicCrystal_Bullet anim_bullet = bullet.GetComponent<Anim_MagicCrystal_Bullet>();
            anim_bullet.SendMessage("MsgSetupAttackPos", t_pos);
            anim_bullet.born_height = fly_bullet_height;
            anim_bullet.speed = 10;

            DamageInfo bullet_damage = bullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            bullet_damage.tag = "eDamage_collider";
            bullet_damage.damage = (int)(monster.propertiesInspector.attack * fly_bullet_damage_factor);
        }

        /// <summary>
        /// Uses the same explosion cast as EvtCastPlayerEvilExplosion.
        /// </summary>
        [DoNotRenameAttribute()]
        void EvtNearExplosion()
        {
            EvtCastPlayerEvilExplosion();

        }

        [DoNotRenameAttribute()]
        void EvtCastPlayerEvilExplosion()
        {
            // The target check comes before the master check, so a master with no target sends
            // nothing.
            if (this.atk_target == null)
                return;

            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            // Sends the target position with a seed; the int Random.Range excludes its upper
            // bound, so seeds fall in −2147483647 to 2147483645.
            this.photonView.RPC("OnEventCastPlayerEvilExplosion", PhotonTargets.All, this.atk_target.position, Random.Range(-2147483647, 2147483646));
        }

        //---
        [PunRPC]
        protected void OnEventCastPlayerEvilExplosion(Vector3 atk_pos, int seed)
        {
            // Reseeds Unity's global Random with the shared seed so every client rolls the same
            // cells; this also sets the sequence for any later Random calls on that client.
            Random.InitState(seed);
            // Expert: a fixed world grid with x from −2 to 18 and y from −3.5 to 2.5, e.g. the
            // first cell is (−2, −3.5); each cell has a 50% roll and fires only within 7 of
            // atk_pos by MyMath.DistanceYHalf.
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Expert)
            {
                int col = 21;
                int row = 7;
                for (int x = -2; x < col - 2; x++)
                {
                    for (int y = -3; y < row - 3; y++)
                    {
                        int r_index = Random.Range(0, 100);
                        if (r_index < 50)
                        {
                            Vector3 p_point = new Vector3(x, y - 0.5f, 0.0f);
                            float distance = MyMath.DistanceYHalf(atk_pos, p_point);
                            if (distance < 7.0f)
                            {
                                BornDemonExplosion(p_point, monster.propertiesInspector.attack);
                            }
                        }
                    }
                }
            }
            else if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                // Nightmare uses the same 147-cell grid, with a 66% roll (values 0..65 of 0..99)
                // and a wider 8-unit radius. Difficulty modes other than Expert (Normal) and Nightmare
                // spawn nothing.
                int col = 21;
                int row = 7;
                for (int x = -2; x < col - 2; x++)
                {
                    for (int y = -3; y < row - 3; y++)
                    {
                        int r_index = Random.Range(0, 100);
                        if (r_index < 66)
                        {
                            Vector3 p_point = new Vector3(x, y - 0.5f, 0.0f);
                            float distance = MyMath.DistanceYHalf(atk_pos, p_point);
                            if (distance < 8.0f)
                            {
                                BornDemonExplosion(p_point, monster.propertiesInspector.attack);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a "demon_power_explode" effect from the effects manager, puts it at born_p and
        /// sets its damage object's damage and tag.
        /// </summary>
        void BornDemonExplosion(Vector3 born_p, int damage)
        {
            GameObject explosion = this.ddSystem.effectsMgr.getEffectByName("demon_power_explode");
            explosion.transform.position = born_p;

            DamageInfo damage_info = explosion.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage_info.damage = damage;
            damage_info.tag = "eDamage_collider";
        }

        //---------------ANOTHER FLY
        void UpdateAnotherFly()
        {
            if (m_isStateChanging)
            {
                return;
            }

            if (null == atk_target)
            {
                atk_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform);
            }
            else
            {
                this.reset_target_timer -= Time.deltaTime;
                if (this.reset_target_timer < 0)
                {
                    this.reset_target_timer = 1.0f;
                    atk_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform);
                }
            }

            if (null == atk_target)
            {
                return;
            }

            if (false == monsterAnim.isNotInState("idle"))
            {
                if (monster.getDir() * (atk_target.position.x - this.transform.position.x) < 0)
                {
                    this.monster.moveHandler.needTurn = true;
                }

                // Flies to the corner at 2.5× speed; arriving within 0.2 requests the bullet,
                // which starts in this same frame below.
                if (isToCorner)
                {
                    Vector2 move_dir = MyAI.moveToTargetYPreferred(to_corner_p, this.transform.position, fly_speed * 2.5f);
                    monster.moveHandler.offset_x = move_dir.x;
                    monster.moveHandler.offset_y = move_dir.y;

                    float dist = MyMath.Distance(transform.position, to_corner_p);
                    if (dist < 0.2f)
                    {
                        isToCorner = false;
                        fly_do_bullet = true;
                    }
                }

                // Bullet and charge are exclusive per frame, and the charge stores its direction,
                // e.g. an offset of (6, 1) becomes (6, 3).
                if (fly_do_bullet)
                {
                    fly_do_bullet = false;
                    monsterAnim.attack0();
                }
                else if (fly_do_charge)
                {
                    fly_do_charge = false;
                    fly_charge_dir = atk_target.position - transform.position;
                    fly_charge_dir.y *= 3;
                    monsterAnim.attack1();
                }

                // Set during the charge; the first idle frame after it hands control back to
                // UpdateFly.
                if (this.ready_to_normal)
                {
                    this.isAnother_fly = false;
                }
            }
            else if (false == monsterAnim.isNotInState("attack0"))
            {
                // Set on every frame of attack0, so the charge starts on the first idle frame
                // after the bullet.
                fly_do_charge = true;
            }
            else if (false == monsterAnim.isNotInState("attack1"))
            {
                // Runs on each attack1 frame: picks the next corner and, while the dash is active,
                // sets the dash direction and speed 20 and sends both to the other clients.
                ready_to_normal = true;
                to_corner_p = corner_list[Random.Range(0, corner_list.Count)];
                if (this.monster.isDashFont)
                {
                    monster.dash_dir = fly_charge_dir;
                    monster.dashFront_speed = 20.0f;

                    photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
                    photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
                }
            }
        }

        //---walk
        void UpdateWalk()
        {
            if (m_isStateChanging)
            {
                return;
            }

            if (null == atk_target)
            {
                atk_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform);
            }
            else
            {
                this.reset_target_timer -= Time.deltaTime;
                if (this.reset_target_timer < 0)
                {
                    this.reset_target_timer = 1.0f;
                    atk_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform);
                }
            }

            if (null == atk_target)
            {
                return;
            }

            if (this.ddSystem.heros.Count > 1)
            {
                join_demon_timer -= Time.deltaTime;
                if (join_demon_timer < 0)
                {
                    // The walk summon wait is 1.0–2.0 × interval, a wider range than fly's
                    // 1.2–2.0.
                    join_demon_timer = Random.Range(1.0f, 2.0f) * join_demon_interval;//---
                                                                    /// spawn
                    int rand_demon = Random.Range(0, 100);
                    GameObject demon_prefab = null;
                    if (rand_demon < 20)
                    {
                        demon_prefab = this.demon_soldier;
                    }
                    else if (rand_demon < 40)
                    {
                        demon_prefab = this.demon_mage;
                    }
                    else if (rand_demon < 70)
                    {
                        demon_prefab = this.demon_imp;
                    }
                    else
                    {
                        demon_prefab = this.demon_dog;
                    }
                    SpawnDemon(demon_prefab, join_pos.position);
                }
            }

            // Distances are measured from the sampled m_boss_pos; the x and y gaps drive the
            // approach check and the turn.
            float dist = MyMath.Distance(atk_target.position, m_boss_pos);
            float distX = atk_target.position.x - m_boss_pos.x;
            float distY = atk_target.position.y - m_boss_pos.y;
            float abs_distX = Mathf.Abs(distX);
            float abs_distY = Mathf.Abs(distY);

            walk_beginAtk_timer -= Time.deltaTime;
            // Movement is chosen in "idle", or in "move" once the 0.2 s post-attack delay has run
            // out.
            if (false == monsterAnim.isNotInState("idle") || (false == monsterAnim.isNotInState("move") && walk_beginAtk_timer < 0))
            {
                if (distX * monster.getDir() < 0)
                {
                    this.monster.moveHandler.needTurn = true;
                }

                // Resting forces idle and, when it ends, clears every movement flag so a new plan
                // is chosen next frame.
                if (is_walk_rest)
                {
                    monsterAnim.idle();
                    walk_rest_timer -= Time.deltaTime;
                    if (walk_rest_timer < 0)
                    {
                        this.is_walk_rest = false;
                        is_walk_to_p = false;
                        is_walk_away_t = false;
                        is_walk_to_t = false;
                    }
                }
                else if (is_walk_to_p)
                {
                    // Steering only happens when move() reports the boss can move; to-point
                    // arrival within 0.5 rests 0.5–1 s.
                    bool can_move = monsterAnim.move();
                    if (can_move)
                    {
                        float dist_to_p = MyMath.Distance(this.transform.position, walk_to_p);
                        if (dist_to_p < 0.5f)
                        {
                            is_walk_to_p = false;
                            is_walk_away_t = false;
                            is_walk_to_t = false;
                            is_walk_rest = true;
                            walk_rest_timer = Random.Range(0.5f, 1.0f);
                        }

                        Vector2 move_dir = MyAI.moveToTargetYPreferred(walk_to_p, this.transform.position, walk_speed * 1.3f);
                        monster.moveHandler.offset_x = move_dir.x;
                        monster.moveHandler.offset_y = move_dir.y;
                    }
                }
                else if (is_walk_to_t)
                {
                    bool can_move = monsterAnim.move();
                    if (can_move)
                    {
                        // Approaches until closer than 3, then rests 0.5–1 s.
                        Vector2 move_dir = MyAI.moveToTargetYPreferred(atk_target, this.transform, walk_speed, 5);
                        monster.moveHandler.offset_x = move_dir.x;
                        monster.moveHandler.offset_y = move_dir.y;

                        if (dist < 3.0f)
                        {
                            is_walk_to_t = false;
                            is_walk_away_t = false;
                            is_walk_to_p = false;
                            is_walk_rest = true;
                            walk_rest_timer = Random.Range(0.5f, 1.0f);
                        }
                    }
                }
                else if (is_walk_away_t)
                {
                    bool can_move = monsterAnim.move();
                    if (can_move)
                    {
                        // Retreats at 1.1× speed until farther than 6, then rests.
                        Vector2 move_dir = MyAI.moveAwayTarget(this.atk_target, this.transform, walk_speed * 1.1f);
                        monster.moveHandler.offset_x = move_dir.x;
                        monster.moveHandler.offset_y = move_dir.y;

                        if (dist > 6.0f)
                        {
                            is_walk_away_t = false;
                            is_walk_to_p = false;
                            is_walk_to_t = false;
                            is_walk_rest = true;
                            walk_rest_timer = Random.Range(0.5f, 1.0f);
                        }
                    }
                }
                else
                {
                    // The retreat check comes first: closer than 2.5 retreats; otherwise the boss
                    // approaches when farther than 8, more than 2.5 off in y, or more than 7 off
                    // in x.
                    if (dist < 2.5f)
                    {
                        is_walk_away_t = true;
                    }
                    else if (dist > 8.0f || abs_distY > 2.5f || abs_distX > 7.0f)
                    {
                        is_walk_to_t = true;
                    }
                }

                // Same horizontal bounds as flying, but the walk point takes the target's y with
                // ±0.5 jitter, clamped to fly_limit_y.
                if (false == is_walk_to_p)
                {
                    if (m_boss_pos.x < fly_limit_x.x)
                    {
                        is_walk_to_p = true;
                        walk_to_p = this.transform.position;
                        walk_to_p.x += Random.Range(4.0f, 10.0f);

                        walk_to_p.y = atk_target.position.y;
                        walk_to_p.y += Random.Range(-0.5f, 0.5f);

                        if (walk_to_p.y > fly_limit_y.y)
                        {
                            walk_to_p.y = fly_limit_y.y;
                        }
                        else if (walk_to_p.y < fly_limit_y.x)
                        {
                            walk_to_p.y = fly_limit_y.x;
                        }
                    }
                    else if (m_boss_pos.x > fly_limit_x.y)
                    {
                        is_walk_to_p = true;
                        walk_to_p = this.transform.position;
                        walk_to_p.x += Random.Range(-4.0f, -10.0f);

                        walk_to_p.y = atk_target.position.y;
                        walk_to_p.y += Random.Range(-0.5f, 0.5f);

                        if (walk_to_p.y > fly_limit_y.y)
                        {
                            walk_to_p.y = fly_limit_y.y;
                        }
                        else if (walk_to_p.y < fly_limit_y.x)
                        {
                            walk_to_p.y = fly_limit_y.x;
                        }
                    }
                }
            }

            // Bullet when a hero is ahead within 7 in x and 2 in y; attacking sets the 0.2 s move
            // delay, and an unready check leaves the timer negative for the next frame.
            walk_bullet_timer -= Time.deltaTime;
            if (walk_bullet_timer < 0)
            {
                if (false == monsterAnim.isNotInState("idle") || false == monsterAnim.isNotInState("move"))
                {
                    bool heros_in_defray = false;
                    for (int i = 0; i < ddSystem.heros.Count; i++)
                    {
                        if (ddSystem.heros[i] != null)
                        {
                            Vector3 t_pos = ddSystem.heros[i].transform.position;
                            float ugly_x = t_pos.x - this.transform.position.x;
                            float ugly_y = t_pos.y - this.transform.position.y;

                            float ugly_abs_x = Mathf.Abs(ugly_x);
                            float ugly_abs_y = Mathf.Abs(ugly_y);

                            if (ugly_x * monster.getDir() > 0)
                            {
                                if (ugly_abs_x < 7.0f)
                                {
                                    if (ugly_abs_y < 2.0f)
                                    {
                                        heros_in_defray = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (heros_in_defray)
                    {
                        walk_bullet_timer = Random.Range(0.8f, 1.2f) * walk_bullet_interval;
                        monsterAnim.attack0();
                        walk_beginAtk_timer = 0.2f;
                    }
                }
            }

            // During the first quarter of attack0 the boss can still turn toward the target.
            if (false == monsterAnim.isNotInState("attack0"))
            {
                if (monsterAnim.cur_stateInfo.normalizedTime < 0.25f)
                {
                    if (distX * monster.getDir() < 0)
                    {
                        this.monster.moveHandler.needTurn = true;
                    }
                }
            }

            // Charge when a hero is ahead more than 1 unit in x and within 1 in y; it also sets
            // the 0.2 s move delay.
            walk_charge_timer -= Time.deltaTime;
            if (walk_charge_timer < 0.0f)
            {
                if (false == monsterAnim.isNotInState("idle") || false == monsterAnim.isNotInState("move"))
                {
                    bool heros_in_rect = false;
                    for (int i = 0; i < ddSystem.heros.Count; i++)
                    {
                        if (ddSystem.heros[i] != null)
                        {
                            Vector3 t_pos = ddSystem.heros[i].transform.position;
                            float ugly_x = t_pos.x - this.transform.position.x;
                            float ugly_y = t_pos.y - this.transform.position.y;

                            float ugly_abs_x = Mathf.Abs(ugly_x);
                            float ugly_abs_y = Mathf.Abs(ugly_y);

                            if (ugly_x * monster.getDir() > 0)
                            {
                                if (ugly_abs_x > 1.0f)
                                {
                                    if (ugly_abs_y < 1.0f)
                                    {
                                        heros_in_rect = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (heros_in_rect)
                    {
                        walk_charge_timer = Random.Range(0.8f, 1.2f) * walk_charge_interval;
                        walk_beginAtk_timer = 0.2f;
                        monsterAnim.attack1();
                    }
                }
            }

            //---
            walk_timer -= Time.deltaTime;
            // The phase can end from "idle" or "move"; hard-value calculation is turned off for
            // the transition.
            if (walk_timer < 0)
            {
                if (false == monsterAnim.isNotInState("idle") || false == monsterAnim.isNotInState("move"))
                {
                    monsterAnim.animator.CrossFade("discover", 0.1f);
                    m_isStateChanging = true;
                    monster.m_isCalculHardValue = false;
                }
            }
        }

        [DoNotRenameAttribute()]
        void EvtWalkCastBullet()
        {
            // Master only: sends a hero NetId and the boss damage object's position to all
            // clients.
            if (PhotonNetwork.isMasterClient)
            {
                Hero atk_target = ddSystem.heros[Random.Range(0, ddSystem.heros.Count)];
                if (null != atk_target)
                {
                    int netboss_id = ddSystem.heros[Random.Range(0, ddSystem.heros.Count)].NetId;
                    this.photonView.RPC("OnEventBornWalkbullet", PhotonTargets.All, netboss_id, this.m_damageInfo.transform.position);
                }
            }
        }

        /// <summary>
        /// Each client spawns its own walk bullet at born_p facing the boss's direction, with
        /// attack × 0.9 damage (e.g. 50 gives 45), and broadcasts the target id to the bullet and
        /// its children.
        /// </summary>
        [PunRPC]
        protected void OnEventBornWalkbullet(int atk_id, Vector3 born_p)
        {
            GameObject walkbullet = GameObject.Instantiate(walk_bullet_prefab);
            walkbullet.transform.position = born_p;
            Entity bullet_entity = walkbullet.GetComponent<Entity>();
            bullet_entity.changeDir(this.monster.getDir());

            walkbullet.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            DamageInfo damage_info = walkbullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage_info.tag = "eDamage_collider";
            damage_info.damage = (int)(monster.propertiesInspector.attack * walk_bullet_damage_factor);
            walkbullet.BroadcastMessage("MsgSetupAttackTarget", atk_id);
        }

        ///特效事件
        [DoNotRenameAttribute()]
        void EvtChangePhase3()
        {
            // Runs on every client without a master check: each non-boss monster is marked dead
            // and given a hurt reaction pushing it away from the boss along x.
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
            {
                Transform monster_Transform = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i);
                if (null != monster_Transform)
                {
                    Monster monster = monster_Transform.GetComponent<Monster>();
                    if (null != monster)
                    {
                        if (monster.m_isBoss == false)
                        {
                            monster.IsAlive = false;
                            Vector3 dir = Vector3.zero;
                            if (this.transform.localPosition.x > monster.transform.localPosition.x)
                                dir.x = -1;
                            else
                                dir.x = 1;
                            monster.HardValueHandle((int)Entity.HardType.HURT, 0.0f, dir, 0.0f);
                        }
                    }
                }
            }


            // Input returns after 2.5 s, and living heroes become attackable again, ending the
            // protection set in OnEventHeroRunToP2.
            StartCoroutine(RecoverInputDelay());

            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i] != null && ddSystem.heros[i].IsAlive)
                    ddSystem.heros[i].SetIsCanBeAttacked(true);
            }

            // Dead heroes are moved to the origin with a summon effect placed just below it.
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i] != null && ddSystem.heros[i].IsAlive == false)
                {
                    ddSystem.heros[i].transform.position = new Vector3(0, 0, 0);
                    GameObject effct_obj = ddSystem.effectsMgr.getEffectByName("summon_effect");
                    effct_obj.transform.position = new Vector3(0, -0.02f, 0);
                }
            }
        }

        /// <summary>
        /// Restores input to the menu layer if the game is over, or to gameplay otherwise.
        /// </summary>
        IEnumerator RecoverInputDelay()
        {
            yield return new WaitForSeconds(2.5f);

            if (GameSettingMgr.singleton.isGameOver)
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.OverMenu;//UI 界面操作
            }
            else
            {
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;//GAME 操作
            }
        }

        public override void BossDie()
        {
            // Only the master runs the death sequence; the other clients follow it through the
            // RPCs it sends.
            if (false == PhotonNetwork.isMasterClient)
            {
                return;
            }

            base.BossDie();

            StartCoroutine(BossDieDelay());

            // Freezes the surviving minions: AI off and forced idle.
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
            {
                Transform monster_Transform = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i);
                if (null != monster_Transform)
                {
                    Monster monster = monster_Transform.GetComponent<Monster>();
                    if (null != monster)
                    {
                        if (monster.m_isBoss == false)
                        {
                            monster.GetComponent<MonsterAI>().enabled = false;
                            monster.GetComponent<MonsterAnim>().idle();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After 1 s the sequence stops if the game is over; in Walk the boss plays "discover"
        /// before moving.
        /// </summary>
        IEnumerator BossDieDelay()
        {
            yield return new WaitForSeconds(1.0f);

            if (GameSettingMgr.singleton.isGameOver)
            {
                yield break;
            }

            if (m_state == BossState.Walk)
            {
                monsterAnim.animator.CrossFade("discover", 0.1f);
            }

            StartCoroutine(BossToPhase3Pos());
        }

        /// <summary>
        /// After 0.6 s, moves at speed 5 toward phase_3_pos every frame until within 0.1, with no
        /// time limit, turning to face the way it moves.
        /// </summary>
        IEnumerator BossToPhase3Pos()
        {
            yield return new WaitForSeconds(0.6f);

            while (true)
            {
                Vector3 pos_diff = (Vector3)phase_3_pos.position - this.transform.position;
                pos_diff.z = 0.0f;
                pos_diff = pos_diff.normalized * 5.0f;

                monster.moveHandler.offset_x = pos_diff.x;
                monster.moveHandler.offset_y = pos_diff.y;

                if (monster.getDir() * pos_diff.x < 0)
                {
                    this.monster.moveHandler.needTurn = true;
                }

                if (MyMath.Distance(phase_3_pos.position, this.transform.position) < 0.1f)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // Faces −1 once arrived, then after 0.5 s freezes the minions again to catch any
            // spawned since BossDie.
            monster.changeDir(-1);

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
            {
                Transform monster_Transform = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i);
                if (null != monster_Transform)
                {
                    Monster monster = monster_Transform.GetComponent<Monster>();
                    if (null != monster)
                    {
                        if (monster.m_isBoss == false)
                        {
                            monster.GetComponent<MonsterAI>().enabled = false;
                            monster.GetComponent<MonsterAnim>().idle();
                        }
                    }
                }
            }

            Debug.Log("rpc hero to boss");
            this.photonView.RPC("OnEventHeroRunToP2", PhotonTargets.All);

        }

        /// <summary>
        /// Runs on every client: input is ignored, and living heroes face right and cannot be hit.
        /// </summary>
        [PunRPC]
        protected void OnEventHeroRunToP2()
        {
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i] != null && ddSystem.heros[i].IsAlive)
                {
                    ddSystem.heros[i].changeDir(1);
                    ddSystem.heros[i].SetIsCanBeAttacked(false);
                }
            }

            // Each client handles only the hero it owns: a living one walks to about (10, 0, −2.5)
            // with jitter, and a dead one reports to the master at once, so each owned hero sends
            // one report.
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i] != null && ddSystem.heros[i].IsOwner)
                {
                    if (ddSystem.heros[i].IsAlive)
                    {
                        Vector3 h_to_pos = new Vector3(10.0f, 0.0f, -2.5f);
                        h_to_pos.x += Random.Range(-1.0f, 1.0f);
                        h_to_pos.y += Random.Range(-0.3f, 0.5f);
                        StartCoroutine(heroToP2pos(ddSystem.heros[i].NetId, h_to_pos));
                    }
                    else
                    {
                        this.photonView.RPC("RpcHeroMoveOverAndReadyToTalking", PhotonTargets.MasterClient);
                    }
                }
            }
        }

        /// <summary>
        /// Count of arrival reports the master has received, compared with player_num.
        /// </summary>
        int heroMoveOverAndReadyToTalkingNum;

        /// <summary>
        /// Walks the hero for up to 5 s; the y gap is doubled before normalizing to speed 4, e.g. a
        /// gap of (3, 1) gives about (3.33, 2.22), and arrival within 0.1 ends the walk early.
        /// </summary>
        IEnumerator heroToP2pos(int h_netId, Vector3 h_to_pos)
        {
            Hero local_h = null;
            HeroAnim local_h_anim = null;
            local_h = PhotonView.Find(h_netId).GetComponent<Hero>();
            local_h_anim = PhotonView.Find(h_netId).GetComponent<HeroAnim>();
            float timer = 0.0f;
            while (timer < 5.0f)
            {
                local_h_anim.move();

                if (true == local_h_anim.isMoving())
                {
                    if ((h_to_pos.x - local_h.transform.position.x) * local_h.getDir() < 0)
                    {
                        local_h.moveHandler.needTurn = true;
                    }

                    Vector3 diff_pos = h_to_pos - local_h.transform.position;
                    diff_pos.y *= 2.0f;
                    diff_pos.z = 0;
                    diff_pos = diff_pos.normalized * 4.0f;
                    local_h.moveHandler.offset_x = diff_pos.x;
                    local_h.moveHandler.offset_y = diff_pos.y;
                }

                float dist = MyMath.Distance(h_to_pos, local_h.transform.position);
                if (dist < 0.1f)
                {
                    break;
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Arrived or timed out: idle, face right, wait 0.5 s, then report to the master.
            local_h_anim.idle();
            local_h.changeDir(1);

            yield return new WaitForSeconds(0.5f);

            this.photonView.RPC("RpcHeroMoveOverAndReadyToTalking", PhotonTargets.MasterClient);
        }

        /// <summary>
        /// Master only: fades out of flight if still in Fly, then after 0.5 s picks a random living
        /// hero and a random player line and sends both to all clients.
        /// </summary>
        IEnumerator RpcHeroMoveOverAndReadyToTalkingIEnumerator()
        {
            if (PhotonNetwork.isMasterClient)
            {
                if (m_state == BossState.Fly)
                {
                    monsterAnim.animator.CrossFade("discover", 0.1f);
                }

                yield return new WaitForSeconds(0.5f);

                List<Hero> alive_list = new List<Hero>();
                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    if (ddSystem.heros[i] != null)
                    {
                        if (ddSystem.heros[i].IsAlive)
                        {
                            alive_list.Add(ddSystem.heros[i]);
                        }
                    }
                }

                int random = Random.Range(0, alive_list.Count);
                int player_id = alive_list[random].NetId;
                random = Random.Range(0, player_dialog.Count);
                this.photonView.RPC("OnEventBeginP2Talking", PhotonTargets.All, player_id, random);
            }
        }

        /// <summary>
        /// Master-side counter; when the count reaches player_num, the dialogue starts.
        /// </summary>
        [PunRPC]
        protected void RpcHeroMoveOverAndReadyToTalking()
        {
            heroMoveOverAndReadyToTalkingNum++;
            if (heroMoveOverAndReadyToTalkingNum >= GameSettingMgr.singleton.player_num)
            {
                //next
                StartCoroutine(RpcHeroMoveOverAndReadyToTalkingIEnumerator());
            }
        }

        /// <summary>
        /// Every client runs the same dialogue timeline from the shared hero id and line index.
        /// </summary>
        [PunRPC]
        protected void OnEventBeginP2Talking(int player_id, int player_dialog_index)
        {
            StartCoroutine(BeginP2Talking(player_id, player_dialog_index));
        }

        /// <summary>
        /// Timeline: 0.3 s, the hero's line for 2 s, each dead line for 2 s, 0.5 s, then the death
        /// animation; e.g. three boss lines give 8.8 s in all.
        /// </summary>
        IEnumerator BeginP2Talking(int player_id, int player_dialog_index)
        {
            yield return new WaitForSeconds(0.3f);

            Hero talk_hero = PhotonView.Find(player_id).GetComponent<Hero>();
            talk_hero.Talking(player_dialog[player_dialog_index][GameSettingMgr.singleton.language], true, false, false);

            yield return new WaitForSeconds(2.0f);

            talk_hero.EndTalking();

            monsterAnim.Talking();
            while (false == IsEndDeadDialog())
            {
                monster.Talking(NextDeadDialog(), true, false, false);
                yield return new WaitForSeconds(2.0f);
            }
            monster.EndTalking();
            yield return new WaitForSeconds(0.5f);
            monsterAnim.die();
        }

        /// <summary>
        /// Moves the second-stage body and hands to their set positions, plays "born" on each,
        /// enables the environment and starts AI_Boss_DemonLord_Final.
        /// </summary>
        [DoNotRenameAttribute()]
        void EvtTurnToP2()
        {
            p2_body.transform.position = p2_body_pos;
            p2_lHand.transform.position = p2_lHand_pos;
            p2_rHand.transform.position = p2_rHand_pos;

            p2_body.GetComponent<Animator>().Play("born", 0, 0);
            p2_lHand.GetComponent<Animator>().Play("born", 0, 0);
            p2_rHand.GetComponent<Animator>().Play("born", 0, 0);

            p2_environment.gameObject.SetActive(true);

            AI_Boss_DemonLord_Final environment_p2 = p2_body.GetComponent<AI_Boss_DemonLord_Final>();
            environment_p2.isBegin = true;
        }
    }

}
