/*
 * Runs a fortress boss fight. Start freezes every monster AI in the stage's monster layer. The
 * intro coroutine or StopPainting then releases them, cuts their HP and enters Battle. Every
 * client keeps heroes out of a 5.5-unit circle around the boss and rebuilds its living-hero list
 * each second. Only the master runs the mortar, soldier and bomber timers, hands targets to idle
 * monsters, primes nearby bombs and checks for armor break. Mortar shots carry a random seed in an
 * RPC so each client builds the same local bomb. On death, the left wall is dropped for everyone
 * and a coroutine clears the field and drops souls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class AI_Boss_GoblinFortress : BossAI
    {
        /// <summary>
        /// Opposite corners of the box that mortar aim points are clamped into; lb_corner is used
        /// as the lower bound and rt_corner as the upper bound on both axes.
        /// </summary>
        public Vector2 lb_corner, rt_corner;
        public Animator stings_wall;
        public Animator king_animator;
        /// <summary>
        /// Start makes both gates drop nothing and zeroes their born_goblin_number;
        /// UpdateBornGoblinSoldiers then calls BornOneGoblin on one of them at random.
        /// </summary>
        public AI_Goblin_Gate goblin_gate_1, goblin_gate_2;

        private DDSystem ddSystem;
        private Monster monster;
        private MonsterAnim monsterAnim;
        private DamageInfo m_damageInfo;

        /// <summary>
        /// Starts at Ready, the enum's first value, and becomes Battle through the intro coroutine,
        /// StopPainting or the Ready check in Update; only Battle runs the spawn and mortar timers.
        /// </summary>
        private GoblinFortress_State m_state;

        private enum GoblinFortress_State
        {
            Ready,
            Battle,
            Rampage,
        }

        /// <summary>
        /// isStartAI holds back the master's per-frame logic until the intro ends or is skipped;
        /// isBossDied makes the death handling in Update run once.
        /// </summary>
        private bool isStartAI, isBossDied;
        /// <summary>
        /// Set once by UpdateCheckArmorBreak on the master and again by ArmorBreakProcess on every
        /// client through the RPC; once it is true, the HP check stops.
        /// </summary>
        [System.NonSerialized]
        public bool isArmorBreak;
        /// <summary>
        /// Living heroes taken from the hero layer, rebuilt at most once a second on every client;
        /// the mortar, bomber and target-refresh code pick from it by random index.
        /// </summary>
        private List<Creature> attack_target_list;
        public Transform armor_normal, armor_break, wood_board, armor_break_ps;
        public BreakableEntity be_1, be_2, be_3;

        public GameObject mortar_bomb_prefab;
        /// <summary>
        /// Each timer counts down by Time.deltaTime to zero or below, then is refilled from its
        /// interval times a random factor.
        /// </summary>
        private float mortar_shoot_timer, mortar_shoot_interval;

        private float born_soldier_timer, born_soldier_interval;
        private float born_goblin_bomber_interval;
        private float born_goblin_bomber_timer;
        public GameObject goblin_bomber_prefab;

        private float refresh_atk_target_timer;
        private float reset_target_list_timer;

        public BoxCollider2D wall_left_collider;

        /// <summary>
        /// Starts true and is read in BossDie to grant the Blaster achievement; nothing in this
        /// class clears it.
        /// </summary>
        [System.NonSerialized]
        public bool isAchieveBlasterAchievement = true;

        protected override void Start()
        {
            base.Start();

            monster = GetComponent<Monster>();
            monsterAnim = GetComponent<MonsterAnim>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            m_damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            attack_target_list = new List<Creature>();
            goblin_gate_1.SetDontDropThing();
            goblin_gate_2.SetDontDropThing();
            goblin_gate_1.born_goblin_number = 0;
            goblin_gate_2.born_goblin_number = 0;

            mortar_shoot_interval = 4.0f;
            born_soldier_interval = 8.0f;
            born_goblin_bomber_interval = 5.0f;
            // First delays are drawn from the unscaled intervals, before the multipliers below, so
            // the first mortar comes within 0–4 s and the first soldier within 0–8 s; the bomber
            // timer starts at zero, so the first bomber appears on the first Battle frame.
            mortar_shoot_timer = Random.Range(0.0f, mortar_shoot_interval);
            born_soldier_timer = Random.Range(0.0f, born_soldier_interval);
            born_goblin_bomber_timer = 0.0f;

            // Every monster already placed is frozen until the intro ends; StartAnimProcess or
            // StopPainting turns them back on.
            MonsterAI[] monster_ai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            foreach (MonsterAI mai in monster_ai_arr)
            {
                mai.enabled = false;
            }

            // Worked example: with CD_Interval 1.5 the mortar interval becomes 6.0 s, and on
            // Nightmare 6.0 × 0.9 = 5.4 s; the soldier and bomber intervals scale the same way.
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
            // Started by name so that StopPainting can stop it by name; StopCoroutine with a
            // string halts only coroutines that were started with a string.
            StartCoroutine("StartAnimProcess");
        }

        public override void StopPainting()
        {
            base.StopPainting();
            StopCoroutine("StartAnimProcess");

            // Skipping the intro does what the end of StartAnimProcess would do. The isStartAI
            // check stops it running again after the coroutine has finished, which would cut
            // monster HP twice, to 0.7 × 0.7 = 49%.
            if (!isStartAI)
            {
                isStartAI = true;
                MonsterAI[] ais = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
                foreach (MonsterAI ai in ais)
                {
                    ai.enabled = true;
                    lowerMonsterBornHP(ai.gameObject);
                }

                m_state = GoblinFortress_State.Battle;
            }
        }

        private IEnumerator StartAnimProcess()
        {
            // The timed crossfades add up to 0.6 + 2.0 + 1.2 + 1.2 + 1.5 = 6.5 s before the
            // monsters are released.
            monsterAnim.idle();
            king_animator.CrossFade("discover", 0.1f);
            yield return new WaitForSeconds(0.6f);
            king_animator.CrossFade("silence", 0.1f);
            yield return new WaitForSeconds(2.0f);
            king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.2f);
            king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.2f);
            king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.5f);

            isStartAI = true;
            MonsterAI[] ais = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            foreach (MonsterAI ai in ais)
            {
                ai.enabled = true;
                lowerMonsterBornHP(ai.gameObject);
            }
            m_state = GoblinFortress_State.Battle;
        }

        public override void BossDie()
        {
            base.BossDie();
            monsterAnim.die();
            StartCoroutine(BossDieProcess());

            if (isAchieveBlasterAchievement)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Blaster);
            }
        }

        private IEnumerator BossDieProcess()
        {
            // Freezing every monster AI first stops the fighting; the loop further down then
            // finishes off any monster still alive.
            MonsterAI[] ai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
            for (int i = 0; i < ai_arr.Length; ++i)
            {
                ai_arr[i].enabled = false;
            }

            yield return new WaitForSeconds(1.0f);

            // Points the camera 5 units left of the boss, measured from the local player. It is
            // computed again at the "shocked" step because the player may have moved, and reset to
            // zero when the king dies.
            ddSystem.camCtrl.follow_offset = transform.position - ddSystem.GetLocalPlayer().transform.position + new Vector3(-5.0f, 0.0f, 0.0f);

            Monster[] m_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<Monster>();
            for (int i = 0; i < m_arr.Length; ++i)
            {
                // The IsAlive check skips monsters that are already dead; each living one is
                // marked dead before HardValueHandle is called with direction (-1, 0, 0).
                if (m_arr[i].IsAlive)
                {
                    m_arr[i].IsAlive = false;
                    m_arr[i].HardValueHandle(1, -1.0f, new Vector3(-1.0f, 0.0f, 0.0f), 1.0f, 10, 0.8f);
                }
            }

            yield return new WaitForSeconds(1.0f);
            king_animator.CrossFade("shocked", 0.1f);

            ddSystem.camCtrl.follow_offset = transform.position - ddSystem.GetLocalPlayer().transform.position + new Vector3(-5.0f, 0.0f, 0.0f);

            // From the start of this coroutine the sequence runs 1 + 1 + 6.8 + 0.5 + 1.5 = 10.8 s
            // before ItemUnLock is called.
            yield return new WaitForSeconds(6.8f);
            king_animator.CrossFade("die", 0.1f);

            ddSystem.camCtrl.follow_offset = Vector3.zero;

            yield return new WaitForSeconds(0.5f);
            DropSoul();
            yield return new WaitForSeconds(1.5f);
            monster.ItemUnLock();
        }

        /// <summary>
        /// The wall and camera limit are also released when this object is destroyed, even if the
        /// death RPC never arrived.
        /// </summary>
        private void OnDestroy()
        {
            CancelWallLeft();
        }

        private void DropSoul()
        {
            Monster dd_monster = GetComponent<Monster>();

            Vector3 drop_point = this.transform.position;
            // Souls appear around a point 7 units left of the boss and 0.5 up, each then scattered
            // by up to ±2 in x and ±1 in y.
            drop_point.x -= 7.0f;
            drop_point.y += 0.5f;

            // Only the master spawns souls; on other clients this method does nothing.
            if (PhotonNetwork.isMasterClient)
            {
                int i, j;
                Vector3 point;
                float to_x, to_y;
                Soul soul;
                DropEntity drop_ent;
                if (dd_monster.m_dropSoulNum != 0)
                {
                    for (i = 0; i < dd_monster.m_dropSoulNum; ++i)
                    {
                        // Each small soul is rolled on its own. j is 0–99, so with m_dropSoulProb
                        // 60 a soul drops when j is 0–59, which is 60% of the time; a value of 100
                        // or more drops every soul.
                        j = Random.Range(0, 100);
                        if (j < dd_monster.m_dropSoulProb)
                        {
                            soul = ddSystem.soulMgr.GetSoul();
                            point = drop_point;
                            point.x += Random.Range(-2.0f, 2.0f);
                            point.y += Random.Range(-1.0f, 1.0f);
                            soul.transform.position = point;
                            soul.gameObject.SetActive(true);

                            drop_ent = soul.GetComponent<DropEntity>();
                            to_x = Random.Range(-6.0f, 6.0f);
                            to_y = Random.Range(-3.0f, 3.0f);
                            // A random pair within ±6 and ±3 is passed to Drop together with the
                            // start point.
                            drop_ent.Drop(to_x, to_y, point);
                        }
                    }
                }

                if (dd_monster.m_dropBigSoulNum != 0)
                {
                    // Big souls are not rolled: every one of m_dropBigSoulNum drops.
                    for (i = 0; i < dd_monster.m_dropBigSoulNum; ++i)
                    {
                        soul = ddSystem.soulMgr.GetBigSoul();
                        point = drop_point;
                        point.x += Random.Range(-2.0f, 2.0f);
                        point.y += Random.Range(-1.0f, 1.0f);
                        soul.transform.position = point;
                        soul.gameObject.SetActive(true);

                        drop_ent = soul.GetComponent<DropEntity>();
                        to_x = Random.Range(-6.0f, 6.0f);
                        to_y = Random.Range(-3.0f, 3.0f);
                        drop_ent.Drop(to_x, to_y, point);
                    }
                }
            }
        }

        private void Update()
        {
            // The next two calls run on every client, so each one pushes its heroes out of the
            // boss area and has its own target list for the mortar RPC.
            if (!photonView.isActived) return;

            UpdateCheckPlayerPos();
            UpdateAttackTargetList();

            // From here on only the master runs the fight logic, and only after the intro has
            // released the monsters.
            if (!PhotonNetwork.isMasterClient) return;
            if (!isStartAI) return;
            if (isBossDied) return;
            if (!monster.IsAlive)
            {
                // The flag makes this happen once; the RPC reaches every client, master included.
                isBossDied = true;
                photonView.RPC("OnEventCancelWallLeft", PhotonTargets.All);

                return;
            }

            if (ddSystem.isHerosDie()) return;

            // Ready switches to Battle once any hero is within 8 units in x, or as soon as the
            // boss has taken any damage.
            if (m_state == GoblinFortress_State.Ready)
            {
                for (int i = 0; i < ddSystem.heros.Count; ++i)
                {
                    if (Mathf.Abs(ddSystem.heros[i].transform.position.x - transform.position.x) < 8.0f)
                    {
                        m_state = GoblinFortress_State.Battle;
                        break;
                    }
                }
                if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp)
                {
                    m_state = GoblinFortress_State.Battle;
                }
            }
            else if (m_state == GoblinFortress_State.Battle)
            {
                UpdateMortarShoot();
                UpdateBornGoblinSoldiers();
                UpdateBornGoblinBomber();
            }
            else if (m_state == GoblinFortress_State.Rampage)
            {
            }
            // These three run in every live state, not only in Battle.
            UpdateMonstersAtkTarget();
            UpdateCheckBombs();
            UpdateCheckArmorBreak();
        }

        private void UpdateCheckArmorBreak()
        {
            // Worked example: with maxHp 1000 the armor breaks on the first frame CurrentHp is
            // below 600. The bomber interval then grows by half (5.0 → 7.5 s) and the soldier
            // interval shrinks to 70% (8.0 → 5.6 s), on the master only, since only the master
            // runs the timers.
            if (isArmorBreak) return;
            if (monster.propertiesInspector.CurrentHp < (monster.propertiesInspector.maxHp * 0.6f))
            {
                isArmorBreak = true;
                born_goblin_bomber_interval *= 1.5f;
                born_soldier_interval *= 0.7f;
                photonView.RPC("OnEventArmorBreak", PhotonTargets.All);
            }
        }

        [PunRPC]
        protected void OnEventArmorBreak()
        {
            // Runs on every client, so each one swaps its own armor visuals.
            StartCoroutine(ArmorBreakProcess());
        }

        private IEnumerator ArmorBreakProcess()
        {
            isArmorBreak = true;
            wood_board.gameObject.SetActive(false);
            armor_break_ps.gameObject.SetActive(true);
            armor_normal.gameObject.SetActive(false);
            armor_break.gameObject.SetActive(true);
            // The breakable pieces break one short wait after the visuals are swapped.
            yield return new WaitForSeconds(0.05f);
            be_1.Break(-1, 8);
            be_2.Break(-1, 8);
            be_3.Break(-1, 8);
        }

        private void UpdateMortarShoot()
        {
            // Any overshoot below zero is dropped, since the refill does not carry the remainder;
            // with a 4 s interval the next shot comes 3.2–4.8 s later.
            if (mortar_shoot_timer > 0.0f)
            {
                mortar_shoot_timer -= Time.deltaTime;
                return;
            }
            else
            {
                StartCoroutine(MortarShootProcess());
                mortar_shoot_timer = Random.Range(0.8f, 1.2f) * mortar_shoot_interval;
            }
        }

        private IEnumerator MortarShootProcess()
        {
            // The king plays "fire" at once and the boss attack animation follows 1 s later, each
            // only while the boss lives; no bomb is created here, because bombs come only from
            // OnEventMortarShootBomb.
            if (monster.IsAlive)
            {
                king_animator.CrossFade("fire", 0.1f);
            }

            yield return new WaitForSeconds(1.0f);

            if (monster.IsAlive && monsterAnim.isCanAtk())
            {
                monsterAnim.attack0();
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        void EvtMortarShootBomb()
        {
            // Does nothing while no heroes are alive or on non-master clients. The master sends
            // one seed to every client so that each client's Random draws give the same target
            // index and offsets.
            if (attack_target_list.Count == 0) return;

            if (!PhotonNetwork.isMasterClient) return;

            photonView.RPC("OnEventMortarShootBomb", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
        }

        [PunRPC]
        protected void OnEventMortarShootBomb(int seed)
        {
            // Seeding Random makes the index and the ±2, ±0.5 offsets match on all clients, as
            // long as their target lists hold the same heroes in the same order.
            Random.InitState(seed);
            // Each client rebuilds its list now, so all draw from the current living heroes, and
            // skips the shot if it sees none.
            reset_target_list_timer = 0.0f;
            UpdateAttackTargetList();
            if (attack_target_list.Count == 0) return;
            int ranIndex = Random.Range(0, attack_target_list.Count);
            Creature target = attack_target_list[ranIndex];
            if (target != null && target.IsAlive)
            {
                Vector2 born_p = m_damageInfo.transform.position;
                Vector2 target_p = target.transform.position;
                target_p.x += Random.Range(-2.0f, 2.0f);
                target_p.y += Random.Range(-0.5f, 0.5f);
                // The aim point is clamped into the lb_corner–rt_corner box; for example, with
                // rt_corner.x at 11 and a hero at x 10 offset by +1.5, the bomb lands at x 11.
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

                BornMortarBomb(born_p, target_p);
            }
        }

        private void BornMortarBomb(Vector2 born_p, Vector2 target_p)
        {
            // Instantiate is local, not networked, so each client makes its own bomb from the same
            // seeded target. Parenting it under temp_objs_layer puts it in UpdateCheckBombs' scan.
            GameObject obj = Instantiate(mortar_bomb_prefab);
            Anim_MortarBomb mb = obj.GetComponent<Anim_MortarBomb>();
            mb.SetTargetPos(target_p);
            mb.transform.position = born_p;

            mb.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            mb.GetComponent<Entity>().changeDir(-1);
            
            // The bomb deals the boss's attack value. The child paths named here must exist in the
            // prefab, because Transform.Find returns null otherwise and the GetComponent call
            // would throw.
            DamageInfo damageInfo = obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = monster.propertiesInspector.attack;

            SpriteRenderer r = obj.transform.Find("noumenon/bomb").GetComponent<SpriteRenderer>();
            r.sortingLayerName = "Effect";

            ParticleSorting ps_1 = obj.transform.Find("noumenon/particleEffect_fire").GetComponent<ParticleSorting>();
            ps_1.sorting_layer = "Effect";

            ParticleSorting ps_2 = obj.transform.Find("noumenon/particleEffect_fire/fire_core").GetComponent<ParticleSorting>();
            ps_2.sorting_layer = "Effect";
        }

        private void UpdateBornGoblinSoldiers()
        {
            if (born_soldier_timer > 0.0f)
            {
                born_soldier_timer -= Time.deltaTime;
                return;
            }
            else
            {
                // The timer is refilled before the cap check, so while the monster layer has more
                // than 16 children the spawn is skipped for a whole interval instead of being
                // retried next frame.
                born_soldier_timer = Random.Range(0.8f, 1.2f) * born_soldier_interval;
                if (ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 16) return;
                // Random.Range with ints leaves out the max, so r is 0 or 1 and each gate is
                // picked half the time.
                int r = Random.Range(0, 2);
                if (r == 0)
                {
                    goblin_gate_1.BornOneGoblin();
                }
                else
                {
                    goblin_gate_2.BornOneGoblin();
                }
            }
        }

        private void UpdateBornGoblinBomber()
        {
            if (born_goblin_bomber_timer > 0.0f)
            {
                born_goblin_bomber_timer -= Time.deltaTime;
                return;
            }
            else
            {
                born_goblin_bomber_timer = born_goblin_bomber_interval * Random.Range(0.8f, 1.2f);
                if (ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 16) return;

                // The integer Range gives x of -14, -13 or -12; y is a float from -2 to 3.5.
                Vector3 born_point = new Vector3(Random.Range(-14, -11), Random.Range(-2.0f, 3.5f), 0f);
                // PhotonNetwork.Instantiate spawns the bomber for all clients, but AddComponent is
                // local, so BomberFighter exists only on the master's copy; its Update acts only
                // on the master anyway.
                GameObject obj = PhotonNetwork.Instantiate(goblin_bomber_prefab.name, born_point, Quaternion.identity, 0);
                obj.GetComponent<Entity>().changeDir(1);
                obj.AddComponent<AI_Boss_GoblinFortress_BomberFighter>();

                // The position is set again after parenting to the monster layer, where the bomber
                // counts toward the 16-child cap.
                obj.transform.parent = ddSystem.stageCtrl.cur_stage.monster_layer;
                obj.transform.position = born_point;

                if (attack_target_list.Count > 0)
                {
                    int r = Random.Range(0, attack_target_list.Count);
                    Creature target = attack_target_list[r];
                    if (target != null)
                    {
                        obj.GetComponent<MonsterAI>().setAttackTarget(target.transform);
                    }
                }

                lowerMonsterBornHP(obj);

                Monster monster = obj.GetComponent<Monster>();
                // The bomber's own drops are turned off; the added BomberFighter may drop a bomb
                // prop instead.
                monster.m_isDropThings = false;
                monster.m_dropSoulNum = 0;
            }
        }

        private void UpdateMonstersAtkTarget()
        {
            if (refresh_atk_target_timer > 0.0f)
            {
                refresh_atk_target_timer -= Time.deltaTime;
                return;
            }
            else
            {
                // With no living heroes the timer is not reset, so this retries every frame until
                // a hero appears. Otherwise it runs every 0.5 s and gives a random hero only to
                // monsters that have no target.
                if (attack_target_list.Count == 0) return;
                refresh_atk_target_timer = 0.5f;
                // GetComponentsInChildren collects the monsters under the layer.
                MonsterAI[] mai_arr = ddSystem.stageCtrl.cur_stage.monster_layer.GetComponentsInChildren<MonsterAI>();
                for (int i = 0; i < mai_arr.Length; ++i)
                {
                    if (mai_arr[i].getAttackTarget() == null)
                    {
                        int r = Random.Range(0, attack_target_list.Count);
                        mai_arr[i].setAttackTarget(attack_target_list[r].transform);
                    }
                }
            }
        }

        private void UpdateAttackTargetList()
        {
            // Rebuilt once a second; OnEventMortarShootBomb sets the timer to zero to force a
            // rebuild on the next call.
            if (reset_target_list_timer > 0.0f)
            {
                reset_target_list_timer -= Time.deltaTime;
                return;
            }
            else
            {
                reset_target_list_timer = 1.0f;
                attack_target_list.Clear();
                Creature creature = null;
                for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; ++i)
                {
                    creature = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
                    // Only children with a living Creature component are kept, in child order.
                    if (creature != null && creature.IsAlive)
                    {
                        attack_target_list.Add(creature);
                    }
                }
            }
        }

        [PunRPC]
        protected void OnEventCancelWallLeft()
        {
            CancelWallLeft();
        }

        private void CancelWallLeft()
        {
            // Moves the left wall's collider 100 units left and lowers the camera's minimum x to
            // -100, lifting both limits on the left side.
            wall_left_collider.offset = new Vector2(-100.0f, 0.0f);
            ddSystem.camCtrl.cam_min_x = -100.0f;
        }

        //对player的位置做调整，避免player进入Boss区域
        private void UpdateCheckPlayerPos()
        {
            Vector2 boss_pos = transform.position;

            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; ++i)
            {
                Transform tm = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                if (tm != null)
                {
                    float D = Mathf.Pow(
                                    (tm.position.x - boss_pos.x) * (tm.position.x - boss_pos.x)
                                    + (tm.position.y - boss_pos.y) * (tm.position.y - boss_pos.y) * 1.0f,
                                    0.5f);
                    // Heroes closer than 5.5 are moved in x only, onto the left edge of the circle
                    // at their current y. With dy = 3.3, 5.5² − 3.3² = 19.36, whose root is 4.4,
                    // so x becomes boss.x − 4.4; a hero to the right of the boss is also moved to
                    // the left side.
                    if (D < 5.5f)
                    {
                        float y_d = (tm.position.y - boss_pos.y) * (tm.position.y - boss_pos.y) * 1.0f;
                        float x_d = Mathf.Pow(5.5f * 5.5f - y_d, 0.5f);
                        Vector3 new_p = tm.position;
                        new_p.x = boss_pos.x - x_d;
                        tm.position = new_p;
                    }
                }
            }
        }

        //对炸弹的范围做调整
        private void UpdateCheckBombs()
        {
            Vector2 boss_pos = transform.position;
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.temp_objs_layer.childCount; ++i)
            {
                Transform tm = ddSystem.stageCtrl.cur_stage.temp_objs_layer.GetChild(i);
                if (tm != null)
                {
                    float D = Mathf.Pow(
                                    (tm.position.x - boss_pos.x) * (tm.position.x - boss_pos.x)
                                    + (tm.position.y - boss_pos.y) * (tm.position.y - boss_pos.y) * 1.0f,
                                    0.5f);
                    // Bombs in temp_objs_layer within 5 units of the boss are made able to
                    // explode; other objects in that layer are left as they are.
                    if (D < 5.0f)
                    {
                        Anim_Bomb_Character abc = tm.GetComponent<Anim_Bomb_Character>();
                        if (abc != null)
                        {
                            abc.SetToCanExplode();
                        }
                    }
                }
            }
            
            // Items get the same 5.5 push-out as heroes, then a floor at world x = -9; the floor
            // is applied second, so it wins when the two disagree.
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.item_layer.childCount; ++i)
            {
                Transform tm = ddSystem.stageCtrl.cur_stage.item_layer.GetChild(i);
                if (tm != null)
                {
                    float D = Mathf.Pow(
                                    (tm.position.x - boss_pos.x) * (tm.position.x - boss_pos.x)
                                    + (tm.position.y - boss_pos.y) * (tm.position.y - boss_pos.y) * 1.0f,
                                    0.5f);
                    if (D < 5.5f)
                    {
                        float y_d = (tm.position.y - boss_pos.y) * (tm.position.y - boss_pos.y) * 1.0f;
                        float x_d = Mathf.Pow(5.5f * 5.5f - y_d, 0.5f);
                        Vector3 new_p = tm.position;
                        new_p.x = boss_pos.x - x_d;
                        tm.position = new_p;
                    }
                    if (tm.position.x < -9.0f)
                    {
                        Vector3 new_p = tm.position;
                        new_p.x = -9.0f;
                        tm.position = new_p;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts both the stored HP and the current HP to 70%, truncating, so 95 becomes 66. Either
        /// component may be missing, and applying this twice leaves 49%.
        /// </summary>
        private void lowerMonsterBornHP(GameObject m_obj)
        {
            MonsterData monsterData = m_obj.GetComponent<MonsterData>();
            if (monsterData != null)
            {
                monsterData.hp = (int)(monsterData.hp * 0.7f);
            }

            Monster monster = m_obj.GetComponent<Monster>();
            if (monster != null)
            {
                monster.propertiesInspector.CurrentHp = (int)(monster.propertiesInspector.CurrentHp * 0.7f);
            }
        }
    }
}
