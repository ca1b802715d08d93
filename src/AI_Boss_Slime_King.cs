/*
 * Runs a boss fight as a small state machine. The boss waits in Ready until a hero comes within 10
 * units on x or the boss loses HP. It then alternates Battle legs, where it walks to a grid point
 * near the nearest hero, with Rest pauses, where it stands and faces that hero, and in both it
 * counts down timers that trigger a ball throw and a jump. Only the Photon master client advances
 * the states, and each attack event sends a random seed by RPC so every client reseeds Random and
 * builds the same bullets and stones locally. When the boss dies, every client stops the other
 * monsters, kills them, and on the level-1 setup opens the exit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_Slime_King : BossAI
    {
        /// <summary>
        /// Prefab for big bullets; boss_bullet_s_prefab is used for the small ones.
        /// </summary>
        public GameObject boss_bullet_prefab;
        public GameObject boss_bullet_s_prefab;
        public GameObject trap_stone_prefab;
        /// <summary>
        /// Blocks the exit; on the level-1 setup it is moved to (0,100,0) to open the way once the
        /// boss is gone.
        /// </summary>
        public GameObject way_collide_obj;
        /// <summary>
        /// move_p_LB and move_p_RU are the inclusive corners of the walk grid, which steps 1 on x
        /// and 0.5 on y; LB must not exceed RU on either axis, or move_pos stays empty and
        /// setMove2Pos has nothing to index.
        /// </summary>
        public Vector3 move_p_LB;
        public Vector3 move_p_RU;

        //level1 干掉boss开放出口
        //level2 干掉精英怪开放出口
        public bool isLevel2;

        /// <summary>
        /// Found through the scene object named "system"; supplies heros, camCtrl and stageCtrl.
        /// </summary>
        private DDSystem ddSystem;

        private Monster m_monsterBoss;
        private MonsterAnim m_monsterAnim;
        /// <summary>
        /// Set only by StartAIDelay; until then Update does nothing.
        /// </summary>
        private bool isStart;
        /// <summary>
        /// Latched once the boss is seen dead; it stops Update and any running stone waves.
        /// </summary>
        private bool isBossDie;
        /// <summary>
        /// m_state is never assigned in Start, so a new boss begins in Ready, the enum's default
        /// value.
        /// </summary>
        enum SlimeKing_State
        {
            Ready,
            Rest,
            Battle,
            Rampge,
        }
        private SlimeKing_State m_state;
        /// <summary>
        /// Seconds left in the current Battle (5–8 s) or Rest (1–3 s) phase.
        /// </summary>
        private float m_state_timer;
        /// <summary>
        /// Candidate destinations built once in Start from the LB/RU grid.
        /// </summary>
        private List<Vector3> move_pos;
        /// <summary>
        /// Nearest hero, re-searched every 2 s by UpdateTarget.
        /// </summary>
        private Transform move_target;
        private float reset_target_timer;
        private Vector3 move_2_pos;
        /// <summary>
        /// True forces UpdateMove to choose a new move_2_pos on its next call.
        /// </summary>
        private bool needMoveChoic = true;

        //throw slime ball
        private float throwSlimeBall_timer;
        /// <summary>
        /// Base seconds between ball throws after the Start scaling; each rearm picks 80–120 % of
        /// it.
        /// </summary>
        private float throwSlimeBall_interval;


        //jump beat
        private float slimeJump_timer;
        /// <summary>
        /// Base seconds between jumps, scaled and randomised the same way as the throw interval.
        /// </summary>
        private float slimeJump_interval;


        // Use this for initialization
        protected override void Start()
        {
            // The base class is initialised before this class's own setup runs.
            base.Start();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            m_monsterBoss = GetComponent<Monster>();
            m_monsterAnim = GetComponent<MonsterAnim>();
            // Example: LB (0,0) and RU (2,1) give x 0,1,2 times y 0,0.5,1, so nine points.
            move_pos = new List<Vector3>();
            for (float x = move_p_LB.x;
                x <= move_p_RU.x;
                x += 1)
            {
                for (float y = move_p_LB.y; y <= move_p_RU.y; y += 0.5f)
                {
                    move_pos.Add(new Vector3(x, y, 0));
                }
            }

            throwSlimeBall_interval = 5;
            slimeJump_interval = 7.5f;
            // Both scalings stack: with three or more heroes on Nightmare the throw interval is
            // 5·0.85·0.8 = 3.4 s and the jump interval is 7.5·0.9·0.8 = 5.4 s.
            if (ddSystem.heros.Count >= 3)
            {
                throwSlimeBall_interval *= 0.85f;
                slimeJump_interval *= 0.90f;
            }

            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                throwSlimeBall_interval *= 0.8f;
                slimeJump_interval *= 0.80f;
            }

            // The first throw can come within half an interval, while the first jump waits at
            // least 1 s; with the default 7.5 s the jump comes after 1–3.75 s.
            throwSlimeBall_timer = Random.Range(0, throwSlimeBall_interval / 2);
            slimeJump_timer = Random.Range(1, slimeJump_interval / 2);

            //segment
            if (!isLevel2)
            {
                // The level-1 boss begins inactive and the camera is held between -1 and 6.6 on x
                // until the fight ends.
                m_monsterAnim.unactivated();

                //镜头左移
                ddSystem.camCtrl.cam_min_x = -1;
                ddSystem.camCtrl.cam_max_x = 6.6f; //镜头左右边界
            }
            else
            {
                // The level-2 boss starts its own AI after the 2 s delay instead of waiting for
                // EvtStartAI.
                StartCoroutine(StartAIDelay());
            }
        }

        /// <summary>
        /// Adds to the base stop by halting the animation of the scene object named
        /// "SlimeKing_break_Tank", when one exists.
        /// </summary>
        public override void StopPainting()
        {
            base.StopPainting();
            GameObject breakTank = GameObject.Find("SlimeKing_break_Tank");
            if (breakTank != null)
            {
                breakTank.GetComponent<Slime_King_Break_Tank>().StopAnim();
            }
        }

        private void Update()
        {
            if (!photonView.isActived)
            {
                return;
            }

            if (!isStart)
            {
                return;
            }

            if (isBossDie)
            {
                return;
            }


            //boss检测
            if (!isBossDie && !m_monsterBoss.IsAlive)
            {
                isBossDie = true;
                if (!isLevel2)
                {
                    //镜头右移
                    ddSystem.camCtrl.cam_min_x = -20;
                    way_collide_obj.transform.position = new Vector3(0, 100, 0);
                }
                StartCoroutine(killSlimes());
                return;
            }

            // Everything below drives movement and attacks, and runs only on the master client.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // With every hero down, it only keeps walking between grid points; it refreshes no
            // target and makes no attacks.
            if (ddSystem.isHerosDie())
            {
                UpdateMove();
                return;
            }

            UpdateTarget();

            // Ready turns into Battle (5–8 s) once any hero is within 10 units on x or the boss
            // has taken any damage.
            if (m_state == SlimeKing_State.Ready)
            {
                for (int i = 0; i < ddSystem.heros.Count; ++i)
                {
                    float dist_x = Mathf.Abs(transform.position.x - ddSystem.heros[i].transform.position.x);
                    if (dist_x < 10)
                    {
                        m_state = SlimeKing_State.Battle;
                        m_state_timer = Random.Range(5.0f, 8.0f);
                        return;
                    }
                }

                if (m_monsterBoss.propertiesInspector.CurrentHp < m_monsterBoss.propertiesInspector.maxHp)
                {
                    m_state = SlimeKing_State.Battle;
                    m_state_timer = Random.Range(5.0f, 8.0f);
                    return;
                }
            }
            else if (m_state == SlimeKing_State.Rest)
            {
                m_monsterAnim.idle();
                if (move_target != null)
                {
                    // A negative product means the target lies opposite the facing direction, so
                    // the boss turns to face it.
                    if ((move_target.position.x - transform.position.x) * m_monsterBoss.getDir() < 0)
                    {
                        m_monsterBoss.moveHandler.needTurn = true;
                    }
                }

                // The attack timers keep running during Rest, so the boss can throw and jump while
                // standing.
                UpdateThrowSlimeBall();
                UpdateSlimeJump();

                m_state_timer -= Time.deltaTime;
                if (m_state_timer < 0)
                {
                    // Setting the flag makes the next Battle leg choose a fresh destination.
                    needMoveChoic = true;
                    m_state = SlimeKing_State.Battle;
                    m_state_timer = Random.Range(5.0f, 8.0f);
                }
            }
            else if (m_state == SlimeKing_State.Battle)
            {
                // UpdateMove can end Battle early by switching to Rest when the boss comes within
                // 1 unit of its destination.
                UpdateMove();

                UpdateThrowSlimeBall();
                UpdateSlimeJump();

                m_state_timer -= Time.deltaTime;
                if (m_state_timer < 0)
                {
                    m_state = SlimeKing_State.Rest;
                    m_state_timer = Random.Range(1.0f, 3.0f);
                }
            }
            else if (m_state == SlimeKing_State.Rampge)
            {
            }
        }

        /// <summary>
        /// Repeats the level-1 exit opening when the boss object is destroyed; the null checks let
        /// it run even if the system, camera controller or blocker are already gone.
        /// </summary>
        private void OnDestroy()
        {
            if (!isLevel2 && ddSystem != null && ddSystem.camCtrl != null)
            {
                ddSystem.camCtrl.cam_min_x = -20;
                if (way_collide_obj != null)
                {
                    way_collide_obj.transform.position = new Vector3(0, 100, 0);
                }
            }
        }

        /// <summary>
        /// Plays the death animation, drops the soul and opens the level-1 exit. It then resizes
        /// the foot collider under "shadow/other_collide" to offset (0.8,0) and size 2×3.2, and
        /// asks each hero to reset its facing.
        /// </summary>
        public override void BossDie()
        {
            base.BossDie();
            m_monsterAnim.die();
            m_monsterBoss.SoulDrop();
            if (!isLevel2)
            {
                //镜头右移
                ddSystem.camCtrl.cam_min_x = -20;
                way_collide_obj.transform.position = new Vector3(0, 100, 0);
            }

            BoxCollider2D foot_collider = transform.Find("shadow/other_collide").GetComponent<BoxCollider2D>();
            foot_collider.offset = new Vector2(0.8f, 0);
            foot_collider.size = new Vector2(2, 3.2f);

            for (int i = 0; i < ddSystem.heros.Count; ++i)
            {
                ddSystem.heros[i].moveHandler.needResetDir = true;
            }

            Debug.LogWarning("slime king  BossDie ");
        }

        /// <summary>
        /// Disables every MonsterAI present under the monster layer and waits 2 s, making sure the
        /// boss plays its death animation. For the next 2 s it kills, each frame, any living
        /// non-boss monster, so monsters that appear during that time are caught too.
        /// </summary>
        private IEnumerator killSlimes()
        {
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
            {
                MonsterAI ai = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<MonsterAI>();
                if (ai != null)
                {
                    ai.enabled = false;
                }
            }

            yield return new WaitForSeconds(2);

            if (m_monsterAnim.isNotInState("die"))
            {
                m_monsterAnim.die();
            }

            float timer = 2;
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
                for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
                {
                    Monster monster = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<Monster>();
                    if (monster != null && monster.IsAlive && !monster.m_isBoss)
                    {
                        monster.IsAlive = false;
                        monster.die();
                    }
                }
            }
        }

        [DoNotRenameAttribute]
        private void EvtStartAI()
        {
            // Starts the AI with the same 2 s delay that level 2 uses.
            StartCoroutine(StartAIDelay());
        }

        /// <summary>
        /// Scales the boss by extra heroes, counting every hero beyond the first. With 3 heroes
        /// left = 2, so HP is ×2.2, attack and defence ×1.6, and hardness ×2.6; a base HP of 1000
        /// gives maxHp 2200. isStart and IsAlive are set with no yield between them, so Update
        /// never sees a started boss that is not yet alive.
        /// </summary>
        private IEnumerator StartAIDelay()
        {
            yield return new WaitForSeconds(2);           
            isStart = true;

            int left_player_count = ddSystem.heros.Count - 1;
            // With no heroes the count is clamped to 0, leaving the base stats unchanged.
            if(left_player_count <= 0)
            {
                left_player_count = 0;
            }
            float hp_radio = left_player_count * 0.6f + 1;
            float atk_radio = left_player_count * 0.3f + 1;
            MonsterData monsterData = GetComponent<MonsterData>();
            m_monsterBoss.propertiesInspector.maxHp = (int)(monsterData.hp * hp_radio);
            m_monsterBoss.propertiesInspector.CurrentHp = m_monsterBoss.propertiesInspector.maxHp;
            m_monsterBoss.propertiesInspector.defence = (int)(monsterData.defence * atk_radio);
            m_monsterBoss.propertiesInspector.attack = (int)(monsterData.attack * atk_radio);
            if(m_monsterBoss.m_isHardValueAddUp)
            {
                float hard_radio = left_player_count * 0.8f + 1;
                m_monsterBoss.m_beAttackedHardValueBase = (int)(m_monsterBoss.m_beAttackedHardValueBase * hard_radio);
            }
            m_monsterBoss.IsAlive = true;
        }

        /// <summary>
        /// Losing the target zeroes the timer so a new one is searched the same frame; otherwise
        /// the nearest transform under hero_layer is looked up every 2 s.
        /// </summary>
        private void UpdateTarget()
        {
            if (move_target == null)
            {
                reset_target_timer = 0;
            }
            reset_target_timer -= Time.deltaTime;

            if (reset_target_timer < 0)
            {
                reset_target_timer = 2f;
                move_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform);
            }
        }

        private void UpdateMove()
        {
            // A destination within 5 units of the target is picked once per leg.
            if (needMoveChoic)
            {
                needMoveChoic = false;
                setMove2Pos(5);
            }

            // Offsets are written only when the animator allows moving.
            bool canMove = m_monsterAnim.move();
            if (canMove)
            {
                Vector2 dir = (Vector2)(move_2_pos - transform.position);
                // Doubling y before normalising gives vertical travel a larger share of the speed;
                // (3,1) becomes (3,2), which normalises to about (0.83,0.55).
                dir.y *= 2;//move_y_radio
                dir = dir.normalized * m_monsterBoss.MoveSpeed;
                m_monsterBoss.moveHandler.offset_x = dir.x;
                m_monsterBoss.moveHandler.offset_y = dir.y;
                if (dir.x * m_monsterBoss.getDir() < 0)
                {
                    m_monsterBoss.moveHandler.needTurn = true;
                }
            }

            // Arrival is tested on every call, even when no move was allowed, and reaching the
            // point ends the leg with a 1–3 s Rest.
            float dist = MyMath.DistanceYHalf(transform.position, move_2_pos);
            if (dist < 1.0f)
            {
                needMoveChoic = true;
                m_state = SlimeKing_State.Rest;
                m_state_timer = Random.Range(1.0f, 3.0f);
            }
        }

        /// <summary>
        /// With no target it picks any grid point. Otherwise it tries up to 10 random points for
        /// one closer than dist to the target, and falls back to a random point when all 10 miss; j
        /// reaches 10 only if the loop never breaks.
        /// </summary>
        private void setMove2Pos(float dist)
        {
            if (move_target == null)
            {
                int i = Random.Range(0, move_pos.Count);
                move_2_pos = move_pos[i];
                return;
            }

            int j = 0;
            for (; j < 10; ++j)
            {
                int i = Random.Range(0, move_pos.Count);
                float heros_dist = MyMath.DistanceYHalf(move_target.position, move_pos[i]);
                if (heros_dist < dist)
                {
                    move_2_pos = move_pos[i];
                    break;
                }
            }

            if (j >= 10)
            {
                int i = Random.Range(0, move_pos.Count);
                move_2_pos = move_pos[i];
            }
        }

        /// <summary>
        /// Counts down while the timer is above zero; once it runs out, the timer stays there until
        /// the animator can attack, so the throw fires at the first chance. A 5 s interval rearms
        /// to 4–6 s.
        /// </summary>
        private void UpdateThrowSlimeBall()
        {
            if (throwSlimeBall_timer > 0)
            {
                throwSlimeBall_timer -= Time.deltaTime;
                return;
            }

            if (m_monsterAnim.isCanAtk())
            {
                m_monsterAnim.attack0();
                throwSlimeBall_timer = Random.Range(0.8f, 1.2f) * throwSlimeBall_interval;
            }
        }

        [DoNotRenameAttribute]
        private void EvtBornBullet()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // The master picks one seed and sends it to all clients, itself included, so each one
            // builds the same volley locally.
            photonView.RPC("OnEventBornBullet", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
        }

        [PunRPC]
        protected void OnEventBornBullet(int seed)
        {
            StartCoroutine(BornBulletProcess(seed));
        }

        private IEnumerator BornBulletProcess(int seed)
        {
            // Reseeds Unity's shared Random, so every later roll in this volley is the same on
            // each client.
            Random.InitState(seed);
            int number_big = 3;
            // Int Range excludes its maximum: 12–14 small and 3 big. There are no big ones when
            // the monster layer has more than 15 children, and Nightmare adds 1–2 big and 3–4
            // small.
            int number_small = Random.Range(12, 15);
            if (ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 15)
            {
                number_big = 0;
            }

            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                number_big += Random.Range(1, 3);
                number_small += Random.Range(3, 5);
            }

            // The angles run from -temp_a_num to +temp_a_num degrees in steps of 2; for 28 that is
            // -28,-26…28, which is 29 angles. Since temp_a_num is at least total+1, there is
            // always a distinct angle left for each bullet.
            int temp_a_num = 28;
            if (temp_a_num < (number_big + number_small + 1))
            {
                temp_a_num = number_big + number_small + 1;
            }
            List<float> angle_list = new List<float>();
            for (int i = -temp_a_num; i < (temp_a_num + 1); i += 2)
            {
                angle_list.Add(i * Mathf.Deg2Rad);
            }

            List<float> speed_list = new List<float>();
            // Speeds run from 2.5 up to 5 in steps of 2.5/temp_a_num, which gives about
            // temp_a_num+1 values; each one is used at most once.
            for (float f = 2.5f; f <= 5f; f += 2.5f / temp_a_num)
            {
                speed_list.Add(f);
            }

            // There are 17 spawn points, with x offsets multiplied by the facing so the pattern
            // mirrors when the boss turns; unlike angles and speeds, points may be reused.
            List<Vector3> born_pos_list = new List<Vector3>();
            born_pos_list.Add(new Vector3(this.transform.position.x + 2 * m_monsterBoss.getDir(), this.transform.position.y + 1f));
            born_pos_list.Add(new Vector3(this.transform.position.x + 1.8f * m_monsterBoss.getDir(), this.transform.position.y));
            born_pos_list.Add(new Vector3(this.transform.position.x + 1.6f * m_monsterBoss.getDir(), this.transform.position.y + 0.8f));
            born_pos_list.Add(new Vector3(this.transform.position.x + 1.4f * m_monsterBoss.getDir(), this.transform.position.y + 0.2f));
            born_pos_list.Add(new Vector3(this.transform.position.x + 1.2f * m_monsterBoss.getDir(), this.transform.position.y + 1f));
            born_pos_list.Add(new Vector3(this.transform.position.x + 1f * m_monsterBoss.getDir(), this.transform.position.y));
            born_pos_list.Add(new Vector3(this.transform.position.x + 0.7f * m_monsterBoss.getDir(), this.transform.position.y + 0.8f));
            born_pos_list.Add(new Vector3(this.transform.position.x + 0.4f * m_monsterBoss.getDir(), this.transform.position.y + 0.2f));
            born_pos_list.Add(new Vector3(this.transform.position.x, this.transform.position.y - 0.3f));
            born_pos_list.Add(new Vector3(this.transform.position.x - 2 * m_monsterBoss.getDir(), this.transform.position.y));
            born_pos_list.Add(new Vector3(this.transform.position.x - 1.8f * m_monsterBoss.getDir(), this.transform.position.y + 1f));
            born_pos_list.Add(new Vector3(this.transform.position.x - 1.6f * m_monsterBoss.getDir(), this.transform.position.y + 0.2f));
            born_pos_list.Add(new Vector3(this.transform.position.x - 1.4f * m_monsterBoss.getDir(), this.transform.position.y + 0.8f));
            born_pos_list.Add(new Vector3(this.transform.position.x - 1.2f * m_monsterBoss.getDir(), this.transform.position.y));
            born_pos_list.Add(new Vector3(this.transform.position.x - 1f * m_monsterBoss.getDir(), this.transform.position.y + 1f));
            born_pos_list.Add(new Vector3(this.transform.position.x - 0.7f * m_monsterBoss.getDir(), this.transform.position.y + 0.2f));
            born_pos_list.Add(new Vector3(this.transform.position.x - 0.4f * m_monsterBoss.getDir(), this.transform.position.y + 0.8f));

            for (int i = 0; i < (number_small + number_big); ++i)
            {
                int index = Random.Range(0, angle_list.Count);
                float angle = angle_list[index];
                angle_list.RemoveAt(index);
                Vector2 dir = Vector2.zero;
                dir.x = Mathf.Cos(angle);
                dir.y = Mathf.Sin(angle);

                index = Random.Range(0, speed_list.Count);
                float speed = speed_list[index];
                speed_list.RemoveAt(index);
                // Steeper shots are slowed slightly; the widest angle, 28° (about 0.49 rad), takes
                // off about 0.033.
                speed -= Mathf.Abs(angle) / 15f;

                index = Random.Range(0, born_pos_list.Count);
                Vector3 pos = born_pos_list[index];
                // Points behind the boss get a negative speed so those bullets fly backwards;
                // BornBullet reads that sign for the bullet's facing.
                if (pos.x < this.transform.position.x)
                {
                    speed *= -1;
                }

                // The first number_small bullets are small and the rest are big.
                if (i < number_small)
                {
                    BornBullet(pos, dir, speed, false);
                }
                else
                {
                    BornBullet(pos, dir, speed, true);
                }
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Creates the bullet locally rather than through the network and parents it to the stage's
        /// temp layer. Big bullets deal 100 % of the boss attack and small ones 85 %, truncated;
        /// attack 50 gives 50 and 42.
        /// </summary>
        private void BornBullet(Vector3 born_p, Vector2 move_dir, float move_speed, bool isBigBullet)
        {
            GameObject bornbullet;

            if (isBigBullet)
            {
                bornbullet = Instantiate(boss_bullet_prefab);
            }
            else
            {
                bornbullet = Instantiate(boss_bullet_s_prefab);
            }

            bornbullet.transform.position = born_p;
            bornbullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            // A speed of exactly zero counts as negative, so the bullet faces -1.
            if (move_speed > 0)
            {
                bornbullet.GetComponent<Entity>().changeDir(1);
            }
            else
            {
                bornbullet.GetComponent<Entity>().changeDir(-1);
            }


            DamageInfo bossbullet_damageInfo = bornbullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            bossbullet_damageInfo.tag = "eDamage_collider";
            if (isBigBullet)
            {
                bossbullet_damageInfo.damage = (int)(m_monsterBoss.propertiesInspector.attack * 1f);
            }
            else
            {
                bossbullet_damageInfo.damage = (int)(m_monsterBoss.propertiesInspector.attack * 0.85f);
            }

            Anim_Throwing_Bullet anim_Throwing_Bullet = bornbullet.GetComponent<Anim_Throwing_Bullet>();
            anim_Throwing_Bullet.move_dir = move_dir;
            anim_Throwing_Bullet.speed = move_speed;
            // Marks only the master client's copy of the bullet as the server object.
            anim_Throwing_Bullet.isServerObj = PhotonNetwork.isMasterClient;

            bornbullet.AddComponent<FadeInObj>();
            bornbullet.GetComponent<FadeInObj>().fade_time = 0.3f;
        }

        /// <summary>
        /// Same countdown as UpdateThrowSlimeBall, but it triggers the jump skill.
        /// </summary>
        private void UpdateSlimeJump()
        {
            if (slimeJump_timer > 0)
            {
                slimeJump_timer -= Time.deltaTime;
                return;
            }

            if (m_monsterAnim.isCanAtk())
            {
                m_monsterAnim.skill();
                slimeJump_timer = Random.Range(0.8f, 1.2f) * slimeJump_interval;
            }
        }

        [DoNotRenameAttribute]
        private void EvtJumpToGround()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // As with bullets, one seed from the master lets every client place the same stones.
            photonView.RPC("OnEventBornFallenStone", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
        }

        [PunRPC]
        protected void OnEventBornFallenStone(int seed)
        {
            StartCoroutine(bornStoneProcess(seed));
        }

        /// <summary>
        /// Runs up to 4 waves, stopping if the boss dies, and reseeds with seed+step (3,2,1,0) so
        /// each wave rolls the same on all clients. Each living hero gets a stone within ±2 on x
        /// and ±0.5 on y; if that spot is within 4 on x and 1.2 on y of the boss, the stone lands
        /// on the hero instead. The 0.2–1 s pause also comes from the seeded Random.
        /// </summary>
        private IEnumerator bornStoneProcess(int seed)
        {
            int step = 4;
            while (step > 0)
            {
                if (isBossDie)
                {
                    break;
                }

                step--;
                Random.InitState(seed + step);
                for (int i = 0; i < ddSystem.heros.Count; ++i)
                {
                    if (ddSystem.heros[i].IsAlive)
                    {
                        Vector3 tempPos = ddSystem.heros[i].transform.position;
                        tempPos.x += Random.Range(-2f, 2.0f);
                        tempPos.y += Random.Range(-0.5f, 0.5f);

                        if (Mathf.Abs(this.transform.position.x - tempPos.x) < 4)
                        {
                            if (Mathf.Abs(this.transform.position.y - tempPos.y) < 1.2f)
                            {
                                tempPos = ddSystem.heros[i].transform.position;
                            }
                        }

                        BornTrapStone(tempPos);
                    }
                    
                }

                yield return new WaitForSeconds(Random.Range(0.2f, 1.0f));
            }
        }

        /// <summary>
        /// Creates the stone locally, sets it to deal 110 % of the boss attack, truncated, and
        /// fires its trap at once.
        /// </summary>
        private void BornTrapStone(Vector3 born_p)
        {
            GameObject prefab = Instantiate(trap_stone_prefab);
            prefab.transform.position = born_p;
            prefab.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            DamageInfo damageInfo = prefab.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = (int)(m_monsterBoss.propertiesInspector.attack * 1.1f);

            HugeAxeTrap hugeAxeTrap = prefab.GetComponent<HugeAxeTrap>();
            hugeAxeTrap.triggerTrap();
        }
    }
}
