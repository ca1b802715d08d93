/*
 * Ramps each registered Animator's speed from a start speed to an end speed over a duration, along
 * a chosen easing curve. ctrlAnimatorSpeed stores each request in a pooled bean, and Update
 * advances every timer and writes the eased speed. A bean whose time is up or whose animator was
 * destroyed is marked reusable rather than removed. The list is only created in Start.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex {
    public class AnimatorCtrlSystem : MonoBehaviour {
        public class AnimSpeedBean {
            public bool can_reuse;
            public Animator animator;
            public float duration;
            public float initSpeed;
            public float endSpeed;
            public CalculateMethod calculateMethod;
            public float timer;
        }

        private List<AnimSpeedBean> animSpeedBean_list;

        // Use this for initialization
        void Start() {
            animSpeedBean_list = new List<AnimSpeedBean>();
        }

        // Update is called once per frame
        void Update() {
            if (animSpeedBean_list.Count != 0) {
                UpdateAnimatorSpeed();
            }
            // Beans are only recycled, never removed, so the count here is the peak number of
            // animators ramped at once.
            if (animSpeedBean_list.Count >= 100) {
                Debug.LogError("AnimatorCtrlSystem  bean_list has too much bean. May be some bug!");
            }
        }
        public void ctrlAnimatorSpeed(Animator animator, float duration, float initSpeed, float endSpeed, CalculateMethod method = CalculateMethod.One_Minus_Cos_0_0x5pi) {
            for (int i = 0; i < animSpeedBean_list.Count; i++) {
                AnimSpeedBean temp = animSpeedBean_list[i];
                // An animator that is already being ramped is ignored, so a second request can't
                // restart or change its ramp until the first one ends.
                if (temp.animator == animator) { // if add twice, not allow!
                    return;
                }
            }
            AnimSpeedBean bean = null;
            // The loop doesn't break, so it takes the last reusable bean rather than the first.
            for (int i = 0; i < animSpeedBean_list.Count; i++) {
                AnimSpeedBean temp = animSpeedBean_list[i];
                if (temp.can_reuse) {
                    bean = temp;
                }
            }
            if (bean == null) {
                bean = new AnimSpeedBean();
                animSpeedBean_list.Add(bean);
            }
            bean.can_reuse = false;
            bean.timer = 0;
            bean.animator = animator;
            bean.duration = duration;
            bean.initSpeed = initSpeed;
            bean.endSpeed = endSpeed;
            bean.calculateMethod = method;
        }
        private void UpdateAnimatorSpeed() {
            AnimSpeedBean reuse_bean = null;
            for (int i = 0; i < animSpeedBean_list.Count; i++) {
                AnimSpeedBean bean = animSpeedBean_list[i];
                if (bean.can_reuse) {
                    continue;
                }
                if (bean.animator == null) {
                    reuse_bean = bean;
                    continue;
                }
                bean.timer += Time.deltaTime;
                if (bean.timer >= bean.duration) {
                    reuse_bean = bean;

                    // On the frame the timer passes duration, the speed snaps exactly to endSpeed.
                    bean.animator.speed = bean.endSpeed;

                    continue;
                }
                float cal_x = bean.timer / bean.duration;
                if (bean.calculateMethod == CalculateMethod.One_Minus_Cos_0_0x5pi) {
                    // This curve eases in. With initSpeed 1, endSpeed 0 and cal_x 0.5, 1 -
                    // cos(π/4) ≈ 0.293, which gives a speed of ≈ 0.707.
                    float anim_speed = (bean.endSpeed - bean.initSpeed) * (1 - Mathf.Cos(Mathf.PI / 2 * cal_x)) + bean.initSpeed;
                    bean.animator.speed = anim_speed;
                } else if (bean.calculateMethod == CalculateMethod.Late_Climb) {
                    float anim_speed = 0;
                    // This curve holds initSpeed for the first half, then runs the same curve over
                    // the second half remapped to 0..1, so cal_x 0.75 becomes 0.5.
                    if (cal_x < 0.5f) {
                        anim_speed = bean.initSpeed;
                    } else {
                        anim_speed = (bean.endSpeed - bean.initSpeed) * (1 - Mathf.Cos(Mathf.PI / 2 * (cal_x - 0.5f) / 0.5f)) + bean.initSpeed;
                    }
                    bean.animator.speed = anim_speed;

                } else {
                    Debug.LogError("no implementation for CalculateMethod : " + bean.calculateMethod);
                }
            }
            // Only the last bean freed in this pass is marked reusable. Any other finished bean is
            // met again next frame, gets endSpeed again and is freed then.
            if (reuse_bean != null) {
                reuse_bean.can_reuse = true;
                reuse_bean.animator = null;
            }
        }

    }
}
