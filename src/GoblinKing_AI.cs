/*
 * Runs a tank boss made of a king, a tank and three pushers as a timer-driven state machine built
 * on BossAI. An intro coroutine plays first; PaintingEnd then sets isStart, and from that point
 * Update drives everything each frame. Every client handles the hero-death switch and sets the
 * camera follow offset, but only the Photon master client advances boss_state. It counts down the
 * current state's timer and, once that timer drops below zero, moves to the next state and
 * cross-fades the animators. moveTank turns tankSpeed into monster.moveHandler.offset_x, and the
 * master spawns soldiers over the network and tends them in UpdateSoldiers. BossDie calls
 * OnEventTankBreak, which sets isBreak and leads the master through TankBreak, KingFrightened and
 * KingDie to Destroy, where DropSoul scatters souls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class GoblinKing_AI : BossAI
    {
        /// <summary>
        /// Parts of the boss; Start reads an Animator from each, and kingToHero and kingToDrudgery
        /// flip king's x scale to turn it one way or the other.
        /// </summary>
        public Transform king;
        public Transform tank;
        public Transform drudgery0;
        public Transform drudgery1;
        public Transform drudgery2;
        /// <summary>
        /// Target speed for the Start and Move ramps, which add half of this value per second; with
        /// a value of 6 and tankSpeed starting at 2, the gap of 4 closes at 3 per second, so in
        /// about 1.3 seconds.
        /// </summary>
        public float tank_move_speed;
        /// <summary>
        /// Dash ramps tankSpeed toward this value at 0.35 of it per second, and Dash_2_Stop
        /// subtracts the full value per second, so a tank at dash speed stops in about one second.
        /// </summary>
        public float tank_dash_speed;
        public int tank_axe_damage;
        public int tank_bomb_damage;

        /// <summary>
        /// Cached in Start so that each state change only calls Play or CrossFade on them.
        /// </summary>
        protected Animator king_animator;
        protected Animator tank_animator;
        protected Animator drudgery0_animator;
        protected Animator drudgery1_animator;
        protected Animator drudgery2_animator;

        /// <summary>
        /// Looked up once through the scene object named "system"; it supplies the hero list, the
        /// local player and the current stage's layers.
        /// </summary>
        protected DDSystem ddSystem;
        /// <summary>
        /// Only PaintingEnd sets this, and until it does Update returns at once, so neither the
        /// state machine nor the camera follow runs during the intro.
        /// </summary>
        protected bool isStart;
        /// <summary>
        /// Current speed magnitude that moveTank reads; the ramps raise it, Dash_2_Stop lowers it
        /// to zero, and each axe hit halves it.
        /// </summary>
        protected float tankSpeed;

        protected float start_timer;                        // 起始过场时间
        protected float move_timer;                         // 移动时间
        protected float move_2_dash_timer;                  // 移动到冲刺过渡时间
        protected float dash_timer;                         // 冲刺时间
        protected float stop_timer;                         // 停下时间
        protected float rest_timer;                         // 停下后地精休息时间
        protected float king_angry_timer;                   // 国王生气时间
        protected float angry_over_timer;                   // 生气后过渡时间
        protected float order_2_fire_timer;                 // 发号施令到坦克发射炮弹的过渡时间
        protected float fire_timer;                         // 后续炮弹发射间隔
        /// <summary>
        /// Shots still to fire in the current volley; Angry_Over sets it and each Fire expiry
        /// lowers it by one.
        /// </summary>
        protected int fire_count;                           // 发射次数
        protected float fire_over_timer;                    // 发炮结束需要修整
        protected float fire_over_2_ready_move_timer;       // 发炮结束到下次进入移动的过渡
        protected float ready_move_timer;                   // 准备慢慢上路
        protected float tank_break_timer;                   // 坦克损毁持续时间
        protected float king_frightened_timer;              // 国王惊吓时间
        protected float king_die_timer;                     // 国王死亡时间

        /// <summary>
        /// Delay after entering HeroDie before the distance to the nearest hero decides between
        /// approaching and finishing.
        /// </summary>
        protected float hero_die_timer;                     // 势利眼等英雄死掉的时间

        /// <summary>
        /// isBreak is only ever set to true, in OnEventTankBreak, and it blocks the hero-death
        /// switch and the camera follow. isHeroDie marks the all-heroes-dead branch and is cleared
        /// when a hero is alive again.
        /// </summary>
        protected bool isBreak;
        protected bool isHeroDie;

        /// <summary>
        /// Child "ui_run" of the main camera; it is switched on during Start and Move and off in
        /// Stop and TankBreak.
        /// </summary>
        protected GameObject run_tips;

        /// <summary>
        /// Monster on the boss object; moveTank steers the tank through its moveHandler.
        /// </summary>
        protected Monster monster;
        
        /// <summary>
        /// The master walks these states in cycles, from Move through the fire states back to Move.
        /// Destroy has no branch in Update and the HeroDie_Over branch does nothing, so both are
        /// final states.
        /// </summary>
        public enum GoblinKing_state
        {
            Start,
            Move,
            Move_2_Dash,
            Dash,
            Dash_2_Stop,
            Stop,
            Rest,
            King_Angry,
            Angry_Over,
            Order_2_Fire,
            Fire,
            Fire_Over,
            Fire_Over_2_Ready_Move,
            Ready_Move,
            TankBreak,
            KingFrightened,
            KingDie,
            Destroy,
            HeroDie,        // 玩家们全部死亡
            HeroDie_GetClose,       // 冲到玩家身边
            HeroDie_Over
        }

        /// <summary>
        /// Only the master advances this in Update, but any client changes it in the hero-death
        /// checks, OnEventTankBreak and RpcAxeColliderHero.
        /// </summary>
        public GoblinKing_state boss_state;

        /// <summary>
        /// Caches components, places every hero for its stage entry and turns the king toward the
        /// pushers before the intro starts.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            monster = GetComponent<Monster>();

            king_animator = king.GetComponent<Animator>();
            tank_animator = tank.GetComponent<Animator>();
            drudgery0_animator = drudgery0.GetComponent<Animator>();
            drudgery1_animator = drudgery1.GetComponent<Animator>();
            drudgery2_animator = drudgery2.GetComponent<Animator>();
            
            tank_animator.Play("idle");

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // Must exist before any bornSoldier or UpdateSoldiers call, because both use it
            // without a check.
            soldiers = new List<Monster>();

            if (monster != null)
            {
                monster.IsNeedChangeAnimWhenSyncPos = false;
            }

            // Find searches only the camera's children, so the tip object has to sit directly
            // under the main camera.
            run_tips = Camera.main.transform.Find("ui_run").gameObject;

            // Each hero gets a random spot with x between 1.8 and 2.2; y is between 1.5 and 1.9
            // when the stage is entered downward and between -1.7 and -1.3 otherwise, and every
            // hero then faces direction 1.
            foreach(var hero in ddSystem.heros)
            {
                if (hero != null)
                {
                    if (ddSystem.stageCtrl.cur_stage.entry_way.inputToMove == DIR.DOWN)
                        hero.setToNextStageParam(1.5f, new Vector3(Random.Range(1.8f, 2.2f), Random.Range(1.5f, 1.9f), 0), false);
                    else
                        hero.setToNextStageParam(1.5f, new Vector3(Random.Range(1.8f, 2.2f), Random.Range(-1.7f, -1.3f), 0), false);
                    hero.changeDir(1);
                }
            }
            kingToDrudgery();
        }

        /// <summary>
        /// Intro acting that runs about 8.6 seconds in all: four 1.5-second king poses, a look at
        /// the heroes, the pushers' shock, and a final turn to fire. StartAnim and StopPainting
        /// start and stop it by this method name as a string.
        /// </summary>
        private IEnumerator BeforeBossPainting()
        {
            king_animator.Play("fire");
            tank_animator.Play("idle");
            drudgery0_animator.Play("idle");
            drudgery1_animator.Play("idle");
            drudgery2_animator.Play("idle");
            
            yield return new WaitForSeconds(1.5f);
            king_animator.CrossFade("angry", 0.1f);
            yield return new WaitForSeconds(1.5f);
            king_animator.CrossFade("fire", 0.1f);
            yield return new WaitForSeconds(1.5f);

            king_animator.CrossFade("angry", 0.1f);
            yield return new WaitForSeconds(1.5f);
            kingToHero();
            king_animator.CrossFade("discover", 0.1f);
            yield return new WaitForSeconds(1.0f);
            kingToDrudgery();
            king_animator.CrossFade("angry", 0.1f);
            yield return new WaitForSeconds(0.3f);

            drudgery0_animator.CrossFade("shocked", 0.1f);
            drudgery1_animator.CrossFade("shocked", 0.1f);
            drudgery2_animator.CrossFade("shocked", 0.1f);
            yield return new WaitForSeconds(1.0f);

            kingToHero();
            yield return new WaitForSeconds(0.3f);
            king_animator.CrossFade("fire", 0.1f);
        }

        /// <summary>
        /// Both overrides run the base behaviour first and then start or stop the intro coroutine,
        /// so stopping painting early cuts the acting short.
        /// </summary>
        public override void StartAnim()
        {
            base.StartAnim();
            StartCoroutine("BeforeBossPainting");
        }

        public override void StopPainting()
        {
            base.StopPainting();
            StopCoroutine("BeforeBossPainting");
        }

        /// <summary>
        /// Switches from the intro to play: the king faces the heroes, the pushers push, the tank
        /// plays "move", and Update starts running. Start_timer gives the Start state three
        /// seconds, and tankSpeed begins at 2 for the ramp.
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        public override void PaintingEnd()
        {
            base.PaintingEnd();
            
            kingToHero();
            king_animator.CrossFade("fire", 0.1f);
            drudgery0_animator.CrossFade("push", 0.1f);
            drudgery1_animator.CrossFade("push", 0.1f);
            drudgery2_animator.CrossFade("push", 0.1f);
            tank_animator.CrossFade("move", 0.1f);
            isStart = true;
            start_timer = 3.0f;
            tankSpeed = 2.0f;
        }
        
        /// <summary>
        /// The code before the master-client check runs on every client; the code after it is the
        /// master's state machine and soldier handling.
        /// </summary>
        private void Update()
        {
            if (!isStart)
            {
                return;
            }

            // Once every hero is dead and the tank is not broken, the boss enters HeroDie and
            // turns off the "noumenon" collider; isHeroDie keeps this from firing again each
            // frame.
            if(!isHeroDie && ddSystem.isHerosDie() && !isBreak)
            {
                isHeroDie = true;
                boss_state = GoblinKing_state.HeroDie;
                hero_die_timer = 1.0f;

                transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled = false;
            }

            if (!isBreak && !isHeroDie)
            {
                // 镜头跟随
                Vector3 left_bomb = new Vector3(2147483647, 0);
                Vector3 right_bomb = new Vector3(-2147483647, 0);
                // Finds the x range of the heroes to follow: only the local player while alive,
                // otherwise every living hero. left_bomb and right_bomb start at the extreme
                // values so that the first position replaces both.
                if (ddSystem.GetLocalPlayer().IsAlive)
                {
                    Vector3 pos = ddSystem.GetLocalPlayer().transform.position;
                    if (pos.x < left_bomb.x)
                    {
                        left_bomb.x = pos.x;
                    }
                    if (pos.x > right_bomb.x)
                    {
                        right_bomb.x = pos.x;
                    }
                }
                else
                {
                    foreach (var hero in ddSystem.heros)
                    {
                        if (hero.IsAlive)
                        {
                            Vector3 pos = hero.transform.position;

                            if (pos.x < left_bomb.x)
                            {
                                left_bomb.x = pos.x;
                            }
                            if (pos.x > right_bomb.x)
                            {
                                right_bomb.x = pos.x;
                            }
                        }
                    }
                }

                // The camera targets the midpoint of that range, shifted by the boss's distance
                // minus a state-dependent lead; with the boss at x 20 and one hero at x 10 in
                // Move, offset.x is 20 - 10 - 7 = 3.
                Vector3 now = (left_bomb + right_bomb) / 2;
                Vector2 offset = transform.position - now;
                // The lead is 7 while moving, 8 while speeding up or dashing, and 6 in every other
                // state.
                if(boss_state == GoblinKing_state.Move)
                {
                    offset.x -= 7;
                }
                else if(boss_state == GoblinKing_state.Move_2_Dash || boss_state == GoblinKing_state.Dash)
                {
                    offset.x -= 8;
                }
                else
                {
                    offset.x -= 6;
                }
                Camera.main.GetComponent<CameraCtrl>().follow_offset = offset;
            }
            // If a hero comes back to life while the heroes-dead branch is active, the boss
            // returns to Rest for one second and turns its collider back on.
            if(isHeroDie && !isBreak && !ddSystem.isHerosDie())
            {
                isHeroDie = false;
                boss_state = GoblinKing_state.Rest;
                rest_timer = 1.0f;
                transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled = true;
            }

            // Other clients stop here; they follow the tank through the position sync and the RPC
            // animator calls.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // Opening run: the tank accelerates for start_timer seconds and then enters Move.
            if(boss_state == GoblinKing_state.Start)
            {
                if (!run_tips.activeSelf)
                {
                    run_tips.SetActive(true);
                }
                
                if (tankSpeed < tank_move_speed)
                {
                    tankSpeed += tank_move_speed * Time.deltaTime * 0.5f;
                }
                moveTank();

                start_timer -= Time.deltaTime;
                if(start_timer < 0)
                {
                    boss_state = GoblinKing_state.Move;
                    // Integer Range excludes its upper bound, so Move lasts 7, 8 or 9 seconds.
                    move_timer = Random.Range(7, 10);

                    // The tank's "move" state is sent to every client, the master included,
                    // through OnEventPlayTankAnimatorState.
                    photonView.RPC("OnEventPlayTankAnimatorState", PhotonTargets.All, "move");
                }
            }
            else if(boss_state == GoblinKing_state.Move)
            {
                if (!run_tips.activeSelf)
                {
                    run_tips.SetActive(true);
                }

                if (tankSpeed < tank_move_speed)
                {
                    tankSpeed += tank_move_speed * Time.deltaTime * 0.5f;
                }
                moveTank();

                move_timer -= Time.deltaTime;
                if(move_timer < 0)
                {
                    // A 0.8-second wind-up in which the tank keeps its current speed while the
                    // king plays "excited".
                    boss_state = GoblinKing_state.Move_2_Dash;
                    move_2_dash_timer = 0.8f;
                    king_animator.CrossFade("excited", 0.2f);
                }
            }
            else if(boss_state == GoblinKing_state.Move_2_Dash)
            {
                moveTank();
                move_2_dash_timer -= Time.deltaTime;
                if(move_2_dash_timer < 0)
                {
                    boss_state = GoblinKing_state.Dash;
                    // Float Range, so the dash lasts anywhere from 5 to 7 seconds.
                    dash_timer = Random.Range(5f, 7f);
                    drudgery0_animator.CrossFade("pushHeavily", 0.2f);
                    drudgery1_animator.CrossFade("pushHeavily", 0.2f);
                    drudgery2_animator.CrossFade("pushHeavily", 0.2f);
                }
            }
            else if(boss_state == GoblinKing_state.Dash)
            {
                // Accelerates at 0.35 times dash speed per second; with a dash speed of 10
                // starting from 6, the remaining 4 takes about 1.1 seconds.
                if (tankSpeed < tank_dash_speed)
                {
                    tankSpeed += tank_dash_speed * Time.deltaTime * 0.35f;
                }
                moveTank();
                dash_timer -= Time.deltaTime;
                if (dash_timer < 0)
                {
                    boss_state = GoblinKing_state.Dash_2_Stop;
                    king_animator.CrossFade("idle", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.Dash_2_Stop)
            {
                // Slows by the full dash speed per second; the stop happens only once tankSpeed
                // goes below zero, and then it is clamped back to 0.
                tankSpeed -= tank_dash_speed * Time.deltaTime;
                if(tankSpeed < 0)
                {
                    boss_state = GoblinKing_state.Stop;
                    stop_timer = 1.0f;
                    tankSpeed = 0;
                    tank_animator.CrossFade("idle", 0.1f);
                    drudgery0_animator.CrossFade("exhausted", 0.1f);
                    drudgery1_animator.CrossFade("exhausted", 0.1f);
                    drudgery2_animator.CrossFade("exhausted", 0.1f);
                    photonView.RPC("OnEventPlayTankAnimatorState", PhotonTargets.All, "idle");
                }
                else
                {
                    moveTank();
                }
            }
            else if(boss_state == GoblinKing_state.Stop)
            {
                // The stopped tank is no longer a threat, so the run tip is hidden.
                if (run_tips.activeSelf)
                {
                    run_tips.SetActive(false);
                }

                stop_timer -= Time.deltaTime;
                if(stop_timer < 0)
                {
                    boss_state = GoblinKing_state.Rest;
                    rest_timer = 1.5f;
                    kingToDrudgery();
                    king_animator.CrossFade("idle", 0.1f);

                    // A wave of soldiers spawns each time the tank comes to rest.
                    bornSoldiers();
                }
            }
            else if(boss_state == GoblinKing_state.Rest)
            {
                rest_timer -= Time.deltaTime;
                if(rest_timer < 0)
                {
                    boss_state = GoblinKing_state.King_Angry;
                    king_angry_timer = 3.5f;
                    king_animator.CrossFade("silence", 0.1f);

                    // Adds one berserker whenever the hero list has more than one entry.
                    if (ddSystem.heros.Count > 1)
                    {
                        bornSoldier(goblin_berserker_prefab);
                    }
                }
            }
            else if(boss_state == GoblinKing_state.King_Angry)
            {
                king_angry_timer -= Time.deltaTime;
                if(king_angry_timer < 0)
                {
                    boss_state = GoblinKing_state.Angry_Over;
                    angry_over_timer = 0.5f;

                    // The king turns to the heroes and sends out a shooter and a soldier, whatever
                    // the difficulty.
                    kingToHero();

                    // 发号施令
                    bornSoldier(goblin_shooter_prefab);

                    bornSoldier(goblin_soldier_prefab);
                }
            }
            else if(boss_state == GoblinKing_state.Angry_Over)
            {
                angry_over_timer -= Time.deltaTime;
                if(angry_over_timer < 0)
                {
                    boss_state = GoblinKing_state.Order_2_Fire;
                    order_2_fire_timer = 1.0f;
                    // move_timer is still positive only when an axe hit cut a Move phase short;
                    // that gives a 2- or 3-shot volley instead of 4 or 5. With more than two
                    // players, 2 more shots are added, so 3 becomes 5.
                    if (move_timer > 0)
                    {
                        fire_count = Random.Range(2, 4);
                    }
                    else
                    {
                        fire_count = Random.Range(4, 6);
                    }

                    // 如果是多人模式就再多发两发
                    if (GameSettingMgr.singleton.player_num > 2)
                    {
                        fire_count += 2;
                    }

                    kingToHero();
                }
            }
            else if(boss_state == GoblinKing_state.Order_2_Fire)
            {
                order_2_fire_timer -= Time.deltaTime;
                if(order_2_fire_timer < 0)
                {
                    boss_state = GoblinKing_state.Fire;
                    // The first shot of a volley comes 1 second of Order_2_Fire plus 0.8 seconds
                    // of Fire after Angry_Over.
                    fire_timer = 0.8f;
                    king_animator.CrossFade("fire", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.Fire)
            {
                fire_timer -= Time.deltaTime;
                if(fire_timer < 0)
                {
                    // Every expiry plays the tank's "fire" once, so a volley makes as many shots
                    // as fire_count's starting value. With a starting value of 3, two shots loop
                    // back through Order_2_Fire, with a 4-second gap or 2 seconds for more than
                    // two players, and the third shot ends the volley in Fire_Over.
                    fire_count -= 1;
                    if(fire_count > 0)
                    {
                        boss_state = GoblinKing_state.Order_2_Fire;

                        // 如果是多人模式，冷却时间要短一点，不然太难了
                        if (GameSettingMgr.singleton.player_num > 2)
                        {
                            order_2_fire_timer = 2.0f;
                        }
                        else
                        {
                            order_2_fire_timer = 4.0f;
                        }
                        drudgery0_animator.CrossFade("fire", 0.1f);
                        drudgery1_animator.CrossFade("fire", 0.1f);
                        drudgery2_animator.CrossFade("fire", 0.1f);
                    }
                    else
                    {
                        boss_state = GoblinKing_state.Fire_Over;
                        fire_over_timer = 1.5f;
                    }
                    tank_animator.CrossFade("fire", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.Fire_Over)
            {
                fire_over_timer -= Time.deltaTime;
                if(fire_over_timer < 0)
                {
                    boss_state = GoblinKing_state.Fire_Over_2_Ready_Move;
                    fire_over_2_ready_move_timer = 1.0f;
                    kingToDrudgery();
                    king_animator.CrossFade("angry", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.Fire_Over_2_Ready_Move)
            {
                fire_over_2_ready_move_timer -= Time.deltaTime;
                if(fire_over_2_ready_move_timer < 0)
                {
                    boss_state = GoblinKing_state.Ready_Move;
                    ready_move_timer = 1.5f;
                    drudgery0_animator.CrossFade("shocked", 0.1f);
                    drudgery1_animator.CrossFade("shocked", 0.1f);
                    drudgery2_animator.CrossFade("shocked", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.Ready_Move)
            {
                // After the shocked pushers' pause the cycle restarts with a fresh 7 to 9 second
                // Move and a networked "move" animation.
                ready_move_timer -= Time.deltaTime;
                if (ready_move_timer < 0)
                {
                    boss_state = GoblinKing_state.Move;
                    move_timer = Random.Range(7, 10);

                    kingToHero();
                    king_animator.CrossFade("excited", 0.1f);
                    tank_animator.CrossFade("move", 0.1f);
                    photonView.RPC("OnEventPlayTankAnimatorState", PhotonTargets.All, "move");
                }
            }
            else if(boss_state == GoblinKing_state.TankBreak)
            {
                if (run_tips.activeSelf)
                {
                    run_tips.SetActive(false);
                }

                // 镜头跟随坦克
                Vector3 right_bomb = new Vector3(-2147483647, 0);
                // While breaking, the camera follows the rightmost hero this client owns, compared
                // by local position, with a lead of 3.
                foreach (var hero in ddSystem.heros)
                {
                    if (hero.IsOwner)
                    {
                        Vector3 pos = hero.transform.localPosition;
                        if (pos.x > right_bomb.x)
                        {
                            right_bomb.x = pos.x;
                        }
                    }
                }

                Vector2 offset = transform.localPosition - right_bomb;
                offset.x -= 3;
                Camera.main.GetComponent<CameraCtrl>().follow_offset = offset;

                // The break plays for 1.5 seconds, set in OnEventTankBreak, before the king and
                // pushers react.
                tank_break_timer -= Time.deltaTime;
                if(tank_break_timer < 0)
                {
                    boss_state = GoblinKing_state.KingFrightened;
                    king_frightened_timer = 1.5f;
                    king_animator.CrossFade("shocked", 0.1f);
                    drudgery0_animator.CrossFade("shocked", 0.1f);
                    drudgery1_animator.CrossFade("shocked", 0.1f);
                    drudgery2_animator.CrossFade("shocked", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.KingFrightened)
            {
                king_frightened_timer -= Time.deltaTime;
                if(king_frightened_timer < 0)
                {
                    // The pushers are knocked down, and 6.1 seconds later the king dies.
                    boss_state = GoblinKing_state.KingDie;
                    king_die_timer = 6.1f;
                    drudgery0_animator.CrossFade("beKnockedDown", 0.1f);
                    drudgery1_animator.CrossFade("beKnockedDown", 0.1f);
                    drudgery2_animator.CrossFade("beKnockedDown", 0.1f);
                }
            }
            else if(boss_state == GoblinKing_state.KingDie)
            {
                king_die_timer -= Time.deltaTime;
                if(king_die_timer < 0)
                {
                    // Destroy has no branch, so the boss stays in it; the souls drop once, at this
                    // transition.
                    boss_state = GoblinKing_state.Destroy;
                    king_animator.CrossFade("die", 0.1f);
                    DropSoul();
                }
            }
            else if(boss_state == GoblinKing_state.HeroDie)
            {
                // After the one-second delay, the boss drives toward the heroes if even the
                // nearest one is more than 9 away. Otherwise it celebrates at once.
                hero_die_timer -= Time.deltaTime;
                if(hero_die_timer < 0)
                {
                    // Includes every hero in the list, dead or alive, since all of them are dead
                    // when this branch runs.
                    float nearest_distance = 2147483647;
                    foreach(var hero in ddSystem.heros)
                    {
                        if(MyMath.Distance(hero.transform.position, transform.position) < nearest_distance)
                        {
                            nearest_distance = MyMath.Distance(hero.transform.position, transform.position);
                        }
                    }
                    if(nearest_distance > 9)
                    {
                        boss_state = GoblinKing_state.HeroDie_GetClose;
                        king_animator.CrossFade("idle", 0.1f);
                        drudgery0_animator.CrossFade("push", 0.1f);
                        drudgery1_animator.CrossFade("push", 0.1f);
                        drudgery2_animator.CrossFade("push", 0.1f);
                        tank_animator.CrossFade("move", 0.1f);
                    }
                    else
                    {
                        boss_state = GoblinKing_state.HeroDie_Over;
                        king_animator.CrossFade("excited", 0.1f);
                        drudgery0_animator.CrossFade("fire", 0.1f);
                        drudgery1_animator.CrossFade("fire", 0.1f);
                        drudgery2_animator.CrossFade("fire", 0.1f);
                        tank_animator.CrossFade("idle", 0.1f);
                        heroDie();
                    }
                }
            }
            else if(boss_state == GoblinKing_state.HeroDie_GetClose)
            {
                // Approaches at a fixed speed 3 until the nearest hero is under 7 away. The gap
                // between 9 and 7 means a boss that starts approaching always covers at least 2
                // units.
                tankSpeed = 3;

                moveTank();
                
                float nearest_distance = 2147483647;
                foreach (var hero in ddSystem.heros)
                {
                    if (MyMath.Distance(hero.transform.position, transform.position) < nearest_distance)
                    {
                        nearest_distance = MyMath.Distance(hero.transform.position, transform.position);
                    }
                }
                if(nearest_distance < 7)
                {
                    boss_state = GoblinKing_state.HeroDie_Over;
                    king_animator.CrossFade("excited", 0.1f);
                    drudgery0_animator.CrossFade("fire", 0.1f);
                    drudgery1_animator.CrossFade("fire", 0.1f);
                    drudgery2_animator.CrossFade("fire", 0.1f);
                    tank_animator.CrossFade("idle", 0.1f);
                    heroDie();
                }
            }
            else if(boss_state == GoblinKing_state.HeroDie_Over)
            {

            }

            // 地精们会越走越近
            UpdateSoldiers();
        }

        // 小兵们
        private List<Monster> soldiers;
        /// <summary>
        /// Spawned by prefab name through PhotonNetwork.Instantiate, so the names must resolve to
        /// prefabs that Photon can load.
        /// </summary>
        public GameObject goblin_soldier_prefab;
        public GameObject goblin_shooter_prefab;
        public GameObject goblin_berserker_prefab;
        /// <summary>
        /// Each wave brings one soldier and one shooter; Nightmare difficulty adds one more
        /// soldier, one more shooter and a berserker, 5 units in all.
        /// </summary>
        private void bornSoldiers()
        {
            for(int i = 0; i < 1; ++i)
            {
                bornSoldier(goblin_soldier_prefab);
            }

            for (int i = 0; i < 1; ++i)
            {
                bornSoldier(goblin_shooter_prefab);
            }
            // 只有高难度才会出狂暴
            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                bornSoldier(goblin_soldier_prefab);
                bornSoldier(goblin_shooter_prefab);
                bornSoldier(goblin_berserker_prefab);
            }
        }
        /// <summary>
        /// Spawns one networked unit 17 units behind the boss on x, at a random height offset from
        /// -2 to 4. It targets the nearest hero and joins soldiers so UpdateSoldiers can tend it.
        /// </summary>
        private void bornSoldier(GameObject prefab)
        {
            // Uses the boss's local position; after reparenting, the same value is assigned again
            // as the unit's local position under monster_layer.
            Vector3 localPos = transform.localPosition;
            localPos.x -= 17;
            localPos.y += UnityEngine.Random.Range(-2f, 4f);

            // Group 0 is the Photon interest group; the unit appears on every client.
            var go = PhotonNetwork.Instantiate(prefab.name, localPos,
               Quaternion.identity, 0);
            // 找到最近的面前的英雄作为攻击目标
            var value = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, go.transform);
            go.GetComponent<MonsterAI>().setAttackTarget(value);
            // 关闭下方的死亡回调，而是回收到地下
            go.GetComponent<Monster>().m_isDropThings = false;
            // Setting the parent keeps the world position, so localPosition must be set again
            // afterwards to place the unit in monster_layer space.
            go.transform.parent = ddSystem.stageCtrl.cur_stage.monster_layer;
            go.transform.localPosition = localPos;
            soldiers.Add(go.GetComponent<Monster>());
            // 地精不会掉落东西
            go.GetComponent<Monster>().m_dropSoulNum = 0;
        }
        
        /// <summary>
        /// Recycles at most one soldier per frame, namely the first non-null one within 3.3 of the
        /// boss. It also makes blocked soldiers attack and, once the tank is broken, knocks down
        /// one remaining soldier per frame.
        /// </summary>
        private void UpdateSoldiers()
        {
            Monster removeSoldier = null;
            foreach(var soldier in soldiers)
            {
                if(soldier != null)
                {
                    if (MyMath.Distance(soldier.transform.position, transform.position) < 3.3f)
                    {
                        // The caught soldier is moved far away (y 200) before its network destroy,
                        // so it vanishes from view at once.
                        soldier.transform.position = new Vector3(Random.Range(-100, 100), 200, 0);
                        removeSoldier = soldier;
                        break;
                    }
                }
            }
            // When no soldier is caught, removeSoldier is null, and Remove only removes a null
            // entry if one is in the list.
            soldiers.Remove(removeSoldier);
            
            if(null != removeSoldier)
            {
                //回收到底下
                if (removeSoldier.photonView.isActived)
                {
                    PhotonNetwork.Destroy(removeSoldier.gameObject);
                }
            }

            // 攻击阻挡的主角
            foreach(var soldier in soldiers)
            {
                // soldier_atk_timer is a single countdown for all soldiers; each blocked soldier
                // subtracts deltaTime from it, so two blocked soldiers run it down twice as fast.
                // Whichever soldier takes it below zero attacks and resets it to 2 seconds.
                if(soldier.moveHandler.isBlock())
                {
                    soldier_atk_timer -= Time.deltaTime;
                    if(soldier_atk_timer < 0)
                    {
                        soldier_atk_timer = 2.0f;
                        soldier.GetComponent<MonsterAnim>().attack0();
                    }
                }
            }

            // 一组小怪等一会儿就消失
            if(isBreak && soldiers.Count != 0)
            {
                // Always takes the list's first entry, so soldiers are knocked down in spawn
                // order, and a null entry is simply removed.
                Monster soldier = soldiers[0];
                if(soldier != null)
                {
                    soldier.IsAlive = false;
                    soldier.HardValueHandle(1, -1, new Vector3(-1, 0), 1.0f, 10, 0.8f);
                }
                soldiers.Remove(soldier);
            }
        }

        /// <summary>
        /// Halving tankSpeed shortens the stop: at dash speed 10 the speed drops to 5, and
        /// Dash_2_Stop brings it to zero in about half a second. Hits in states other than the four
        /// moving ones only slow the tank.
        /// </summary>
        public virtual void axeCollideHero(Collider2D other)
        {
            tankSpeed /= 2;

            if(boss_state == GoblinKing_state.Move_2_Dash || boss_state == GoblinKing_state.Dash 
                || boss_state == GoblinKing_state.Move || boss_state == GoblinKing_state.Start)
            {
                boss_state = GoblinKing_state.Dash_2_Stop;
            }
        }

        /// <summary>
        /// Networked copy of axeCollideHero with the same body, so clients that receive it halve
        /// the speed and switch state the same way.
        /// </summary>
        [PunRPC]
        public void RpcAxeColliderHero()
        {
            tankSpeed /= 2;

            if (boss_state == GoblinKing_state.Move_2_Dash || boss_state == GoblinKing_state.Dash
                || boss_state == GoblinKing_state.Move || boss_state == GoblinKing_state.Start)
            {
                boss_state = GoblinKing_state.Dash_2_Stop;
            }
        }

        /// <summary>
        /// Breaking the tank drives the death sequence; then kills are recorded under the names of
        /// drudgery0 and the king.
        /// </summary>
        public override void BossDie()
        {
            base.BossDie();
            // 坦克停滞
            OnEventTankBreak();
            ddSystem.manualDataMgr.AddKilledMonster(drudgery0.name);
            ddSystem.manualDataMgr.AddKilledMonster(king.name);
        }

        /// <summary>
        /// Shared by every soldier in UpdateSoldiers; it starts at 0, so the first blocked soldier
        /// attacks on its first blocked frame.
        /// </summary>
        private float soldier_atk_timer;

        /// <summary>
        /// Every client marks the tank as broken and turns off its body collider. Only the master
        /// plays the break animation and runs the TankBreak sequence; other clients go straight to
        /// Destroy.
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected void OnEventTankBreak()
        {
            isBreak = true;
            if (PhotonNetwork.isMasterClient)
            {
                boss_state = GoblinKing_state.TankBreak;
            }
            else
            {
                boss_state = GoblinKing_state.Destroy;
            }
            tank_break_timer = 1.5f;
            if (PhotonNetwork.isMasterClient)
            {
                tank_animator.CrossFade("break", 0.1f);
            }
            transform.Find("noumenon").GetComponent<BoxCollider2D>().enabled = false;
        }

        public bool isTankBroken()
        {
            return isBreak;
        }

        /// <summary>
        /// Drops the boss's souls, on the master only, around a point 7 to the left of the boss and
        /// 0.5 above it. Each soul starts up to 2 and 1 units off that point and then flies a
        /// random ±6 by ±3 through DropEntity.Drop.
        /// </summary>
        private void DropSoul()
        {
            Monster monster = GetComponent<Monster>();
            Vector3 pos = transform.position;
            pos.x -= 7;
            pos.y += 0.5f;

            // 掉落符魂
            if (PhotonNetwork.isMasterClient && monster.m_dropSoulNum != 0)
            {
                for (int i = 0; i < monster.m_dropSoulNum; ++i)
                {
                    // Range(0, 100) yields 0 to 99, so m_dropSoulProb works as a percentage: 30
                    // lets 30 of the 100 values through.
                    int rand = UnityEngine.Random.Range(0, 100);
                    if (rand < monster.m_dropSoulProb)
                    {
                        Soul soul = ddSystem.soulMgr.GetSoul();

                        Vector3 soul_pos = pos;
                        soul_pos.x += UnityEngine.Random.Range(-2f, 2f);
                        soul_pos.y += UnityEngine.Random.Range(-1f, 1f);
                        soul.transform.position = soul_pos;
                        soul.gameObject.SetActive(true);

                        DropEntity entity = soul.GetComponent<DropEntity>();
                        float offset_x = UnityEngine.Random.Range(-6f, 6f);
                        float offset_y = UnityEngine.Random.Range(-3f, 3f);
                        entity.Drop(offset_x, offset_y, soul_pos);
                    }
                }
            }
            // 掉落符珠
            if (PhotonNetwork.isMasterClient && monster.m_dropBigSoulNum != 0)
            {
                // Big souls have no chance roll, so each one counted in m_dropBigSoulNum drops.
                for (int i = 0; i < monster.m_dropBigSoulNum; ++i)
                {
                    Soul soul = ddSystem.soulMgr.GetBigSoul();

                    Vector3 soul_pos = pos;
                    soul_pos.x += UnityEngine.Random.Range(-2f, 2f);
                    soul_pos.y += UnityEngine.Random.Range(-1f, 1f);
                    soul.transform.position = soul_pos;
                    soul.gameObject.SetActive(true);

                    DropEntity entity = soul.GetComponent<DropEntity>();
                    float offset_x = UnityEngine.Random.Range(-6f, 6f);
                    float offset_y = UnityEngine.Random.Range(-3f, 3f);
                    entity.Drop(offset_x, offset_y, soul_pos);
                }
            }
        }

        private void heroDie()
        {

        }

        /// <summary>
        /// Sets x scale to exactly 1, and kingToHero sets it to -1; this drops any other x scale
        /// size, and both do nothing while king is unset.
        /// </summary>
        private void kingToDrudgery()
        {
            if(king == null)
            {
                return;
            }
            Vector3 scale = king.localScale;
            scale.x = 1;
            king.localScale = scale;
        }

        private void kingToHero()
        {
            if(king == null)
            {
                return;
            }
            Vector3 scale = king.localScale;
            scale.x = -1;
            king.localScale = scale;
        }

        /// <summary>
        /// Scales the speed by the distance to the nearest hero, so the tank catches up when far
        /// behind. At speed 4 with the nearest hero 20 away, offset_x is -4 × (1 + 0.5) = -6.
        /// </summary>
        private void moveTank()
        {
            float nearest_distance = 2147483647;
            foreach(var hero in ddSystem.heros)
            {
                if(MyMath.Distance(hero.transform.position, transform.position) < nearest_distance)
                {
                    nearest_distance = MyMath.Distance(hero.transform.position, transform.position);
                }
            }

            monster.moveHandler.offset_x = -tankSpeed * (1 + nearest_distance / 40.0f);
        }

        /// <summary>
        /// Play switches at once without blending, so every client shows the same tank state that
        /// the master sends.
        /// </summary>
        [PunRPC]
        void OnEventPlayTankAnimatorState(string state)
        {
            tank_animator.Play(state);
        }

    }
}
