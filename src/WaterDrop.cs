/*
 * Hides itself unless breakEntity is set. Once that entity reports IsBreak, it jumps to the
 * entity's position a single time and, after two seconds plus a wait tied to its animation, turns
 * on its child named water.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Solvenex {
    public class WaterDrop:MonoBehaviour {
        public BreakableEntity breakEntity;

        private bool isResetPos = false;

        private void Start() {
            if (breakEntity==null) {
                gameObject.SetActive(false);
            }
        }
        void Update() {
            if (breakEntity== null) {
                return;
            }

            if (!isResetPos&&breakEntity.IsBreak) {
                ResetPos();
            }            
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        private void ResetPos() {
            // isResetPos makes this run only once per object.
            isResetPos = true;
            transform.position = breakEntity.transform.position;

            StartCoroutine(DelayShowWater());
        }

        private IEnumerator DelayShowWater() {
            yield return new WaitForSeconds(2f);

            Animator anim = transform.transform.GetComponent<Animator>();
            float anim_normal_time = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
            // Only the fractional phase f of the current state matters, and the wait reaches phase
            // 0.5: f = 0.8 gives 1.5 - 0.8 = 0.7, and f = 0.2 gives 0.3. The wait is in seconds,
            // so it lands on that phase only for a one-second state at normal speed.
            anim_normal_time = anim_normal_time - Mathf.FloorToInt(anim_normal_time);
            if (anim_normal_time > 0.5f)
                anim_normal_time = 1f - anim_normal_time + 0.5f;
            else
                anim_normal_time = 0.5f - anim_normal_time;

            yield return new WaitForSeconds(anim_normal_time);

            Transform water = transform.transform.Find("water");
            water.gameObject.SetActive(true);

        }
    }
}
