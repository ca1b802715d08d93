/*
 * Drives a two-phase potion. Drinking starts a coroutine that first inspires the owner: it raises
 * animation and move speed, adds white HP and scales the cooldown factor. After take_effect_time
 * seconds the coroutine switches to a weakened phase with lower speed. Each phase applies its
 * changes in a start method and a matching stop method undoes the same amounts, guarded by the
 * isInspired and isWeak flags so each undo runs at most once per start. Update undoes either phase
 * if the owner dies, and StopEffect ends the weakened phase when the potion stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class Adrenaline : Potion
    {
        public float speedAdd_factor = 1.25f;              //速度增加范围
        public float speedDown_factor = 0.8f;              //速度降低范围
        public float cd_speed = 2;                     //cd时间倍速:cd减少为原来的1/2
        public GameObject inspire_effect_prefab;       //兴奋效果预设
        public int white_hp_percent = 10;              //白血百分比
        public int take_effect_time = 35;              //持续效果回合数
        public int weak_time = 10;                     //持续虚弱回合数
        public GameObject weak_effect_prefab;          //虚弱效果预设
        public string weak_effect_name;                //虚弱效果名称

        /// <summary>
        /// Flags set by Inspire and Weak and cleared by their stop methods. They keep each stop
        /// method from reversing bonuses that were never applied or were already removed.
        /// </summary>
        private bool isInspired;
        private bool isWeak;

        protected override void Update()
        {
            base.Update();
            if (owner == null) return;
            if (isInspired && !owner.IsAlive)
            {
                StopInspire();
            }

            if (isWeak && !owner.IsAlive)
            {
                StopWeak();
            }
        }

        #region DrinkPotion
        /// <summary>
        /// 喝药
        /// </summary>
        protected override void DrinkPotion(int seed)
        {
            // The duration covers both phases, for example 35 + 10 = 45 with the defaults. It is
            // assigned before base.DrinkPotion, so the base already sees the combined value.
            duration = take_effect_time + weak_time;
            base.DrinkPotion(seed);
            StartCoroutine(UserTimer());
        }

        private IEnumerator UserTimer()
        {
            Inspire();
            // WaitForSeconds counts take_effect_time in seconds, and the weakened phase begins
            // once that time has passed.
            yield return new WaitForSeconds(take_effect_time);
            Weak();
        }

        private void Inspire()
        {
            isInspired = true;
            isWeak = false;

            // Animation speed changes only on the owner's client, while move speed changes on
            // every client. Both are undone exactly in StopInspire: the animation is multiplied by
            // 1.25 here and by 1/1.25 = 0.8 there, and move speed gains 0.25 here and loses 0.25
            // there.
            if (owner.IsOwner) owner.multiplyAnimSpeedFactor(speedAdd_factor);
            owner.moveSpeed_factor += speedAdd_factor - 1;

            // With the default 10 percent, a maxHp of 200 adds 20 white HP.
            int whiteAdd = Mathf.CeilToInt(white_hp_percent * owner.propertiesInspector.maxHp / 100);
            owner.propertiesInspector.WhiteHp += whiteAdd;
            // With cd_speed 2 the factor doubles here, and StopInspire halves it again.
            owner.CDTimeFactor *= cd_speed;

            if (inspire_effect_prefab != null)
            {
                GameObject effect_obj = Object.Instantiate<GameObject>(inspire_effect_prefab);
                // The clone is renamed to the prefab's name so that StopInspire can find it under
                // owner.tip with Find.
                effect_obj.transform.name = inspire_effect_prefab.transform.name;
                effect_obj.transform.parent = owner.tip;
                effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.3f);
                effect_obj.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
                effect_obj.transform.localRotation = inspire_effect_prefab.transform.localRotation;
            }
            
        }

        private void StopInspire()
        {
            if (!isInspired) return;
            isInspired = false;
            if (owner.IsOwner) owner.multiplyAnimSpeedFactor(1 / speedAdd_factor);
            owner.moveSpeed_factor -= speedAdd_factor - 1; 
            owner.CDTimeFactor /= cd_speed;
            if (inspire_effect_prefab != null)
            {
                Transform inspire_effect = owner.tip.Find(inspire_effect_prefab.transform.name);
                if (inspire_effect != null) Object.Destroy(inspire_effect.gameObject);
            }
        }

        private void Weak()
        {
            // The inspiration bonuses are removed first, so the two phases never stack.
            StopInspire();

            isWeak = true;
            // From here on, effectName names the weakness effect for the rest of the potion.
            effectName = weak_effect_name;
            if (owner.IsOwner) owner.multiplyAnimSpeedFactor(speedDown_factor);
            // A speedDown_factor of 0.8 lowers move speed by 0.2, and StopWeak adds it back.
            owner.moveSpeed_factor += speedDown_factor  - 1;
            
            if (weak_effect_prefab != null)
            {
                GameObject effect_obj = Object.Instantiate<GameObject>(weak_effect_prefab);
                // Renamed for the same reason as the inspire effect, so that StopWeak can find it
                // by name.
                effect_obj.transform.name = weak_effect_prefab.transform.name;
                effect_obj.transform.parent = owner.tip;
                effect_obj.transform.localPosition = new Vector3(0, 0.3f, -0.3f);
                effect_obj.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
                effect_obj.transform.localRotation = weak_effect_prefab.transform.localRotation;
            }
        }

        private void StopWeak()
        {
            if (!isWeak) return;
            isWeak = false;
            if (owner.IsOwner) owner.multiplyAnimSpeedFactor(1 / speedDown_factor);
            owner.moveSpeed_factor -= speedDown_factor - 1;
            
            if (weak_effect_prefab != null)
            {
                Transform weak_effect = owner.tip.Find(weak_effect_prefab.transform.name);
                if (weak_effect != null) Object.Destroy(weak_effect.gameObject);
            }
        }
        #endregion

        #region TakeEffect
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            ShowEffect();
        }


        protected override void StopEffect()
        {
            // Only the weakened phase is ended here. The guard in StopWeak turns the call into a
            // no-op if weakness never began.
            if (!IsUsing) return;
            base.StopEffect();
            StopWeak();
        }
        #endregion
    }
}
