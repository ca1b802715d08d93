using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// Moves the scene camera each frame. Depending on the mode chosen in Start, it follows the
    /// local hero, or the centre and spread of all heroes. Scripted states take priority over plain
    /// following: victory zoom, PvP opening zoom, stage transitions and timed forced moves. Shake
    /// and blur requests are passed on to the CameraEffectCtrl on the same object.
    /// </summary>
    public class CameraCtrl : MonoBehaviour
    {
        /// <summary>
        /// Top follow speed in world units per second. Inside cam_speedup_dis the speed is scaled
        /// down in proportion to the remaining distance, so the camera eases into its target
        /// instead of overshooting.
        /// </summary>
        [NonSerialized]
        public float cam_move_speed = 6;
        /// <summary>
        /// Distance below which follow speed ramps down linearly. For example, at a distance of 0.6
        /// the speed is 6 * 0.6 / 1.2 = 3 units per second.
        /// </summary>
        private float cam_speedup_dis = 1.2f;

        /// <summary>
        /// Added to the computed target before the fixed 1.5 upward lift and before the bounds are
        /// applied.
        /// </summary>
        [NonSerialized]
        public Vector2 follow_offset = Vector2.zero;

        /// <summary>
        /// Lower bound for the target's x in every follow routine and in the stage transition.
        /// beginToNextStage skips it when the camera enters moving right.
        /// </summary>
        [NonSerialized]
        public float cam_min_x;

        [NonSerialized]
        public float cam_max_x;

        /// <summary>
        /// Lower bound for the target's y. Every follow routine and the transition chase clamp to
        /// it.
        /// </summary>
        [NonSerialized]
        public float cam_min_y;

        /// <summary>
        /// Only the PvP follow clamps the target's y to this upper bound. The other modes leave y
        /// unbounded above.
        /// </summary>
        [NonSerialized]
        public float cam_max_y;

        private DDSystem ddSystem;
        private CameraEffectCtrl camEffectCtrl;

        /// <summary>
        /// While set, Update returns before any camera work, so forced moves, stage transitions and
        /// scripted zooms are frozen as well as following.
        /// </summary>
        private bool isStopCamFollow = false;

        /// <summary>
        /// One-player mode flag. It is true while the 3.5 second countdown after the focused hero's
        /// death runs; when that countdown ends, focus moves to the first living hero.
        /// </summary>
        private bool isFocusHeroDieAndFocusAnotherOne = false;
        private float focusHeroDieAndFocusAnotherOne_timer = 0;
        /// <summary>
        /// Hero tracked in one-player mode. In the multiplayer modes it receives the last hero
        /// dropped from a one-entry focus_hero_list and serves as the camera point once that list
        /// is empty.
        /// </summary>
        private Hero focus_hero;



        /// <summary>
        /// Heroes whose bounding box sets the multiplayer camera centre. Dead heroes stay in it
        /// until their entry in delete_player_timer runs out.
        /// </summary>
        private List<Hero> focus_hero_list;
        private float target_camera_size;

        /// <summary>
        /// The multiplayer lists are built once, only after all expected heroes exist. Until then
        /// the multiplayer follow methods return without moving the camera.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// Parallel to delete_player_timer: index i of one list belongs to index i of the other.
        /// Every add or remove must therefore touch both lists at the same index.
        /// </summary>
        private List<Hero> delete_player_list;
        private List<float> delete_player_timer;

        //========victory演出
        private bool isVictoryShowing = false;
        /// <summary>
        /// Accumulates from zero after StartVictoryPVP. Below victory_show_duration the show zooms
        /// in and slows time; after it, the show zooms out to victory_cam_size_after and restores
        /// normal time.
        /// </summary>
        private float victory_show_timer;
        private Vector2 victory_pos;
        private const float victory_show_duration = 2f;
        private const float victory_cam_size = 2.5f;
        private const float victory_cam_speed = 4f;
        private const float victory_cam_size_after = 6f;
        /// <summary>
        /// Time.timeScale target during the first phase of the victory show, so the game runs at a
        /// tenth of normal speed.
        /// </summary>
        private const float victory_time_scale = 0.1f;
        private Transform victory_target = null;

        /// <summary>
        /// While true in PvP mode, the opening zoom replaces normal following.
        /// UpdateStartPVPModeCameraMove clears it once the final size is reached.
        /// </summary>
        public bool isPVPModeEnterShowing = false;
        private float pvpModEnter_show_timer;
        private const float pvpModeEnter_show_duration = 2.5f;
        private const float pvpModeEnter_cam_size = 13f;
        private const float pvpModeEnter_cam_scale = 2f;
        private const float pvpModeEnter_cam_speed = 2f;
        private const float pvpModeEnter_cam_size_after = 6;
        private const float pvpModeEnter_time_scale = 0.1f;

        [NonSerialized]
        public float StartPVPMode_cam_size_after = 8;
        private bool isStartPvPModeShowing;

        public enum CameraFollowType
        {
            OnePlayerMode,
            MultiPlayerMode_PVE,
            MultiPlayerMode_PVP
        }
        /// <summary>
        /// Fixed once in Start and read every frame by UpdateFollowCharacter and AvoidOutOfCamera.
        /// </summary>
        private CameraFollowType cameraFollowType;

        //切换画面
        private bool stage_transition = false;
        /// <summary>
        /// Slide direction. beginStageTransition sets it from its argument; beginToNextStage
        /// recomputes it as the reverse of the stage exit.
        /// </summary>
        private DIR stage_transition_dir;
        private float stage_transition_timer;
        /// <summary>
        /// Unit vector for the slide, with one axis set to plus or minus 1. UpdateStageTransition
        /// scales it by 20 / transition_half.
        /// </summary>
        private Vector2 stage_transition_speed = Vector2.zero;
        /// <summary>
        /// Guards beginStageChange so it is called exactly once per transition, on the first frame
        /// after the slide-out time has passed.
        /// </summary>
        private bool get_next_stage = false;
        /// <summary>
        /// Compared against elapsed seconds, so the slide-out lasts 0.3 s. At 20 / 0.3 ≈ 66.7 units
        /// per second it covers about 20 units.
        /// </summary>
        private float transition_half = 0.3f;//前一半镜头在旧场景停留时间占过渡总时间比例

        /// <summary>
        /// Set by beginToNextStage. It switches UpdateStageTransition from sliding out of the old
        /// stage to chasing the first hero of the new one.
        /// </summary>
        private bool to_next_stage = false;

        //强制移动镜头
        private bool isCamAct = false;
        private DIR camAct_move_dir;
        private float camAct_move_speed;
        /// <summary>
        /// Seconds left in the forced move. UpdateCamAct ends the move once this drops below zero.
        /// </summary>
        private float camAct_move_timer;

        /// <summary>
        /// Registers this component with the DDSystem found on the object named "system", so other
        /// code can reach the camera through ddSystem.camCtrl.
        /// </summary>
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.camCtrl = this;

            camEffectCtrl = this.GetComponent<CameraEffectCtrl>();

            // PVE online and single-player games both use OnePlayerMode. Any other PVE game type
            // gets the PVE multiplayer follow, and every non-PVE game mode uses the PvP follow.
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                if(GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
                {
                    cameraFollowType = CameraFollowType.OnePlayerMode;
                }
                else if(GameSettingMgr.singleton.gameType == GameType.SinglePlayer)
                {
                    cameraFollowType = CameraFollowType.OnePlayerMode;
                }
                else
                {
                    focus_hero_list = new List<Hero>();
                    cameraFollowType = CameraFollowType.MultiPlayerMode_PVE;
                }
            }
            else
            {
                focus_hero_list = new List<Hero>();
                cameraFollowType = CameraFollowType.MultiPlayerMode_PVP;
            }
        }


        void Update()
        {
            // The camera does nothing until a local hero exists, the game state is playing, and
            // every client has finished loading the scene.
            if(!ddSystem.IsHadLocalHero()) return;
            else if (!GameStateController.getsSingleton().isPlaying()) return;
            else if (ddSystem.stageCtrl != null && !ddSystem.stageCtrl.isEveryClientsLoadSceneOver) return;

            if (this.isStopCamFollow) return;

            // A forced move takes precedence over both stage transitions and following, and
            // returns before either runs.
            if (this.isCamAct)
            {
                UpdateCamAct();
                return;
            }

            if (!stage_transition)
            {
                UpdateFollowCharacter();
            } else
            {
                UpdateStageTransition();
            }
        }

        //镜头固定（和人物脱离）
        public void StopCamFollow()
        {
            isStopCamFollow = true;
        }

        //开启镜头跟随人物
        public void StartCamFollow()
        {
            isStopCamFollow = false;
        }

        public void resetPosition()
        {
        }

        /// <summary>
        /// In one-player mode a running victory show replaces following. In PvP mode a victory show
        /// outranks the opening zoom, which outranks normal follow. The PVE multiplayer follow has
        /// no scripted states.
        /// </summary>
        private void UpdateFollowCharacter()
        {
            if(cameraFollowType == CameraFollowType.OnePlayerMode)
            {
                if (isVictoryShowing)
                {
                    UpdateVictoryPVP();
                }
                else
                {
                    OnePlayerMove();
                }
            }
            else if (cameraFollowType == CameraFollowType.MultiPlayerMode_PVE)
            {
                MultiPlayerMove_PVE();
            }else if(cameraFollowType == CameraFollowType.MultiPlayerMode_PVP)
            {
                if (isVictoryShowing)
                {
                    UpdateVictoryPVP();
                }
                else if (isPVPModeEnterShowing)
                {
                    UpdateStartPVPModeCameraMove();
                }else
                {
                    MultiPlayerMove_PVP();
                }
            }
        }

        /// <summary>
        /// While the local hero lives it is the focus. After it dies, the camera stays on its body
        /// for 3.5 s, then switches to the first living hero in ddSystem.heros.
        /// </summary>
        private void OnePlayerMove()
        {
            
            Hero localPlayer = ddSystem.GetLocalPlayer();
            if (localPlayer == null) return;

            if (localPlayer.IsAlive)
            {
                this.focus_hero = localPlayer;
                this.isFocusHeroDieAndFocusAnotherOne = false;
            }
            else
            {
                if (focus_hero != null)
                {
                    // The countdown starts once per death. The flag is cleared when the local hero
                    // is alive again or when the countdown ends, so a later death of the new focus
                    // restarts it.
                    if (!focus_hero.IsAlive && !isFocusHeroDieAndFocusAnotherOne)
                    {
                        isFocusHeroDieAndFocusAnotherOne = true;
                        this.focusHeroDieAndFocusAnotherOne_timer = 3.5f;
                    }

                    if (isFocusHeroDieAndFocusAnotherOne)
                    {
                        this.focusHeroDieAndFocusAnotherOne_timer -= Time.deltaTime;
                        if (focusHeroDieAndFocusAnotherOne_timer < 0)
                        {
                            isFocusHeroDieAndFocusAnotherOne = false;
                            // If no hero is alive, focus_hero keeps pointing at the dead hero and
                            // the camera stays on it.
                            foreach (Hero hero in ddSystem.heros)
                            {
                                if (hero.IsAlive)
                                {
                                    focus_hero = hero;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (focus_hero == null) return;

            //根据要focus的目标，求出移动方向，和当前镜头自己的方向求差，然后用差值的单位化向量乘以移动速度作为终极差值速度
            Vector2 target_pos = Vector2.zero;
            target_pos = this.focus_hero.transform.position;
            target_pos += this.follow_offset;
            // Lifts the target 1.5 units above the hero, so the hero sits below the screen centre.
            target_pos.y = target_pos.y + 1.5f;
            // Only the lower y bound is applied here; x is clamped on both sides.
            if (target_pos.y < cam_min_y)
            {
                target_pos.y = cam_min_y;
            }

            if (target_pos.x < cam_min_x)
            {
                target_pos.x = cam_min_x;
            } else if (target_pos.x > cam_max_x)
            {
                target_pos.x = cam_max_x;
            }


            // The Vector3 localPosition converts to Vector2, dropping z, so the distance is
            // measured in the x-y plane only.
            float dis = Vector2.Distance(target_pos, transform.localPosition);
            // Within 0.1 units the camera stops, which keeps it from jittering around the target.
            if (dis < 0.1f)
            {
                return;
            }

            Vector2 vv = target_pos - new Vector2(this.transform.localPosition.x, this.transform.localPosition.y);
            vv = vv.normalized;

            // Targets 100 or more units away are not followed at all, and the camera is left where
            // it is.
            if (dis < 100)
            {
                if (dis < this.cam_speedup_dis)
                {
                    // Example: at dis 0.3 the speed is 6 * 0.3 / 1.2 = 1.5, so each step shrinks
                    // as the gap closes.
                    float real_cam_move_speed = this.cam_move_speed * (dis / this.cam_speedup_dis);
                    this.transform.Translate(vv * Time.deltaTime * real_cam_move_speed);
                } else
                {
                    this.transform.Translate(vv * Time.deltaTime * this.cam_move_speed);
                }
            }

        }

        /// <summary>
        /// Waits until ddSystem.heros holds as many heroes as GameSettingMgr.singleton.type_list
        /// has entries, then snapshots the non-null heroes. On each later frame it: re-adds revived
        /// heroes; starts a 3.5 s removal timer for each newly dead one; builds the bounding box of
        /// the focused heroes; removes one expired hero; moves toward the box centre; sets the
        /// orthographic size from the box spread; and stops heroes at the view edges.
        /// </summary>
        private void MultiPlayerMove_PVE()
        {
            if (!isInit)
            {
                if (ddSystem.heros.Count == GameSettingMgr.singleton.type_list.Count)  //等待人物全部孵化
                {
                    focus_hero_list = new List<Hero>();
                    foreach (Hero hero in ddSystem.heros)
                    {
                        if (hero == null) continue;
                        focus_hero_list.Add(hero);
                    }

                    delete_player_list = new List<Hero>();
                    delete_player_timer = new List<float>();
                    isInit = true;
                }
                // Returns on the initialising frame as well, so following begins on the next
                // frame.
                return;
            }


            //遍历角色，求出此刻应该focus的角色坐标
            Vector2 minP = new Vector2(int.MaxValue, int.MaxValue);
            Vector2 maxP = new Vector2(int.MinValue, int.MinValue);
            // With no focused heroes the box collapses to focus_hero. The expiry step below sets
            // focus_hero to the last hero removed from a one-entry list.
            if (focus_hero_list.Count <= 0)
            {
                minP = maxP = focus_hero.transform.position;
            }
            else
            {
                
                foreach(Hero hero in ddSystem.heros)
                {
                    if(hero == null)
                    {
                        continue;
                    }
                    // A living hero missing from the list rejoins it, and any pending removal is
                    // cancelled. IndexOf runs before Remove, so the timer at the same index is
                    // dropped.
                    if (hero.IsAlive && !focus_hero_list.Contains(hero))
                    {
                        focus_hero_list.Add(hero);
                        if (delete_player_list.Contains(hero))
                        {
                            int index = delete_player_list.IndexOf(hero);
                            delete_player_list.Remove(hero);
                            delete_player_timer.RemoveAt(index);
                        }
                    }
                }

                foreach (Hero hero in focus_hero_list)
                {
                    if (hero == null)
                    {
                        continue;
                    }
                    // Dead heroes still count toward the box until their timer runs out, so the
                    // camera does not jump the moment a hero dies.
                    if (!hero.IsAlive && !delete_player_list.Contains(hero))
                    {
                        delete_player_list.Add(hero);
                        delete_player_timer.Add(3.5f);
                    }
                    Vector3 ppos = hero.transform.position;

                    if (ppos.x < minP.x) minP.x = ppos.x;
                    if (ppos.x > maxP.x) maxP.x = ppos.x;
                    if (ppos.y < minP.y) minP.y = ppos.y;
                    if (ppos.y > maxP.y) maxP.y = ppos.y;
                }
            }

            // The count is cached before the loop; nothing in the loop changes the lists. If
            // several timers expire in the same frame, only the one with the highest index is
            // removed now. The others stay at or below zero and are removed on later frames.
            int delete_count = delete_player_list.Count;
            int delete_index = -1;
            for(int i = 0; i < delete_count; i++)
            {
                delete_player_timer[i] -= Time.deltaTime;
                if (delete_player_timer[i] <= 0)
                {
                    // When the only remaining hero expires, it becomes focus_hero, giving the
                    // empty-list case a point to centre on.
                    if (focus_hero_list.Count == 1)
                    {
                        focus_hero = delete_player_list[i];
                    }
                    delete_index = i;
                }
            }
            if(delete_index != -1)
            {
                // The hero is removed from focus_hero_list by reference first, while
                // delete_player_list still holds it at delete_index.
                focus_hero_list.Remove(delete_player_list[delete_index]);
                delete_player_list.RemoveAt(delete_index);
                delete_player_timer.RemoveAt(delete_index);
            }

            // Box midpoint. For example, heroes at x = 2 and x = 10 give x = 6 before the offset,
            // lift and bounds are applied.
            Vector2 target_pos = (minP + maxP) / 2;
            target_pos += this.follow_offset;
            target_pos.y = target_pos.y + 1.5f;
            if (target_pos.y < cam_min_y)
            {
                target_pos.y = cam_min_y;
            }
            if (target_pos.x < cam_min_x)
            {
                target_pos.x = cam_min_x;
            } else if (target_pos.x > cam_max_x)
            {
                target_pos.x = cam_max_x;
            }

            float dis = Vector2.Distance(target_pos, transform.localPosition);
            if (dis > 0.1f)
            {
                //根据要focus的目标，求出移动方向，和当前镜头自己的方向求差，然后用差值的单位化向量乘以移动速度作为终极差值速度
                Vector2 vv = target_pos - new Vector2(this.transform.localPosition.x, this.transform.localPosition.y);
                vv = vv.normalized;
                if (dis < this.cam_speedup_dis)
                {
                    float real_cam_move_speed = this.cam_move_speed * (dis / this.cam_speedup_dis);
                    this.transform.Translate(vv * Time.deltaTime * real_cam_move_speed);
                }
                else
                {
                    this.transform.Translate(vv * Time.deltaTime * this.cam_move_speed);
                }
            }
            
            

            //镜头大小
            float addH = Mathf.Abs(minP.x - maxP.x);

            float addV = Mathf.Abs(minP.y - maxP.y);

            float baseHHH = 10f;
            float baseVVV = 3.6f;

            float cam_size = Camera.main.orthographicSize;

            float H_zoom = addH / baseHHH;
            float V_zoom = addV / baseVVV;
            if (V_zoom > 1) {
                V_zoom = 1 + (V_zoom - 1) * 0.5f;
            }
            // cam_zoom starts at 1, so the size never goes below 5.7. After the cap below it stays
            // within 5.7 to 8. For example, a width of 15 gives 1.5 * 5.7 = 8.55, which is capped
            // to 8.
            float cam_zoom = 1;

            if (H_zoom > 1)
            {
                if (H_zoom > cam_zoom)
                {
                    cam_zoom = H_zoom;
                }
            }
            if (V_zoom > 1)
            {
                if (V_zoom > cam_zoom)
                {
                    cam_zoom = V_zoom;
                }
            }

            cam_size = 5.7f * cam_zoom;

            if (cam_size > 8)
            {
                cam_size = 8;
            }

            // Each frame closes a fraction of the gap equal to deltaTime, then snaps once within
            // 0.1. For example, going from 5.7 toward 8 at deltaTime 0.02 adds 0.046.
            if (Mathf.Abs(Camera.main.orthographicSize - cam_size) > 0.1f)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + (cam_size - Camera.main.orthographicSize) * Time.deltaTime;
            }
            else
            {
                Camera.main.orthographicSize = cam_size;
            }
            
            //避免人物走出照相机
            AvoidOutOfCamera();
        }

        /// <summary>
        /// Same flow as the PVE follow, with these differences. It waits for
        /// GameSettingMgr.singleton.player_num heroes. It gives dead heroes 1.5 s before removal.
        /// It also clamps the target's y to cam_max_y. It leaves the orthographic size alone; PvP
        /// zoom comes from the scripted shows.
        /// </summary>
        private void MultiPlayerMove_PVP()
        {
            if (!isInit)
            {
                if (ddSystem.heros.Count == GameSettingMgr.singleton.player_num)
                {
                    focus_hero_list = new List<Hero>();
                    foreach (Hero hero in ddSystem.heros)
                    {
                        focus_hero_list.Add(hero);
                    }

                    delete_player_list = new List<Hero>();
                    delete_player_timer = new List<float>();
                    isInit = true;
                }
                return;
            }

            //遍历角色，求出此刻应该focus的角色坐标
            Vector2 minP = new Vector2(int.MaxValue, int.MaxValue);
            Vector2 maxP = new Vector2(int.MinValue, int.MinValue);
            if (focus_hero_list.Count <= 0)
            {
                minP = maxP = focus_hero.transform.position;
            }
            else
            {
                foreach (Hero hero in ddSystem.heros)
                {
                    if (hero.IsAlive && !focus_hero_list.Contains(hero))
                    {
                        focus_hero_list.Add(hero);
                        if (delete_player_list.Contains(hero))
                        {
                            int index = delete_player_list.IndexOf(hero);
                            delete_player_list.Remove(hero);
                            delete_player_timer.RemoveAt(index);
                        }
                    }
                }

                foreach (Hero hero in focus_hero_list)
                {
                    if (hero == null)
                    {
                        continue;
                    }
                    if (!hero.IsAlive && !delete_player_list.Contains(hero))
                    {
                        delete_player_list.Add(hero);
                        // PvP drops dead heroes from the box after 1.5 s, sooner than the 3.5 s
                        // used in PVE.
                        delete_player_timer.Add(1.5f);
                    }
                    Vector3 ppos = hero.transform.position;

                    if (ppos.x < minP.x) minP.x = ppos.x;
                    if (ppos.x > maxP.x) maxP.x = ppos.x;
                    if (ppos.y < minP.y) minP.y = ppos.y;
                    if (ppos.y > maxP.y) maxP.y = ppos.y;
                }
            }

            int delete_count = delete_player_list.Count;
            int delete_index = -1;
            for (int i = 0; i < delete_count; i++)
            {
                delete_player_timer[i] -= Time.deltaTime;
                if (delete_player_timer[i] <= 0)
                {
                    if (focus_hero_list.Count == 1)
                    {
                        focus_hero = delete_player_list[i];
                    }
                    delete_index = i;
                }
            }
            if (delete_index != -1)
            {
                focus_hero_list.Remove(delete_player_list[delete_index]);
                delete_player_list.RemoveAt(delete_index);
                delete_player_timer.RemoveAt(delete_index);
            }

            // Box midpoint with the same offset and 1.5 lift as the other modes, then clamped on
            // all four sides.
            Vector2 target_pos = (minP + maxP) / 2;
            target_pos += this.follow_offset;
            target_pos.y = target_pos.y + 1.5f;
            if (target_pos.y < cam_min_y)
            {
                target_pos.y = cam_min_y;
            }else if(target_pos.y > cam_max_y)
            {
                target_pos.y = cam_max_y;
            }
            if (target_pos.x < cam_min_x)
            {
                target_pos.x = cam_min_x;
            }
            else if (target_pos.x > cam_max_x)
            {
                target_pos.x = cam_max_x;
            }

            float dis = Vector2.Distance(target_pos, transform.localPosition);
            if (dis > 0.1f)
            {
                //根据要focus的目标，求出移动方向，和当前镜头自己的方向求差，然后用差值的单位化向量乘以移动速度作为终极差值速度
                Vector2 vv = target_pos - new Vector2(this.transform.localPosition.x, this.transform.localPosition.y);
                vv = vv.normalized;
                if (dis < this.cam_speedup_dis)
                {
                    float real_cam_move_speed = this.cam_move_speed * (dis / this.cam_speedup_dis);
                    this.transform.Translate(vv * Time.deltaTime * real_cam_move_speed);
                }
                else
                {
                    this.transform.Translate(vv * Time.deltaTime * this.cam_move_speed);
                }
            }

            AvoidOutOfCamera();

        }

        /// <summary>
        /// Acts only in the multiplayer modes, and only while input is on the LOCAL_INPUT layer.
        /// Heroes past a view edge are not pushed back. Only their further outward motion is
        /// cancelled, so they stay near the camera's edge.
        /// </summary>
        public void AvoidOutOfCamera()
        {
            if (this.cameraFollowType != CameraFollowType.MultiPlayerMode_PVE && this.cameraFollowType != CameraFollowType.MultiPlayerMode_PVP)
            {
                return;
            }
            float cam_size = Camera.main.orthographicSize;
            if (ddSystem.inputCtrl.inputLayer == InputController.InputLayer.LOCAL_INPUT)
            {

                float minX;
                float maxX;
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    // The PVE half-width scales with zoom: 10 units at size 5.7. At the maximum
                    // size of 8 this gives 10 * 8 / 5.7 ≈ 14.04.
                    minX = Camera.main.transform.position.x - (10 * (cam_size / 5.7f));
                    maxX = Camera.main.transform.position.x + (10 * (cam_size / 5.7f));
                }
                else
                {
                    // PvP uses a fixed half-width of 14, whatever the current camera size.
                    minX = Camera.main.transform.position.x - (14);
                    maxX = Camera.main.transform.position.x + (14);
                }

                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    Hero tHero = ddSystem.heros[i];
                    if (tHero != null)
                    {
                        if (tHero.IsAlive)
                        {
                            if (tHero.transform.position.x < minX)
                            {
                                // Only leftward walk offset is zeroed, so a hero past the left
                                // edge can still walk back right.
                                if(tHero.moveHandler.offset_x < 0)
                                {
                                    tHero.moveHandler.offset_x = 0;
                                }
                                // A leftward dash is detected in one of two ways: from a negative
                                // dash_dir.x, or, when dash_dir is zero, from a negative product
                                // of dashFront_speed and getDir(). In either case the dash speed
                                // is cancelled.
                                if(((tHero.dash_dir == Vector2.zero) && (tHero.dashFront_speed * tHero.getDir() < 0)) || tHero.dash_dir.x < 0)
                                {
                                    tHero.dashFront_speed = 0;
                                }
                                
                            }

                            if (tHero.transform.position.x > maxX)
                            {
                                if (tHero.moveHandler.offset_x > 0)
                                {
                                    tHero.moveHandler.offset_x = 0;
                                }
                                // Mirror of the left-edge check: a rightward walk offset or a
                                // rightward dash is cancelled.
                                if (((tHero.dash_dir == Vector2.zero) && (tHero.dashFront_speed * tHero.getDir() > 0)) || tHero.dash_dir.x > 0)
                                {
                                    tHero.dashFront_speed = 0;
                                }
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Starts the victory show on a fixed point; z is dropped by the cast. The show only runs
        /// where UpdateFollowCharacter calls it, which is one-player and PvP modes.
        /// </summary>
        public void StartVictoryPVP(Vector3 v_pos)
        {
            this.isVictoryShowing = true;
            this.victory_show_timer = 0;
            this.victory_pos = (Vector2)v_pos;
            this.victory_target = null;
        }
        /// <summary>
        /// Tracks a moving target. The first position is taken without a lift; every update then
        /// re-reads the target and adds 1 unit to y.
        /// </summary>
        public void StartVictoryPVP(Transform v_target)
        {
            this.isVictoryShowing = true;
            this.victory_show_timer = 0;
            this.victory_target = v_target;
            this.victory_pos = (Vector2)v_target.position;
        }
        /// <summary>
        /// Time.fixedDeltaTime is not scaled by Time.timeScale. The timer and easing therefore keep
        /// the same per-frame step after this method slows time to 0.1. With a step of 0.02, each
        /// frame closes 8% of the size and time-scale gaps.
        /// </summary>
        private void UpdateVictoryPVP()
        {
            this.victory_show_timer += Time.fixedDeltaTime;
            float c_cam_size = Camera.main.orthographicSize;
            float s_cam_size = c_cam_size;

            if(this.victory_show_timer < victory_show_duration)
            {
                if (Mathf.Abs(victory_cam_size - c_cam_size) > 0.01f)
                {
                    s_cam_size = c_cam_size + (victory_cam_size - c_cam_size) * Time.fixedDeltaTime * victory_cam_speed;
                }

                if (Mathf.Abs(victory_time_scale - Time.timeScale) > 0.01f)
                {
                    Time.timeScale += (victory_time_scale - Time.timeScale) * Time.fixedDeltaTime * victory_cam_speed;
                }
            } else
            {
                if (Mathf.Abs(victory_cam_size_after - c_cam_size) > 0.01f)
                {
                    s_cam_size = c_cam_size + (victory_cam_size_after - c_cam_size) * Time.fixedDeltaTime * victory_cam_speed;
                }

                // When timeScale is within 0.01 of 1 it is snapped to exactly 1, so normal speed
                // is fully restored instead of approached forever.
                if (Mathf.Abs(1 - Time.timeScale) > 0.01f)
                {
                    Time.timeScale += (1 - Time.timeScale) * Time.fixedDeltaTime * victory_cam_speed;
                }
                else
                {
                    Time.timeScale = 1;
                }
            }

            Camera.main.orthographicSize = s_cam_size;

            if(this.victory_target != null)
            {
                this.victory_pos = (Vector2)this.victory_target.position;
                this.victory_pos.y += 1f;
            }
            // The position eases 1.5 times faster than size and time. At a step of 0.02, that is
            // 12% of the gap per frame. z is preserved so the camera keeps its depth.
            if (Vector2.Distance(this.victory_pos, (Vector2)this.transform.position) > 0.01f)
            {
                Vector3 c_cam_pos = this.transform.position;
                Vector3 s_cam_pos = c_cam_pos;
                s_cam_pos = c_cam_pos + (new Vector3(this.victory_pos.x, this.victory_pos.y) - c_cam_pos) * Time.fixedDeltaTime * victory_cam_speed * 1.5f;
                s_cam_pos.z = c_cam_pos.z;

                this.transform.position = s_cam_pos;
            }
        }

        /// <summary>
        /// Only has an effect in PvP mode, where UpdateFollowCharacter routes to the opening zoom.
        /// Passing false zooms out to 13 for 2.5 s, then back to 6. Passing true eases directly to
        /// StartPVPMode_cam_size_after.
        /// </summary>
        public void StartPVPModeCameraMove(bool isStartShowing = false)
        {
            this.isPVPModeEnterShowing = true;
            this.pvpModEnter_show_timer = 0;
            this.isStartPvPModeShowing = isStartShowing;
        }

        /// <summary>
        /// Each frame closes fixedDeltaTime * 2 of the gap to the current goal size. From 6 toward
        /// 13 at a step of 0.02, the first step adds 0.28. The show ends only when the final size
        /// is within 0.01, never during the 2.5 s zoom-out phase.
        /// </summary>
        private void UpdateStartPVPModeCameraMove()
        {
            this.pvpModEnter_show_timer += Time.fixedDeltaTime;
            float c_cam_size = Camera.main.orthographicSize;
            float s_cam_size = c_cam_size;

            if (!this.isStartPvPModeShowing)
            {
                if (this.pvpModEnter_show_timer < pvpModeEnter_show_duration)
                {
                    if (Mathf.Abs(pvpModeEnter_cam_size - c_cam_size) > 0.01f)
                    {
                        s_cam_size = c_cam_size + (pvpModeEnter_cam_size - c_cam_size) * Time.fixedDeltaTime * pvpModeEnter_cam_speed;
                    }
                }
                else
                {
                    if (Mathf.Abs(pvpModeEnter_cam_size_after - c_cam_size) > 0.01f)
                    {
                        s_cam_size = c_cam_size + (pvpModeEnter_cam_size_after - c_cam_size) * Time.fixedDeltaTime * pvpModeEnter_cam_speed;
                    }
                    else
                    {
                        this.isPVPModeEnterShowing = false;
                    }
                }
            } else
            {
                if (Mathf.Abs(this.StartPVPMode_cam_size_after - c_cam_size) > 0.01f)
                {
                    s_cam_size = c_cam_size + (StartPVPMode_cam_size_after - c_cam_size) * Time.fixedDeltaTime * pvpModeEnter_cam_speed;
                }
                else
                {
                    this.isPVPModeEnterShowing = false;
                }
            }

            Camera.main.orthographicSize = s_cam_size;
        }



        /// <summary>
        /// Begins the slide out of the current stage. It hides the in-game UI, potion tips, tip
        /// boxes and blood edge, and calls FadeOutCamera with 0.5.
        /// </summary>
        public void beginStageTransition(DIR dir)   //开始切换画面
        {
            stage_transition = true;
            stage_transition_dir = dir;  //切换过渡的移动方向
            stage_transition_timer = 0;
            stage_transition_speed = Vector2.zero;
            // Any direction other than the four handled here leaves the speed at zero, so the
            // camera holds still during the slide-out.
            if(stage_transition_dir == DIR.LEFT)
            {
                stage_transition_speed.x = -1;
            }
            else if (stage_transition_dir == DIR.RIGHT)
            {
                stage_transition_speed.x = 1;
            }
            else if (stage_transition_dir == DIR.UP)
            {
                stage_transition_speed.y = 1;
            }
            else if (stage_transition_dir == DIR.DOWN)
            {
                stage_transition_speed.y = -1;
            }
            get_next_stage = false;
            to_next_stage = false;

            UIMgr.Instance.gameUI.Hide();
            UIMgr.Instance.potionTipMgr.HideAll();
            UIMgr.Instance.tipBoxMgr.HideAll();

            //血量警示
            UIMgr.Instance.bloodEdg.Hide();

            UIMgr.Instance.tipBoxMgr.HideAll();
            this.camEffectCtrl.FadeOutCamera(0.5f);
        }

        /// <summary>
        /// In the first phase the camera slides for transition_half seconds, then calls
        /// beginStageChange once and parks at x 30, y 50, keeping z. It waits there until
        /// beginToNextStage sets to_next_stage. In the second phase it chases the first hero at up
        /// to 60 units per second.
        /// </summary>
        private void UpdateStageTransition()      //更新画面切换
        {
            stage_transition_timer += Time.deltaTime;
            if (!to_next_stage)
            {
                if(this.stage_transition_timer < this.transition_half)
                {
                    this.transform.Translate(this.stage_transition_speed * Time.deltaTime * (20 / this.transition_half));
                } else
                {
                    if (!this.get_next_stage)
                    {
                        get_next_stage = true;
                        ddSystem.stageCtrl.beginStageChange();

                        // Only x and y are overwritten, so the camera keeps its depth while
                        // parked.
                        Vector3 v_pos = this.transform.position;
                        v_pos.x = 30;
                        v_pos.y = 50;
                        this.transform.position = v_pos;
                    }
                }
            } else
            {
                // The hero list is refreshed when it is missing, empty, or starts with a destroyed
                // hero. If it is still empty the camera waits for a later frame.
                if(ddSystem.heros == null || ddSystem.heros.Count <= 0 || ddSystem.heros[0] == null)
                {
                    ddSystem.RefreshHeroList();
                }
                if(ddSystem.heros.Count <= 0)
                {
                    return;
                }
                Hero hero = ddSystem.heros[0];
                Vector2 target_pos = hero.transform.position;
                target_pos.y = target_pos.y + 1.5f;
                if (target_pos.y < cam_min_y)
                {
                    target_pos.y = cam_min_y;
                }
                if (target_pos.x < cam_min_x)
                {
                    target_pos.x = cam_min_x;
                }
                else if (target_pos.x > cam_max_x)
                {
                    target_pos.x = cam_max_x;
                }

                float dis = Vector2.Distance(target_pos, transform.position);
                // The chase ends within 0.1 units, or as soon as the camera has passed the target
                // along the slide direction. For example, when sliding RIGHT, a target x smaller
                // than the camera's x means the camera has already passed it. Clearing
                // stage_transition lets Update resume following on the next frame.
                if (dis < 0.1f || (stage_transition_dir == DIR.LEFT && target_pos.x > transform.position.x) 
                    || (stage_transition_dir == DIR.RIGHT && target_pos.x < transform.position.x) 
                    || (stage_transition_dir == DIR.UP && target_pos.y < transform.position.y)
                    || (stage_transition_dir == DIR.DOWN && target_pos.y > transform.position.y))
                {
                    to_next_stage = false;
                    stage_transition = false;
                } else
                {
                    Vector2 vv = target_pos - new Vector2(this.transform.position.x, this.transform.position.y);
                    vv = vv.normalized;
                    if (dis < this.cam_speedup_dis)
                    {
                        // deltaT is capped at 0.05, so a long frame after loading moves the camera
                        // at most 60 * 0.05 = 3 units.
                        float real_cam_move_speed = 60 * (dis / this.cam_speedup_dis);
                        float deltaT = Time.deltaTime;
                        if (deltaT > 0.05f)
                        {
                            deltaT = 0.05f;
                        }
                        this.transform.Translate(vv * deltaT * real_cam_move_speed);
                    }
                    else
                    {
                        float deltaT = Time.deltaTime;
                        if (deltaT > 0.05f)
                        {
                            deltaT = 0.05f;
                        }
                        this.transform.Translate(vv * deltaT * 60);
                    }
                }
            }
        }

        /// <summary>
        /// Places the camera beside the new stage's first hero and starts the slide-in. The slide
        /// direction is the reverse of the current stage's exit: the last activated stage way, or
        /// the entry way if none was activated. An exit to the left slides in RIGHT; an exit up
        /// slides in DOWN; an exit down slides in UP.
        /// </summary>
        public void beginToNextStage()
        {
            stage_transition = true;
            to_next_stage = true;

            //当前stage场景的出口方向
            DIR exit_dir = DIR.LEFT;
            if(ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay == null)
            {
                exit_dir = ddSystem.stageCtrl.cur_stage.entry_way.inputToMove;
            } else
            {
                exit_dir = ddSystem.stageCtrl.cur_stage.lasted_activated_stageWay.inputToMove;
            }

            if (exit_dir == DIR.LEFT)
            {
                this.stage_transition_dir = DIR.RIGHT;
            }
            else if (exit_dir == DIR.UP)
            {
                this.stage_transition_dir = DIR.DOWN;
            }
            else if (exit_dir == DIR.DOWN)
            {
                this.stage_transition_dir = DIR.UP;
            }

            //切换场景后镜头的偏移坐标
            Vector3 offset_pos = Vector3.zero;

            // The camera starts 15 units horizontally, or 10 vertically, on the side it slides in
            // from. For example, sliding RIGHT with the hero at x 4 starts the camera at x -11.
            if (stage_transition_dir == DIR.LEFT)
            {
                offset_pos.x = 15;
            }
            else if(stage_transition_dir == DIR.RIGHT)
            {
                offset_pos.x = -15;
            }else if(stage_transition_dir == DIR.UP)
            {
                offset_pos.y = -10;
            }else if(stage_transition_dir == DIR.DOWN)
            {
                offset_pos.y = 10;
            }

            Vector3 cam_pos = this.transform.localPosition;
            if (ddSystem.heros == null || ddSystem.heros.Count <= 0 || ddSystem.heros[0] == null)
            {
                ddSystem.RefreshHeroList();
            }

            if (ddSystem.heros.Count > 0)
            {
                Hero hero = ddSystem.heros[0];
                cam_pos = offset_pos + hero.transform.localPosition;
                cam_pos.y = cam_pos.y + 1.5f;
                // Forces z to -10, because the hero's own z was added into cam_pos above.
                cam_pos.z = -10;
            }
            

            // Each bound is skipped on the side the camera enters from, so the starting offset is
            // not clamped away before the slide-in.
            if(stage_transition_dir != DIR.UP && cam_pos.y < cam_min_y)
            {
                cam_pos.y = cam_min_y;
            }
            if(stage_transition_dir != DIR.RIGHT && cam_pos.x < cam_min_x)
            {
                cam_pos.x = cam_min_x;
            }
            if (stage_transition_dir != DIR.LEFT && cam_pos.x > cam_max_x)
            {
                cam_pos.x = cam_max_x;
            }


            this.transform.localPosition = cam_pos;

            // The game UI and blood edge come back only when the active scene's name does not
            // contain "chapter".
            string sceneName = SceneManager.GetActiveScene().name;
            if (!sceneName.Contains("chapter"))
            {
                UIMgr.Instance.gameUI.Show();
                UIMgr.Instance.bloodEdg.Show();
            }

            if (this.camEffectCtrl != null)
            {
                this.camEffectCtrl.FadeInCamera(0.8f);
            }
        }

        /// <summary>
        /// Overrides following and transitions in Update. It moves at move_speed units per second
        /// along move_dir for move_time seconds, or until StopCamAct is called. For example, speed
        /// 4 for 2 s covers about 8 units.
        /// </summary>
        public void beginCamAct(DIR move_dir, float move_speed, float move_time)
        {
            this.isCamAct = true;
            this.camAct_move_dir = move_dir;
            this.camAct_move_speed = move_speed;
            this.camAct_move_timer = move_time;
        }

        public void StopCamAct()
        {
            this.isCamAct = false;
        }

        private void UpdateCamAct()
        {
            if (!this.isCamAct) return;

            Vector3 cam_pos = this.transform.localPosition;
            if (this.camAct_move_dir == DIR.LEFT)
            {
                cam_pos.x -= this.camAct_move_speed * Time.deltaTime;
            }
            else if (camAct_move_dir == DIR.RIGHT)
            {
                cam_pos.x += this.camAct_move_speed * Time.deltaTime;
            }
            else if (camAct_move_dir == DIR.UP)
            {
                cam_pos.y += this.camAct_move_speed * Time.deltaTime;
            }
            else if (camAct_move_dir == DIR.DOWN)
            {
                cam_pos.y -= this.camAct_move_speed * Time.deltaTime;
            }
            this.transform.localPosition = cam_pos;

            camAct_move_timer -= Time.deltaTime;
            // The move stops on the frame where the timer goes negative. The movement for that
            // frame has already been applied.
            if (camAct_move_timer < 0)
            {
                this.isCamAct = false;
            }
        }

        //震动
        [DoNotRename]
        public void Shake()
        {
            // Fetches the effect component if it is not yet cached, so shaking works even when
            // called before Start has run.
            if (camEffectCtrl == null)
                camEffectCtrl = this.GetComponent<CameraEffectCtrl>();
            // Fixed shake of 0.15 time and 0.1 amount, matching the argument order of the
            // two-parameter overload. SoftShake uses 0.12 and 0.05.
            camEffectCtrl.shakeCam(0.15f, 0.1f);
        }

        public void SoftShake()
        {
            if (camEffectCtrl == null)
                camEffectCtrl = this.GetComponent<CameraEffectCtrl>();
            camEffectCtrl.shakeCam(0.12f, 0.05f);
        }

        public void Shake(float shakeTime, float amount)
        {
            if (camEffectCtrl == null)
                camEffectCtrl = this.GetComponent<CameraEffectCtrl>();
            camEffectCtrl.shakeCam(shakeTime, amount);
        }

        //模糊景深
        public void blurCamera(bool isBlur)
        {
            camEffectCtrl.blurCamera(isBlur);
        }

        //运动模糊
        public void blurMotionCamera(float blurMotion_time)
        {
            // Same fallback lookup as Shake, so this also works before Start has cached the
            // component.
            if (camEffectCtrl == null)
                camEffectCtrl = this.GetComponent<CameraEffectCtrl>();
            camEffectCtrl.blurMotionCamera(blurMotion_time);
        }

        //HDR模糊
        public void blurTiltShiftHdr(float blurTiltShiftHdr_time)
        {
            camEffectCtrl.blurTiltShiftHdr(blurTiltShiftHdr_time);
        }
    }
}
