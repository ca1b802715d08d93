/*
 * Animates one reel of a slot machine: a few sprite renderers scroll through a looping sprite list
 * and stop on a requested index. Roll sets the target and restarts a state machine that Update
 * advances each frame: speed up, roll at full speed, step back to the target, then make one more
 * slow full turn. Each step moves the visible sprites down by one item in MoveItem. SetSprite then
 * shifts the sprite assignment by one and snaps the renderers back to their rest positions. When
 * the reel stops, it calls RollingEnd on the OneArmBandit two levels up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class RollingBar : MonoBehaviour
    {
        /// <summary>
        /// The looping list of reel symbols; indices passed to Roll refer to this list.
        /// </summary>
        public List<Sprite> item_sprite_list;
        /// <summary>
        /// Renderers for the visible slots. MoveItem reads three rest positions, so at least three
        /// are needed, and both lists must be non-empty for the index helpers.
        /// </summary>
        public List<SpriteRenderer> obj_list;
        /// <summary>
        /// Rest local positions recorded in Start, one per slot, used to reset the renderers after
        /// every step.
        /// </summary>
        private List<Vector3> obj_pos;
        /// <summary>
        /// Index of the sprite drawn at rest position 1. Each completed step decrements it with
        /// wrap-around.
        /// </summary>
        private int current_item_index;
        private int item_count;
        /// <summary>
        /// This is never assigned in this class, so it stays 0 and SetSprite starts filling from
        /// the last renderer.
        /// </summary>
        private int current_obj_index;              // 指向第一个
        private int obj_count;
        private float speedUpTimer;                 //加速timer
        private float rollTimer;                    //转动timer；
        float itemMoveTimer = 0f;
        /// <summary>
        /// Seconds that one step of one itemSize takes; a smaller value scrolls faster.
        /// </summary>
        float itemMoveTime = 0f;
        bool isRolling = false;
        private float speedUpTime = 0.5f;          //加速时间
        private float rollTime = 2f;                //加速后，旋转的时间,当达到此时间后，进入减速状态，停止在targetIndex
        private float baseItemMoveTime = 0.02f;    //item移动的基准时间，数值越小，下落的速度越快
        public float itemSize = 0.24f;              //item的状态，item大小为(0.24，0.24)

        private float speedDownTime = 2f;          //减速时间
        private int targetIndex;                    //目标index
        /// <summary>
        /// Steps still needed in the Adjust phase to bring current_item_index down to targetIndex.
        /// </summary>
        private int adjustNum;                      //矫正的数量
        private float speedDownTimer;               //减速状态的timer
        private float speedDownMoveTime = 0.4f;    //当item的减百状态时，用此进行数值同步
        /// <summary>
        /// Steps left in the slow-down phase. Roll sets it to item_count, so slowing down always
        /// covers one full turn and ends on the index it began on.
        /// </summary>
        private int speedDownLeftNum;               //减速时，需要转动至目标index前的数量
        private float shakingTimer;                 //动画timer
        private const int MaxShakingTime = 3;       //抖动的动画次数，设置为3次
        private float shakingTime = 0.2f;           //动画维持的时间
        private int shakingTimes;                   //当前是第几次动画
        private float shakingOffsetY = 0.03f;       //抖动的偏移值
        private int shakingDir = 1;                 //抖动的方向，1向上，-1向下
        private OneArmBandit oneArmBandit;
        private RollType type;

        /// <summary>
        /// 转动条的类型
        /// </summary>
        private enum RollType
        {
            /// <summary>
            /// 加速过程
            /// </summary>
            SpeedUp,
            /// <summary>
            /// 匀速转动过程
            /// </summary>
            Rolling,
            /// <summary>
            /// 矫正过程
            /// </summary>
            Adjust,
            /// <summary>
            /// 减速过程
            /// </summary>
            SpeedDown,
            /// <summary>
            /// 惯性转动过程
            /// </summary>
            Inertia,
            /// <summary>
            /// 无
            /// </summary>
            None,
        }

        private void Start()
        {
            item_count = item_sprite_list.Count;
            obj_count = obj_list.Count;
            obj_pos = new List<Vector3>();
            for (int i = 0; i < obj_count; i++)
            {
                obj_pos.Add(obj_list[i].transform.localPosition);
            }
            // The OneArmBandit must be on the grandparent. If it is missing, GetComponent gives
            // null and the call in the Inertia case cannot succeed.
            oneArmBandit = transform.parent.parent.GetComponent<OneArmBandit>();

            // 先设置sprite
            SetSprite();
        }


        private void Update()
        {
            if (isRolling)
            {
                RollPicture(Time.deltaTime);
            }
        }

        /// <summary>
        /// 转动
        /// </summary>
        /// <param name="index">结束时第一个的index</param>
        public void Roll(int index)
        {
            // Restarts from SpeedUp even if a roll is under way. current_item_index is kept, so
            // the reel continues from where it last stopped.
            targetIndex = index;
            isRolling = true;
            speedDownLeftNum = item_count;
            speedUpTimer = 0f;
            rollTimer = 0f;
            itemMoveTimer = 0f;
            speedDownTimer = 0f;
            // Only the first frame uses 2.5; the speed-up formula replaces it in that same frame.
            itemMoveTime = 2.5f;
            type = RollType.SpeedUp;
        }

        /// <summary>
        /// 旋转图片
        /// </summary>
        private void RollPicture(float deltaTime)
        {
            switch (type)
            {
                case RollType.SpeedUp:        //加速过程
                case RollType.Rolling:        //匀速转动过程、
                    // SpeedUp and Rolling share one timer and one case. type is not switched to
                    // Rolling here, so the two phases are told apart by speedUpTimer alone.
                    speedUpTimer += deltaTime;
                    itemMoveTimer += deltaTime;
                    MoveItem();
                    if (itemMoveTimer >= itemMoveTime)
                    {
                        itemMoveTimer = 0f;
                        current_item_index = PreIndex(current_item_index, item_count);
                        SetSprite();
                    }
                    if (speedUpTimer < speedUpTime)
                    {
                        // Ramps from 1.02 s per step toward baseItemMoveTime. At speedUpTimer 0.25
                        // it is cos(pi/4)+0.02, about 0.727 s. After speedUpTime, the last
                        // computed value stays in place.
                        itemMoveTime = Mathf.Cos((speedUpTimer / speedUpTime) * Mathf.PI / 2.0f) * 1f + baseItemMoveTime;
                    }
                    else
                    {
                        rollTimer += deltaTime;
                        if (rollTimer >= rollTime)
                        {
                            type = RollType.Adjust;
                            // Counts backward steps from current to target, because every step
                            // decrements the index. With 9 items, current 7 and target 3 give 4.
                            // Current 2 and target 5 wrap through 1, 0, 8, 7, 6, 5, which is 6
                            // steps.
                            if (current_item_index >= targetIndex)
                            {
                                adjustNum = current_item_index - targetIndex;
                            }
                            else
                            {
                                adjustNum = item_count - targetIndex + current_item_index;
                            }
                            // Already on the target, so the Adjust phase is skipped.
                            if (adjustNum == 0)
                            {
                                type = RollType.SpeedDown;
                            }
                        }
                    }
                    break;
                case RollType.Adjust:        //矫正过程
                    // Adjust leaves itemMoveTime unchanged, so the correction runs at full rolling
                    // speed.
                    itemMoveTimer += deltaTime;
                    MoveItem();
                    if (itemMoveTimer >= itemMoveTime)
                    {
                        itemMoveTimer = 0f;
                        current_item_index = PreIndex(current_item_index, item_count);
                        adjustNum--;
                        // After adjustNum steps, current_item_index equals targetIndex.
                        if (adjustNum <= 0)
                        {
                            type = RollType.SpeedDown;
                        }
                        SetSprite();
                    }
                    break;
                case RollType.SpeedDown:        //减速过程
                    itemMoveTimer += deltaTime;
                    speedDownTimer += deltaTime;
                    MoveItem();
                    if (itemMoveTimer >= itemMoveTime)
                    {
                        itemMoveTimer = 0f;
                        current_item_index = PreIndex(current_item_index, item_count);
                        speedDownLeftNum--;
                        SetSprite();
                        if (speedDownLeftNum <= 0)
                        {
                            type = RollType.Inertia;
                        }
                    }
                    if (speedDownTimer < speedDownTime)
                    {
                        // Slows from baseItemMoveTime to 0.42 s per step over speedDownTime.
                        // Halfway through (1 s) it is sin(pi/4)*0.4+0.02, about 0.303 s. Past 2 s,
                        // the last value holds until the turn finishes.
                        itemMoveTime = Mathf.Sin((speedDownTimer / speedDownTime) * Mathf.PI / 2f) * speedDownMoveTime + baseItemMoveTime;
                    }
                    break;
                case RollType.Inertia:    //惯性停止过程
                    // Reached one frame after the last slow-down step. The layout from the final
                    // SetSprite stays, with targetIndex at rest position 1.
                    isRolling = false;

                    // Each reel calls this once per roll, and the machine counts the calls.
                    oneArmBandit.RollingEnd();
                    break;
            }
        }

        /// <summary>
        /// 惯性停止
        /// </summary>
        private void ShakingInertia(float deltaTime)
        {
            shakingTimer += deltaTime;
            if (shakingTimer >= shakingTime)
            {
                shakingTimer = 0f;
                shakingTimes++;
                shakingDir *= -1;
                shakingOffsetY /= 2f;
            }
            float offsetY = shakingDir * Mathf.Sin((shakingTimer / shakingTime) * Mathf.PI / 2) * shakingOffsetY;

            Vector3 pos = obj_pos[0];
            pos.y -= offsetY;
            obj_list[PreIndex(current_obj_index, obj_count)].transform.localPosition = pos;
            pos = obj_pos[1];
            pos.y -= offsetY;
            obj_list[current_obj_index].transform.localPosition = pos;
            pos = obj_pos[2];
            pos.y -= offsetY;
            obj_list[NextIndex(current_obj_index, obj_count)].transform.localPosition = pos;

            if (shakingTimes >= MaxShakingTime)
            {
                isRolling = false;
                oneArmBandit.RollingEnd();
            }
        }

        /// <summary>
        /// 设置当前显示的Sprite
        /// </summary>
        private void SetSprite()
        {
            // Lays out consecutive sprites around current_item_index. With 3 renderers, 9 sprites,
            // current_obj_index 0 and current_item_index 4: renderer 2 gets sprite 3 at rest
            // position 0, renderer 0 gets sprite 4 at position 1, and renderer 1 gets sprite 5 at
            // position 2.
            int obj_index = PreIndex(current_obj_index, obj_count);
            int item_index = PreIndex(current_item_index, item_count);
            for (int i = 0; i < obj_count; i++)
            {
                obj_list[obj_index].sprite = item_sprite_list[item_index];
                obj_list[obj_index].transform.localPosition = obj_pos[i];
                obj_index = NextIndex(obj_index, obj_count);
                item_index = NextIndex(item_index, item_count);
            }
        }

        /// <summary>
        /// 移动第一个物品
        /// </summary>
        private void MoveItem()
        {
            // Clamping makes the final offset exactly itemSize. After SetSprite resets the
            // positions, each sprite sits where its predecessor had moved to, provided the rest
            // positions are one itemSize apart with position 0 on top.
            if (itemMoveTimer >= itemMoveTime)
            {
                itemMoveTimer = itemMoveTime;
            }
            // The offset is eased by a sine of the step fraction: halfway through a step it is
            // sin(pi/4)*0.24, about 0.17.
            float offsetY = Mathf.Sin((itemMoveTimer / itemMoveTime) * Mathf.PI / 2) * itemSize;
            Vector3 pos = obj_pos[0];
            pos.y -= offsetY;
            // Only three renderers move, so with more than three, the extra ones stay put during a
            // step.
            obj_list[PreIndex(current_obj_index, obj_count)].transform.localPosition = pos;
            pos = obj_pos[1];
            pos.y -= offsetY;
            obj_list[current_obj_index].transform.localPosition = pos;
            pos = obj_pos[2];
            pos.y -= offsetY;
            obj_list[NextIndex(current_obj_index, obj_count)].transform.localPosition = pos;
        }


        /// <summary>
        /// 获取下一个的index
        /// </summary>
        /// <param name="index">当前的index</param>
        /// <param name="count">总的数量</param>
        /// <returns>下一个的index</returns>
        private int NextIndex(int index, int count)
        {
            // A count of 0 makes the modulo throw.
            return (index + 1) % count;
        }

        /// <summary>
        /// 获取下下一个的index
        /// </summary>
        /// <param name="index">当前的index</param>
        /// <param name="count">总的数量</param>
        /// <returns>下下一个的index</returns>
        private int NextNextIndex(int index, int count)
        {
            return (index + 2) % count;
        }

        /// <summary>
        /// 获取上一个的index
        /// </summary>
        /// <param name="index">当前的index</param>
        /// <param name="count">总的数量</param>
        /// <returns>上一个的index</returns>
        private int PreIndex(int index, int count)
        {
            // Wraps 0 to count-1, so PreIndex(0, 9) is 8. It expects index to already lie in
            // 0..count-1.
            int preIndex = index;
            if (index == 0)
            {
                preIndex = count - 1;
            }
            else
            {
                preIndex = index - 1;
            }
            return preIndex;
        }

        /// <summary>
        /// 获取上上一个的index
        /// </summary>
        /// <param name="index">当前的index</param>
        /// <param name="count">总的数量</param>
        /// <returns>上一个的index</returns>
        private int PrePreIndex(int index, int count)
        {
            int preIndex = index;
            if (index == 0)
            {
                preIndex = count - 2;
            }
            else if (index == 1)
            {
                preIndex = count - 1;
            }
            else
            {
                preIndex = index - 2;
            }
            return preIndex;
        }
    }
}
