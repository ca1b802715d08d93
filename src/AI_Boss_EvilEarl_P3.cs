/*
 * Runs a boss that waits until StartAI, then on the master client alternates between Rest (idling)
 * and Battle (moving), firing bullets and ring explosions in both. Start builds a grid of move
 * points with a step of 1 across the rectangle from LB_corner to RT_corner, sets the attack timers
 * (shortened by 0.8 on Nightmare) and plays the "unactivated" animation. Battle steers the monster
 * by writing offsets and turn requests into monster.moveHandler. Each attack is chosen on the
 * master and broadcast by RPC with a random seed, and every client reseeds UnityEngine.Random with
 * it so they all roll the same values. On death a coroutine drops souls, unlocks items and opens
 * the exit, and OnDestroy runs the same ending if the coroutine never reached it.
 */
using OPS.Obfuscator.Attribute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_EvilEarl_P3 : BossAI
    {
        public Vector2 LB_corner;
        public Vector2 RT_corner;
        public Boss_DemonLord_Environment fire_environment;

        private DDSystem ddSystem;
        private Monster monster;
        private MonsterAnim monsterAnim;

        /// <summary>
        /// This starts as Ready, the first enum value, so the boss stays inert until StartAI.
        /// </summary>
        private EvilEarl_P3_State m_state;
        private float m_state_timer;

        private bool isBossDied;

        private enum EvilEarl_P3_State
        {
            Ready,
            Rest,
            Battle,
        }

        private List<Vector2> move_points_list;
        private List<Creature> attack_target_list;

        /// <summary>
        /// When true, the next Battle frame picks a fresh grid point to walk to before chasing.
        /// </summary>
        private bool isNeedResetMoveP = true;

        private Transform move_target;
        private float reset_move_target_timer;

        private Vector2 move_2_p;
        private bool isMoveToP;
        private bool isMoveAway;
        private float moveAway_timer;

        public GameObject bullet_prefab;

        private float cast_shoot_bullet_timer;
        private float cast_shoot_bullet_interval;
        private float cast_explosion_timer;
        private float cast_explosion_interval;

        private float reset_target_list_timer;

        public GameObject way_tip_effect_obj;
        public Animator screen_cover;
        private bool isEvilEarlDieOver;

        protected override void Start()
        {
            base.Start();

            monster = GetComponent<Monster>();
            monsterAnim = GetComponent<MonsterAnim>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            move_points_list = new List<Vector2>();
            // The x and y loops step by 1 from the lower-left corner. For example, LB (0,0) and RT
            // (2,1) give x 0,1,2 times y 0,1, which is 6 points.
            for (float x = LB_corner.x; x <= RT_corner.x; x++)
            {
                for (float y = LB_corner.y; y <= RT_corner.y; y++)
                {
                    move_points_list.Add(new Vector2(x, y));
                }
            }

            attack_target_list = new List<Creature>();

            cast_shoot_bullet_interval = 0.5f;
            cast_shoot_bullet_timer = 1f;
            cast_explosion_interval = 1f;
            cast_explosion_timer = 1f;

            // On Nightmare the shot base becomes 0.4 s and the explosion base becomes 0.8 s.
            if(GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                cast_shoot_bullet_interval *= 0.8f;
                cast_explosion_interval *= 0.8f;
            }

            GetComponent<Animator>().Play("unactivated", 0, 0);
        }

        private void Update()
        {
            if (!photonView.isActived)
            {
                return;
            }

            if (isBossDied)
            {
                return;
            }

            // This runs on every client, before the master check, and only once because isBossDied
            // then short-circuits Update.
            if (!monster.IsAlive)
            {
                isBossDied = true;

                fire_environment.dontCastDamage();

                return;
            }

            // Everything below, from the state machine to the position clamp, runs only on the
            // master client.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (ddSystem.isHerosDie())
            {
                return;
            }

            if(m_state == EvilEarl_P3_State.Ready)
            {
                return;
            }

            if (m_state == EvilEarl_P3_State.Rest)
            {
                monsterAnim.idle();

                UpdateShootBullet();
                UpdateEvilExplosionAround();

                m_state_timer -= Time.deltaTime;
                if (m_state_timer < 0f)
                {
                    m_state = EvilEarl_P3_State.Battle;
                    // A Battle phase lasts 2 to 4 seconds unless a retreat ends it early.
                    m_state_timer = UnityEngine.Random.Range(2f, 4f);

                    // Clearing these flags makes each Battle start by chasing move_target
                    // directly, not by walking to a grid point or retreating.
                    isNeedResetMoveP = false;

                    isMoveToP = false;
                    isMoveAway = false;
                }
            }
            else if (m_state == EvilEarl_P3_State.Battle)
            {
                UpdateBattleMove();
                UpdateShootBullet();
                UpdateEvilExplosionAround();

                m_state_timer -= Time.deltaTime;
                if (m_state_timer < 0f)
                {
                    m_state = EvilEarl_P3_State.Rest;
                    m_state_timer = UnityEngine.Random.Range(1f, 2f);
                }
            }

            // The hero list refreshes in both Rest and Battle.
            UpdateAttackTargetList();

            // 限制boss位置
            Vector3 boss_pos = transform.position;
            // The boss may stray 2 units beyond the grid on x, 0.5 below it and 0.8 above it. For
            // example, with LB.x = -8 the x position never goes below -10.
            if (boss_pos.x <= LB_corner.x - 2f)
            {
                boss_pos.x = LB_corner.x - 2f;
            }
            else if (boss_pos.x >= (RT_corner.x + 2f))
            {
                boss_pos.x = (RT_corner.x + 2f);
            }

            if (boss_pos.y <= (LB_corner.y - 0.5f))
            {
                boss_pos.y = (LB_corner.y - 0.5f);
            }
            else if (boss_pos.y >= (RT_corner.y + 0.8f))
            {
                boss_pos.y = (RT_corner.y + 0.8f);
            }
            transform.position = boss_pos;
        }

        #region 状态机

        /// <summary>
        /// The first Rest lasts 1 second before Battle begins.
        /// </summary>
        public void StartAI()
        {
            m_state = EvilEarl_P3_State.Rest;
            m_state_timer = 1f;
        }

        #endregion

        #region AI - move

        private void UpdateBattleMove()
        {
            // The target is reconsidered every 1 to 2 seconds, or at once when there is none.
            reset_move_target_timer -= Time.deltaTime;

            // 重置目标
            if(reset_move_target_timer < 0f || move_target == null)
            {
                if(reset_move_target_timer < 0f)
                {
                    // 自身计时得知需要重置目标时，若目标是死掉的英雄就立刻重置
                    if (move_target != null)
                    {
                        // 选定目标
                        Creature target_c = move_target.GetComponent<Creature>();
                        if (target_c != null)
                        {
                            if (!target_c.IsAlive)
                            {
                                move_target = null;
                            }
                        }
                    }
                }

                reset_move_target_timer = UnityEngine.Random.Range(1f, 2f);

                // With no target the nearest hero is taken. Otherwise a random hero within 6 units
                // replaces it, and the current target is kept if none is found.
                if (move_target == null)
                {
                    move_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform);
                }
                else
                {
                    // 随机另一英雄
                    Transform random_other_target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 6f);
                    if (random_other_target != null)
                    {
                        move_target = random_other_target;
                    }
                }
            }

            if (move_target == null)
            {
                return;
            }

            // The point is chosen between 3 and 8 units from the target and more than 4 from the
            // boss.
            if (isNeedResetMoveP)
            {
                isNeedResetMoveP = false;
                isMoveToP = true;

                move_2_p = getSuitMoveP(move_target, 8f, 4f);
            }

            // 移动靠近
            bool is_can = monsterAnim.move();
            if (is_can)
            {
                // 参考之前小怪的式子
                if (isMoveToP)
                {
                    Vector2 dir = move_2_p - (Vector2)transform.position;
                    // Y is scaled before normalising, so vertical gaps weigh more. For example,
                    // dir (4,1) becomes (4,4), which normalises to about (0.71, 0.71) times
                    // MoveSpeed times 1.2.
                    dir.y *= 4f;
                    dir = dir.normalized * monster.MoveSpeed * 1.2f;

                    monster.moveHandler.offset_x = dir.x;
                    monster.moveHandler.offset_y = dir.y;

                    // 方向不好turn告诉控制器
                    if ((move_target.position.x - transform.position.x) * monster.getDir() < 0f)
                    {
                        monster.moveHandler.needTurn = true;
                    }

                    // 和目标的距离是否足够(z)
                    float new_dis = MyMath.DistanceYHalf(move_2_p, transform.position);
                    // Within 0.2 of the point, the boss stops walking to it and starts chasing or
                    // retreating from move_target.
                    if (new_dis < 0.2f)
                    {
                        isMoveToP = false;
                    }
                }
                else
                {
                    // 和目标的距离？
                    float disReal = MyMath.DistanceYHalf(move_target.position, transform.position);
                    float disX = Mathf.Abs(move_target.position.x - transform.position.x);
                    float disY = Mathf.Abs(move_target.position.y - transform.position.y);

                    if (isMoveAway)
                    {
                        Vector2 dir = move_target.position - transform.position;
                        // Only x is reversed, so the boss backs away horizontally while still
                        // closing the vertical gap three times as strongly.
                        dir.x *= -1f;
                        dir.y *= 3f;
                        dir = dir.normalized * monster.MoveSpeed;

                        monster.moveHandler.offset_x = dir.x;
                        monster.moveHandler.offset_y = dir.y;

                        // 方向不好turn告诉控制器
                        if ((move_target.position.x - transform.position.x) * monster.getDir() < 0f)
                        {
                            monster.moveHandler.needTurn = true;
                        }

                        moveAway_timer -= Time.deltaTime;
                        // When the retreat ends, the boss drops straight into Rest for 1 to 2
                        // seconds, cutting the Battle timer short.
                        if (moveAway_timer < 0f)
                        {
                            isMoveAway = false;

                            // 时间到了就进入休息状态
                            m_state = EvilEarl_P3_State.Rest;
                            m_state_timer = UnityEngine.Random.Range(1f, 2f);
                        }
                    }
                    else
                    {
                        Vector2 dir = move_target.position - transform.position;
                        dir.y *= 4f;
                        dir = dir.normalized * monster.MoveSpeed;

                        monster.moveHandler.offset_x = dir.x;
                        monster.moveHandler.offset_y = dir.y;

                        // 方向不好turn告诉控制器
                        if ((move_target.position.x - transform.position.x) * monster.getDir() < 0f)
                        {
                            monster.moveHandler.needTurn = true;
                        }

                        // 是否足够近了
                        if (disReal < 2.5f || disX < disY)
                        {
                            int n = UnityEngine.Random.Range(0, 10);
                            if (n < 5)
                            {
                                isNeedResetMoveP = true;
                            }
                            else
                            {
                                isMoveAway = true;
                                moveAway_timer = UnityEngine.Random.Range(0.5f, 1f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The method makes up to 10 random draws. If none satisfies the distance bounds, the last
        /// point drawn is returned anyway.
        /// </summary>
        private Vector2 getSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min)
        {
            Vector2 move_p = Vector2.zero;
            for (int i = 0; i < 10; i++)
            {
                int rand = UnityEngine.Random.Range(0, move_points_list.Count);
                move_p = move_points_list[rand];
                float new_dis_2_target = MyMath.DistanceYHalf(target.position, move_p);

                float new_dis_2_self = MyMath.DistanceYHalf(transform.position, move_p);
                if (new_dis_2_target < away_2_target_max && new_dis_2_target > 3f
                    && new_dis_2_self > away_2_self_min)
                {
                    return move_p;
                }
            }

            return move_p;
        }

        #endregion

        #region AI - dark power

        private void UpdateShootBullet()
        {
            if(cast_shoot_bullet_timer > 0f)
            {
                cast_shoot_bullet_timer -= Time.deltaTime;
                return;
            }

            // When attacking is blocked, the timer stays at or below 0, so the shot retries on
            // every frame.
            if(!monsterAnim.isCanAtk())
            {
                return;
            }

            // The next shot comes 0.25 to 0.75 seconds later from the 0.5 base, or 0.2 to 0.6
            // seconds on Nightmare.
            cast_shoot_bullet_timer = cast_shoot_bullet_interval * UnityEngine.Random.Range(0.5f, 1.5f);

            Vector3 born_p = transform.position;
            // The bullet spawns 0.6 units ahead of the facing side and 0.5 units below the boss's
            // origin.
            born_p.x += (monster.getDir() * 0.6f);
            born_p.y -= 0.5f;

            photonView.RPC("OnEventBornBullet", PhotonTargets.All, born_p, UnityEngine.Random.Range(System.Int32.MinValue + 1, System.Int32.MaxValue - 1));
        }

        [PunRPC]
        protected void OnEventBornBullet(Vector3 born_p, int seed)
        {
            // Reseeding with the shared seed makes every client roll the same speed and angle
            // below.
            Random.InitState(seed);

            float speed = UnityEngine.Random.Range(2.5f, 8f);
            // The int overload excludes its maximum, so r is a whole number from -15 to 19.
            float r = UnityEngine.Random.Range(-15, 20);

            GameObject bullet = GameObject.Instantiate<GameObject>(bullet_prefab);
            bullet.transform.position = born_p;
            bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // Direction comes from each client's own view of the boss's facing.
            bullet.GetComponent<Entity>().changeDir(monster.getDir());

            FlyingObj flyingObj = bullet.GetComponent<FlyingObj>();
            flyingObj.speed = speed;
            flyingObj.SetFlyDir(r);

            DamageInfo damageInfo = bullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.damage = monster.propertiesInspector.attack;
            damageInfo.tag = "eDamage_collider";

            ddSystem.audioMgr.playSoundEffect(AudioCategory.flyingObject_demonBullet.ToString(), false, false, true);
        }

        #endregion

        #region AI - evil explosion

        private void UpdateEvilExplosionAround()
        {
            if(cast_explosion_timer > 0f)
            {
                cast_explosion_timer -= Time.deltaTime;
                return;
            }

            if (!monsterAnim.isCanAtk())
            {
                return;
            }

            // This keeps the timer positive so no second cast starts before
            // OnEventBornEvilExplosion sets the real delay.
            cast_explosion_timer = 3f;

            int seed = Random.Range(System.Int32.MinValue + 1, System.Int32.MaxValue - 1);
            photonView.RPC("OnEventBornEvilExplosion", PhotonTargets.All, seed);
        }

        [PunRPC]
        protected void OnEventBornEvilExplosion(int seed)
        {
            Random.InitState(seed);

            // The delay is the base times a factor in [0.2, 1.5], which gives 0.2 to 1.5 seconds,
            // or 0.16 to 1.2 seconds on Nightmare. Every client sets it, but only the master's
            // Update counts it down.
            cast_explosion_timer = cast_explosion_interval * UnityEngine.Random.Range(0.2f, 1.5f);

            // The int overload excludes 5, so each cast makes 3 or 4 explosions.
            int count = UnityEngine.Random.Range(3, 5);
            for (int i = 0; i < count; i++)
            {
                Vector3 born_p = transform.position;
                // Each explosion lands within 6 units on x and 2 units on y of the boss.
                born_p.x += UnityEngine.Random.Range(-6f, 6f);
                born_p.y += UnityEngine.Random.Range(-2f, 2f);

                // The cast to int truncates. For example, an attack of 100 gives 105, and 30 gives
                // 31 from 31.5.
                int damage = (int)(monster.propertiesInspector.attack * 1.05f);

                GameObject obj = ddSystem.effectsMgr.getEffectByName("demon_power_explode");
                obj.transform.position = born_p;
                DamageInfo damageInfo = obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                damageInfo.damage = damage;
                damageInfo.tag = "eDamage_collider";
            }
        }

        #endregion

        #region Target

        /// <summary>
        /// Once per second, the list is rebuilt with only the living Creature children of
        /// hero_layer.
        /// </summary>
        private void UpdateAttackTargetList()
        {
            if(reset_target_list_timer > 0f)
            {
                reset_target_list_timer -= Time.deltaTime;
                return;
            }

            reset_target_list_timer = 1f;

            attack_target_list.Clear();

            Transform hero_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
            for (int i = 0; i < hero_layer.childCount; i++)
            {
                Creature h_c = hero_layer.GetChild(i).GetComponent<Creature>();
                if(h_c != null)
                {
                    if (h_c.IsAlive)
                    {
                        attack_target_list.Add(h_c);
                    }
                }
            }
        }

        #endregion

        #region 死亡

        public override void BossDie()
        {
            base.BossDie();

            monsterAnim.die();

            // The rest of the death sequence runs in a coroutine, on a timeline that dropSoulDelay
            // controls.
            StartCoroutine(dropSoulDelay());
        }

        [DoNotRenameAttribute]
        private void flashScreen()
        {
            // This replays the cover's "born" state from its first frame.
            screen_cover.Play("born", 0, 0);
        }

        /// <summary>
        /// The timeline runs as follows: wait 5 s, drop souls, wait 1 s, unlock items, wait 1 s,
        /// then finish, about 7 seconds in all.
        /// </summary>
        IEnumerator dropSoulDelay()
        {
            yield return new WaitForSeconds(5f);

            Vector3 soul_p = this.transform.position;
            soul_p.x -= 0.5f;
            soul_p.y += 0.3f;

            // Each of m_dropSoulNum draws rolls 0 to 99 against m_dropSoulProb as a percentage.
            // For example, a prob of 30 drops a soul on roughly 30% of draws.
            if (PhotonNetwork.isMasterClient && monster.m_dropSoulNum != 0)
            {
                for (int i = 0; i < monster.m_dropSoulNum; ++i)
                {
                    int buff = UnityEngine.Random.Range(0, 100);
                    if (buff < monster.m_dropSoulProb)
                    {
                        Soul soul = ddSystem.soulMgr.GetSoul();
                        Vector3 pos = soul_p;
                        pos.x += UnityEngine.Random.Range(-1f, 1f);
                        pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                        soul.transform.position = pos;
                        soul.gameObject.SetActive(true);
                        DropEntity dEntity = soul.GetComponent<DropEntity>();
                        float drop_x = UnityEngine.Random.Range(-6.0f, 6.0f);
                        float drop_y = UnityEngine.Random.Range(-3.0f, 3.0f);

                        dEntity.Drop(drop_x, drop_y, pos);

                    }
                }
            }

            // Big souls skip the probability roll, so every one of m_dropBigSoulNum drops.
            if (PhotonNetwork.isMasterClient && monster.m_dropBigSoulNum != 0)
            {
                for (int i = 0; i < monster.m_dropBigSoulNum; ++i)
                {
                    Soul soul = ddSystem.soulMgr.GetBigSoul();
                    Vector3 pos = soul_p;
                    pos.x += UnityEngine.Random.Range(-1f, 1f);
                    pos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                    soul.transform.position = pos;
                    soul.gameObject.SetActive(true);
                    DropEntity dEntity = soul.GetComponent<DropEntity>();
                    float drop_x = UnityEngine.Random.Range(-6.0f, 6.0f);
                    float drop_y = UnityEngine.Random.Range(-3.0f, 3.0f);

                    dEntity.Drop(drop_x, drop_y, pos);
                }
            }

            yield return new WaitForSeconds(1f);
            monster.ItemUnLock();

            yield return new WaitForSeconds(1f);
            EvilEarlDieOver();
        }

        private void EvilEarlDieOver()
        {
            // This flag stops OnDestroy from running the ending a second time.
            isEvilEarlDieOver = true;

            // 关闭boss战斗
            GameObject seaui_root = GameObject.Find("UI_Root");
            // Input is handed back only when UI_Root exists. It goes to the over menu if the game
            // has ended, otherwise to normal play.
            if (seaui_root != null)
            {
                if (GameSettingMgr.singleton.isGameOver)
                {
                    ddSystem.inputCtrl.inputLayer = InputController.InputLayer.OverMenu;
                }
                else
                {
                    ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
                }
            }

            // Boss死亡UI
            way_tip_effect_obj.gameObject.SetActive(true);

            // 传送门
            StageWay way = ddSystem.stageCtrl.cur_stage.exit_ways[0];
            way.transform.position = new Vector3(18f, 0, 0);
        }

        private void OnDestroy()
        {
            // If the object is destroyed before the death coroutine finishes, the ending still
            // runs once here.
            if (isEvilEarlDieOver)
            {
                return;
            }

            EvilEarlDieOver();
        }

        protected override void OnEventBossDieOnLocal()
        {
            base.OnEventBossDieOnLocal();

            // The kill flag is saved to the profile immediately, on the client where the boss
            // dies.
            ddSystem.profileMgr.IsKillMonster = true;
            ddSystem.profileMgr.SaveProfile(true);
        }

        #endregion
    }
}
