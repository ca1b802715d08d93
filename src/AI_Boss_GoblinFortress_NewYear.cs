/*
 * Runs a fortress boss fight. Start caches components, turns off every monster AI in the stage and
 * scales the mortar, soldier and bomber intervals by the CD setting and difficulty. The intro
 * coroutine, or StopPainting when the intro is cut short, turns those AIs back on at 70% HP and
 * enters Battle. Update keeps heroes and items out of the boss area and refreshes the hero target
 * list on every active client. Only the master runs the spawn timers, hands out monster targets
 * and checks for armor break. RPCs carry the mortar seed, the armor-break visuals and the
 * left-wall release to all clients.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_GoblinFortress_NewYear : BossAI
    {
        /// <summary>
        /// Update waits in Ready until a hero is within 8 units in x or the boss has lost HP, runs
        /// the three spawners only in Battle, and does nothing extra in Rampage.
        /// </summary>
        private enum GoblinFortress_State
        {
            Ready,
            Battle,
            Rampage,
        }

        /// <summary>
        /// lb_corner and rt_corner bound the rectangle that each mortar landing point is clamped
        /// into.
        /// </summary>
        public Vector2 lb_corner; // left bottom corner
        public Vector2 rt_corner;
        public Animator stings_wall;
        public Animator king_animator;

        public AI_Goblin_Gate goblin_gate_1;
        public AI_Goblin_Gate goblin_gate_2;

        private DDSystem ddSystem;
        private Monster monster;
        private MonsterAnim monsterAnim;
        private DamageInfo m_damageInfo;
        /// <summary>
        /// Starts as Ready, the enum default, but both start paths set Battle directly.
        /// </summary>
        private GoblinFortress_State m_state; // 当前的状态。
        /// <summary>
        /// Set by the finished intro or by StopPainting; until then the master's Update stops
        /// before any battle logic.
        /// </summary>
        private bool isStartAI;
        /// <summary>
        /// Latched on the first master frame that sees the boss dead, so the wall-release RPC is
        /// sent once.
        /// </summary>
        private bool isBossDied;

        [System.NonSerialized]
        public bool isArmorBreak;    // 是否摧毁了他的大部分盔甲。

        private List<Creature> attack_target_list; // 可以攻击的对象列表。

        // 盔甲相关
        public Transform armor_normal;
        public Transform armor_break;
        public Transform wood_board;
        public Transform armor_break_ps;
        /// <summary>
        /// The three pieces broken outward after the armor swap in ArmorBreakProcess.
        /// </summary>
        public BreakableEntity be_1;
        public BreakableEntity be_2;
        public BreakableEntity be_3;

        // 炮弹发射。
        public GameObject mortar_bomb_prefab;
        private float mortar_shoot_timer;
        private float mortar_shoot_interval;

        // 召唤小怪
        [System.NonSerialized]
        public bool isAchieveBlasterAchievement = true;
        private float born_soldier_timer;
        private float born_soldier_interval;

        // 召唤 炸弹怪
        private float born_goblin_bomber_interval;
        private float born_goblin_bomber_timer;
        public GameObject goblin_bomber_prefab; // 炸弹怪 预制体

        // 更新 怪物的 攻击目标
        private float refresh_atk_target_timer;
        /// <summary>
        /// Limits target-list rebuilds to once per second; the mortar RPC sets it to zero to force
        /// an immediate rebuild.
        /// </summary>
        private float reset_target_list_timer;

        // 左侧墙壁
        public BoxCollider2D wall_left_collider;

        protected override void Start()
        {
            base.Start();

            monster = this.GetComponent<Monster>();
            monsterAnim = this.GetComponent<MonsterAnim>();

            // Depends on a scene object named "system" carrying DDSystem.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            this.m_damageInfo = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            attack_target_list = new List<Creature>();

            this.goblin_gate_1.SetDontDropThing();
            this.goblin_gate_2.SetDontDropThing();
            this.goblin_gate_1.born_goblin_number = 0;  // 不再生小怪。
            this.goblin_gate_2.born_goblin_number = 0;

            this.mortar_shoot_interval = 4.0f;
            this.born_soldier_interval = 8.0f;
            this.born_goblin_bomber_interval = 5.0f;

            this.mortar_shoot_timer = Random.Range(0.0f, this.mortar_shoot_interval);   // 这个时间是为了错开  炮弹发射和炸弹出现进场。
            this.born_soldier_timer = Random.Range(0.0f, this.born_soldier_interval);
            // Zero, so the first bomber comes on the first Battle frame, while the mortar and
            // soldier timers start at random offsets.
            this.born_goblin_bomber_timer = 0.0f;

            // Every monster starts frozen until the intro finishes or is skipped.
            MonsterAI[] m_ai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            foreach (MonsterAI ai in m_ai_arr)
            {
                ai.enabled = false;
            }

            // The two timers above were drawn before this scaling, so the first mortar still comes
            // within 0 to 4 s. Later shots use the scaled interval. With a CD_Interval of 0.5 the
            // mortar interval becomes 2 s, and 1.8 s on Nightmare.
            mortar_shoot_interval *= GameSettingMgr.singleton.CD_Interval;
            born_soldier_interval *= GameSettingMgr.singleton.CD_Interval;
            born_goblin_bomber_interval *= GameSettingMgr.singleton.CD_Interval;

            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                mortar_shoot_interval *= 0.9f;
                born_soldier_interval *= 0.9f;
                born_goblin_bomber_interval *= 0.9f;
            }
        }

        public override void StartAnim()
        {
            base.StartAnim();
            // Started by name so that StopPainting can stop it with the string overload of
            // StopCoroutine, which only matches coroutines started this way.
            this.StartCoroutine("StartAnimProcess");
        }

        // 用于中断开场动画
        public override void StopPainting()
        {
            base.StopPainting();

            // Stops the intro wherever it is, so the battle setup at its end never runs twice.
            this.StopCoroutine("StartAnimProcess");

            // Guards against a second pass if the intro already finished. A monster at 100 HP
            // would otherwise drop to 70 and then 49.
            if (!isStartAI)
            {
                isStartAI = true;
                MonsterAI[] m_ai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
                foreach (MonsterAI ai in m_ai_arr)
                {
                    ai.enabled = true;
                    this.lowerMonsterBornHP(ai.gameObject);
                }
                this.m_state = GoblinFortress_State.Battle;
            }
        }

        /// <summary>
        /// The king's intro runs 0.6 + 2.0 + 1.2 + 1.2 + 1.5 = 6.5 s before the monsters wake and
        /// the state becomes Battle.
        /// </summary>
        IEnumerator StartAnimProcess()
        {
            monsterAnim.idle();

            this.king_animator.CrossFade("discover", 0.1f);
            yield return new WaitForSeconds(0.6f);

            this.king_animator.CrossFade("silence", 0.1f);
            yield return new WaitForSeconds(2.0f);

            this.king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.2f);

            this.king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.2f);

            this.king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.5f);
            // 开始玩法。
            isStartAI = true;
            MonsterAI[] m_ai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            foreach (MonsterAI ai in m_ai_arr)
            {
                ai.enabled = true;
                this.lowerMonsterBornHP(ai.gameObject);
            }
            this.m_state = GoblinFortress_State.Battle;
        }

        public override void BossDie()
        {
            base.BossDie();

            monsterAnim.die();
            this.StartCoroutine(BossDieProcess());

            if (isAchieveBlasterAchievement)
            {
                // Granted on every client that runs BossDie, as long as the flag is still true.
                ddSystem.achievementMgr.GainAchievement(AchievementType.Blaster);
            }
        }

        IEnumerator BossDieProcess()
        {
            // Freezes all monster AIs first so nothing acts during the death sequence.
            MonsterAI[] ai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            foreach (MonsterAI ai in ai_arr)
            {
                ai.enabled = false;
            }

            yield return new WaitForSeconds(1.0f);

            // Offsets the camera from the local player toward the boss, 5 units further left, so
            // the death plays on screen.
            ddSystem.camCtrl.follow_offset = (Vector2)(this.transform.position - ddSystem.GetLocalPlayer().transform.position) + new Vector2(-5.0f, 0.0f);

            // 其他怪物全部死亡。
            Monster[] m_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<Monster>();

            foreach (Monster m in m_arr)
            {
                // Marks every still-living monster dead, then hits it with a hard-value hit
                // pushing to the left.
                if (m.IsAlive)
                {
                    m.IsAlive = false;
                    m.HardValueHandle(1, -1, new Vector3(-1, 0, 0), 1, 10, 0.8f);
                }
            }

            yield return new WaitForSeconds(1.0f);

            // BOSS 死亡。
            king_animator.CrossFade("shocked", 0.1f);
            // Recomputed because the player may have moved during the last second.
            ddSystem.camCtrl.follow_offset = (Vector2)(this.transform.position - ddSystem.GetLocalPlayer().transform.position) + new Vector2(-5.0f, 0.0f);
            yield return new WaitForSeconds(6.8f);
            king_animator.CrossFade("die", 0.1f);
            // The camera returns to the player once the king's "die" animation starts. Souls drop
            // about 9.3 s after the sequence began and the item unlock comes about 10.8 s in.
            ddSystem.camCtrl.follow_offset = Vector2.zero;
            yield return new WaitForSeconds(0.5f);
            this.DropSoul();

            yield return new WaitForSeconds(1.5f);
            monster.ItemUnLock();
        }

        private void OnDestroy()
        {
            // Releases the left wall and camera limit even when the boss object is removed without
            // going through the death path.
            CancelWallLeft();
        }

        // 掉落经验
        private void DropSoul()
        {
            Monster m = this.GetComponent<Monster>();

            Vector3 born_p = this.transform.position;       // 掉落位置
            // Souls gather around a point 7 units left of and 0.5 above the boss origin.
            born_p.x -= 7f;
            born_p.y += 0.5f;
            // 掉落普通经验
            if (PhotonNetwork.isMasterClient && m.m_dropSoulNum != 0)
            {
                // Each of the m_dropSoulNum candidates rolls 0..99 against m_dropSoulProb, so a
                // value of 30 gives each soul a 30% chance. Only the master spawns them.
                for (int i = 0; i < m.m_dropSoulNum; ++i)
                {
                    int prob = UnityEngine.Random.Range(0, 100);
                    if (prob < m.m_dropSoulProb)
                    {
                        Soul soul = ddSystem.soulMgr.GetSoul();
                        Vector3 p = born_p;
                        p.x += UnityEngine.Random.Range(-2.0f, 2.0f);
                        p.y += UnityEngine.Random.Range(-1.0f, 1.0f);
                        soul.transform.position = p;
                        soul.gameObject.SetActive(true);

                        DropEntity de = soul.GetComponent<DropEntity>();
                        float dx = Random.Range(-6.0f, 6.0f);
                        float dy = Random.Range(-3.0f, 3.0f);
                        // Each soul is launched with a random velocity, dx in [-6, 6] and dy in
                        // [-3, 3], from its scattered start point.
                        de.Drop(dx, dy, p);
                    }
                }
            }

            // 掉落大经验球
            if (PhotonNetwork.isMasterClient && m.m_dropBigSoulNum != 0)
            {
                // Big souls skip the probability roll, so each one counted is dropped.
                for (int i = 0; i < m.m_dropBigSoulNum; ++i)
                {

                    Soul soul1 = ddSystem.soulMgr.GetBigSoul();
                    Vector3 p = born_p;
                    p.x += UnityEngine.Random.Range(-2.0f, 2.0f);
                    p.y += UnityEngine.Random.Range(-1.0f, 1.0f);
                    soul1.transform.position = p;
                    soul1.gameObject.SetActive(true);

                    DropEntity de = soul1.GetComponent<DropEntity>();
                    float dx = Random.Range(-6.0f, 6.0f);
                    float dy = Random.Range(-3.0f, 3.0f);
                    de.Drop(dx, dy, p);
                }
            }
        }



        private void Update()
        {
            // Nothing runs while the photon view is inactive.
            if (!photonView.isActived)
            {
                return;
            }

            // These two run on every client before the master check, so each client pushes back
            // its own heroes and keeps its own target list.
            this.UpdateCheckPlayerPos();
            this.UpdateAttackTargetList();

            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // While delay_ai_timer is positive the master only counts it down. The frame it runs
            // out asks the move handler to reset its direction.
            if (delay_ai_timer > 0.0f)
            {
                delay_ai_timer -= Time.deltaTime;
                if (delay_ai_timer <= 0.0f)
                {
                    monster.moveHandler.needResetDir = true;
                }

                return;
            }

            if (!isStartAI)
            {
                return;
            }

            if (isBossDied)
            {
                return;
            }

            // Sends the wall release to all clients the first time the master sees the boss dead.
            if (!monster.IsAlive)
            {
                isBossDied = true;
                photonView.RPC("OnEventCancelWallLeft", PhotonTargets.All);
                return;
            }

            // Battle logic pauses while ddSystem reports the heroes dead.
            if (ddSystem.isHerosDie())
            {
                return;
            }

            if (this.m_state == GoblinFortress_State.Ready)
            {
                foreach (Hero h in ddSystem.heros)
                {
                    if (Mathf.Abs(h.transform.position.x - this.transform.position.x) < 8.0f)
                    {
                        this.m_state = GoblinFortress_State.Battle;
                        break;
                    }
                }

                if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp)
                {
                    this.m_state = GoblinFortress_State.Battle;
                }
            }
            else if (m_state == GoblinFortress_State.Battle)
            {
                this.UpdateMortarShoot();
                this.UpdateBornGoblinSoldiers();
                this.UpdateBornGoblinBomber();
            }
            else if (m_state == GoblinFortress_State.Rampage)
            {

            }

            // These run on each master frame that passes the guards above, whatever m_state is.
            this.UpdateMonstersAtkTarget();
            this.UpdateCheckBombs();
            this.UpdateCheckArmorBreak();
        }

        private void UpdateCheckArmorBreak()
        {
            if (this.isArmorBreak)
            {
                return;
            }

            // The check is one-way: with maxHp 1000, armor breaks on the first frame HP is below
            // 600.
            if (this.monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp * 0.6f)
            {
                this.isArmorBreak = true;
                // Bombers slow down and soldiers speed up: a 5 s bomber interval becomes 7.5 s and
                // an 8 s soldier interval becomes 5.6 s. Each timer picks up its new interval at
                // its next reset.
                this.born_goblin_bomber_interval *= 1.5f;
                this.born_soldier_interval *= 0.7f;
                photonView.RPC("OnEventArmorBreak", PhotonTargets.All);
            }
        }

        [PunRPC]
        protected void OnEventArmorBreak()
        {
            this.StartCoroutine(ArmorBreakProcess());
        }

        IEnumerator ArmorBreakProcess()
        {
            // Also sets the flag on non-master clients, which never run UpdateCheckArmorBreak.
            this.isArmorBreak = true;
            this.wood_board.gameObject.SetActive(false);
            this.armor_break_ps.gameObject.SetActive(true);

            this.armor_normal.gameObject.SetActive(false);
            this.armor_break.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.05f);
            // Breaks each piece toward -1 in x, the same direction CollideBreakEntity uses for
            // entities to its left, with hard value 8.
            this.be_1.Break(-1, 8);
            this.be_2.Break(-1, 8);
            this.be_3.Break(-1, 8);
        }

        private void UpdateMortarShoot()
        {
            if (mortar_shoot_timer > 0.0f)
            {
                mortar_shoot_timer -= Time.deltaTime;
                return;
            }
            // Jitter of 0.8 to 1.2 turns a 4 s interval into 3.2 to 4.8 s. The coroutine starts
            // the king's animation, and the actual bomb comes from the body's attack animation.
            mortar_shoot_timer = Random.Range(0.8f, 1.2f) * mortar_shoot_interval;
            StartCoroutine(MortarShootProcess());
        }

        IEnumerator MortarShootProcess()
        {
            if (monster.IsAlive)
            {
                king_animator.CrossFade("fire", 0.1f);
            }

            // The body attack, and with it the bomb, comes one second after the king's "fire" cue,
            // and only if the boss can attack then.
            yield return new WaitForSeconds(1.0f);

            if (monster.IsAlive && monsterAnim.isCanAtk())
            {
                monsterAnim.attack0();
            }

            yield break;
        }

        // 动画回调
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        void EvtMortarShootBomb()
        {
            // The empty-list check runs on every client, but only the master goes on to draw a
            // seed.
            if (attack_target_list.Count == 0)
            {
                return;
            }

            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // One seed per shot is sent to all clients, so every client spawns the bomb locally
            // from the same random draws.
            int seed = Random.Range(-2147483647, 2147483646);
            photonView.RPC("OnEventMortarShootBomb", PhotonTargets.All, seed);

        }

        [PunRPC]
        protected void OnEventMortarShootBomb(int seed)
        {
            // Reseeds the shared UnityEngine.Random state. The index and offsets below then come
            // out alike on clients whose target lists match in order.
            Random.InitState(seed);

            // Each client rebuilds its list now, so all draw from the current living heroes, and
            // skips the shot if it sees none.
            this.reset_target_list_timer = 0.0f;
            this.UpdateAttackTargetList();
            if (attack_target_list.Count == 0)
            {
                return;
            }
            int tar_i = UnityEngine.Random.Range(0, attack_target_list.Count);
            Creature tar_e = attack_target_list[tar_i];

            if (tar_e != null && tar_e.IsAlive)
            {
                Vector2 born_p = (Vector2)m_damageInfo.transform.position;
                Vector2 target_p = (Vector2)tar_e.transform.position;
                // Scatters the landing point by up to ±2 in x and ±0.5 in y around the chosen
                // hero.
                target_p.x += UnityEngine.Random.Range(-2.0f, 2.0f);
                target_p.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                // Clamps into the arena: with lb_corner.x = -10, a point at x = -11.3 becomes -10.
                if (target_p.x < lb_corner.x)
                {
                    target_p.x = lb_corner.x;
                }
                else if (target_p.x > rt_corner.x)
                {
                    target_p.x = rt_corner.x;
                }
                if (target_p.y < lb_corner.y)
                {
                    target_p.y = lb_corner.y;
                }
                else if (target_p.y > rt_corner.y)
                {
                    target_p.y = rt_corner.y;
                }
                // A plain local Instantiate, so each client creates and owns its own bomb.
                this.BornMortarBomb(born_p, target_p);
            }
        }

        private void BornMortarBomb(Vector2 born_p, Vector2 target_p)
        {
            GameObject mortar_bomb_obj = Instantiate(mortar_bomb_prefab);
            Anim_MortarBomb anim_bomb = mortar_bomb_obj.GetComponent<Anim_MortarBomb>();

            anim_bomb.SetTargetPos(target_p);
            anim_bomb.transform.position = born_p;
            anim_bomb.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // Every bomb faces -1, whatever the relative position of the target.
            anim_bomb.GetComponent<Entity>().changeDir(-1);

            DamageInfo damageinfo = mortar_bomb_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Bomb damage follows the boss's current attack value.
            damageinfo.damage = monster.propertiesInspector.attack;

            // 描述层级。
            SpriteRenderer sr = mortar_bomb_obj.transform.Find("noumenon/bomb").GetComponent<SpriteRenderer>();
            // Forces the sprite and both fire particle systems onto the "Effect" layer. These
            // child paths must exist in the prefab, or the lookups fail.
            sr.sortingLayerName = "Effect";
            ParticleSorting ps = mortar_bomb_obj.transform.Find("noumenon/particleEffect_fire").GetComponent<ParticleSorting>();
            ps.sorting_layer = "Effect";
            ParticleSorting ps1 = mortar_bomb_obj.transform.Find("noumenon/particleEffect_fire/fire_core").GetComponent<ParticleSorting>();
            ps1.sorting_layer = "Effect";
        }

        private void UpdateBornGoblinSoldiers()
        {
            if (this.born_soldier_timer > 0.0f)
            {
                this.born_soldier_timer -= Time.deltaTime;
                return;
            }
            // The timer resets before the cap check, so a full monster layer delays the next try
            // by a whole interval.
            this.born_soldier_timer = UnityEngine.Random.Range(0.8f, 1.2f) * this.born_soldier_interval;
            // No spawn while the monster layer holds more than 16 children.
            if (ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 16)
            {
                return;
            }

            // The int overload excludes the maximum, so the result is 0 or 1 and each gate is
            // picked about half the time.
            int gate_id = UnityEngine.Random.Range(0, 2);
            if (gate_id == 0)
            {
                this.goblin_gate_1.BornOneGoblin();
            }
            else
            {
                this.goblin_gate_2.BornOneGoblin();
            }
        }

        private void UpdateBornGoblinBomber()
        {
            if (born_goblin_bomber_timer > 0.0f)
            {
                born_goblin_bomber_timer -= Time.deltaTime;
                return;
            }

            this.born_goblin_bomber_timer = born_goblin_bomber_interval * UnityEngine.Random.Range(0.8f, 1.2f);
            if (ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 16)
            {
                return;
            }

            // The int range yields x of -14, -13 or -12, the top value being excluded, while y is
            // a float from -2 to 3.5.
            Vector3 born_p = new Vector3(Random.Range(-14, -11), Random.Range(-2.0f, 3.5f), 0.0f);
            // Network-instantiated by prefab name, so all clients get the bomber.
            GameObject m = PhotonNetwork.Instantiate(this.goblin_bomber_prefab.name, born_p, Quaternion.identity, 0);
            m.GetComponent<Entity>().changeDir(1);
            m.transform.parent = ddSystem.stageCtrl.cur_stage.monster_layer;
            // Position is set again after parenting.
            m.transform.position = born_p;


            // The new bomber gets a random living hero as its target right away, if there is one.
            if (this.attack_target_list.Count > 0)
            {
                int i = Random.Range(0, this.attack_target_list.Count);
                Creature c = this.attack_target_list[i];
                if (c != null)
                {
                    m.GetComponent<MonsterAI>().setAttackTarget(c.transform);
                }
            }

            // Bombers spawn at 70% HP and drop nothing.
            this.lowerMonsterBornHP(m);
            Monster mm = m.GetComponent<Monster>();
            mm.m_isDropThings = false;
            mm.m_dropSoulNum = 0;
        }

        private void UpdateMonstersAtkTarget()
        {
            if (this.refresh_atk_target_timer > 0.0f)
            {
                this.refresh_atk_target_timer -= Time.deltaTime;
                return;
            }

            if (this.attack_target_list.Count == 0)
            {
                return;
            }
            // The 0.5 s cooldown starts only when there are targets, so an empty list is rechecked
            // every frame.
            this.refresh_atk_target_timer = 0.5f;


            MonsterAI[] arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            for (int i = 0; i < arr.Length; ++i)
            {
                // Only monsters without a target get one; existing targets are left alone.
                if (arr[i].getAttackTarget() == null)
                {
                    int tar_i = Random.Range(0, this.attack_target_list.Count);
                    arr[i].setAttackTarget(this.attack_target_list[tar_i].transform);
                }
            }
        }

        // 防止玩家打死  攻击目标列表中的目标。
        private void UpdateAttackTargetList()
        {
            if (this.reset_target_list_timer > 0.0f)
            {
                this.reset_target_list_timer -= Time.deltaTime;
                return;
            }
            this.reset_target_list_timer = 1.0f;


            // Rebuilt from the hero layer's children that carry a living Creature, so dead or
            // removed heroes drop out within a second.
            this.attack_target_list.Clear();
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; ++i)
            {
                Creature h = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
                if (h != null && h.IsAlive)
                {
                    this.attack_target_list.Add(h);
                }
            }
        }

        [PunRPC]
        protected void OnEventCancelWallLeft()
        {
            this.CancelWallLeft();
        }

        private void CancelWallLeft()
        {
            // Moves the wall collider 100 units to the left and drops the camera's minimum x to
            // -100, so the stage is open again.
            wall_left_collider.offset = new Vector2(-100.0f, 0.0f);
            ddSystem.camCtrl.cam_min_x = -100.0f;
        }

        private void UpdateCheckPlayerPos()
        {
            Vector2 cur_p = this.transform.position;
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; ++i)
            {
                Transform h_t = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                if (h_t != null)
                {
                    // Plain Euclidean distance between the hero and the boss origin.
                    float dis = Mathf.Pow((h_t.position.x - cur_p.x) * (h_t.position.x - cur_p.x) + (h_t.position.y - cur_p.y) * (h_t.position.y - cur_p.y) * 1.0f, 0.5f);
                    // A hero inside the 5.5-unit circle is moved along x to the circle's left edge
                    // at its own height, since 30.25 is 5.5 squared. With a y gap of 3, b =
                    // sqrt(21.25) ≈ 4.61, so the hero lands 4.61 left of the boss, even if it was
                    // on the right.
                    if (dis < 5.5f)
                    {
                        float a = (h_t.position.y - cur_p.y) * (h_t.position.y - cur_p.y) * 1.0f;
                        float b = Mathf.Pow(30.25f - a, 0.5f);

                        Vector3 new_p = h_t.position;
                        new_p.x = cur_p.x - b;

                        h_t.position = new_p;
                    }
                }
            }
        }

        private void UpdateCheckBombs()
        {
            Vector2 cur_p = this.transform.position;
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.temp_objs_layer.childCount; ++i)
            {
                Transform bomb_t = ddSystem.stageCtrl.cur_stage.temp_objs_layer.GetChild(i);
                if (bomb_t != null)
                {
                    float dis = Mathf.Pow((bomb_t.position.x - cur_p.x) * (bomb_t.position.x - cur_p.x) + (bomb_t.position.y - cur_p.y) * (bomb_t.position.y - cur_p.y) * 1.0f, 0.5f);
                    // Bombs within 5 units of the boss become able to explode.
                    if (dis < 5.0f)
                    {
                        Anim_Bomb_Character bc = bomb_t.GetComponent<Anim_Bomb_Character>();
                        if (bc != null)
                        {
                            bc.SetToCanExplode();
                        }
                    }
                }
            }

            // 物品受击。
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.item_layer.childCount; ++i)
            {
                Transform item_t = ddSystem.stageCtrl.cur_stage.item_layer.GetChild(i);
                if (item_t != null)
                {
                    float dis = Mathf.Pow((item_t.position.x - cur_p.x) * (item_t.position.x - cur_p.x) + (item_t.position.y - cur_p.y) * (item_t.position.y - cur_p.y) * 1.0f, 0.5f);
                    // Items get the same 5.5-unit push to the left edge as heroes.
                    if (dis < 5.5f)
                    {
                        float a = (item_t.position.y - cur_p.y) * (item_t.position.y - cur_p.y) * 1.0f;
                        float b = Mathf.Pow(30.25f - a, 0.5f);

                        Vector3 new_p = item_t.position;
                        new_p.x = cur_p.x - b;

                        item_t.position = new_p;
                    }

                    // Afterwards, any item left of world x = -9 is held at -9.
                    if (item_t.position.x < -9.0f)
                    {
                        Vector3 new_p = item_t.position;
                        new_p.x = -9.0f;
                        item_t.position = new_p;
                    }
                }
            }
        }

        private void lowerMonsterBornHP(GameObject m_obj)
        {
            MonsterData md = m_obj.GetComponent<MonsterData>();
            if (md != null)
            {
                // Both the data HP and the current HP are cut to 70% and truncated: 45 becomes 31,
                // from 31.5. Each call cuts again, so a monster should pass through here once.
                md.hp = (int)(md.hp * 0.7f);
            }

            Monster m = m_obj.GetComponent<Monster>();
            if (m != null)
            {
                m.propertiesInspector.CurrentHp = (int)(m.propertiesInspector.CurrentHp* 0.7f);
            }
        }
    }
}
