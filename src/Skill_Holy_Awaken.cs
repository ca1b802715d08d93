/*
 * Puts a hero into a holy-awakened stance. After 0.3 seconds it waits up to 2 seconds for the idle
 * or move state. It then parents itself to the hero, swaps in a copy of the Dual_Sword_holyAwaken
 * override controller and loads that node's ActionInfo children into the hero's attack list. Each
 * frame it zeroes skill charge. It ends when the weapon instance changes or, after duration, once
 * the hero is back in idle or move. Ending restores the saved controller if the weapon is
 * unchanged, stops child particles, sets destroy_timer to 2 and reloads the attack list for the
 * weapon's category.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Holy_Awaken : ExtraObjInNet
    {
        public float duration;

        float duration_timer;
        bool isOver;

        Animator hero_animator;
        HeroBase hero;

        RuntimeAnimatorController origin_ovrd;

        int hero_weapon_instance_id;



        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            if (null != owner_net) {
                hero = owner_net.GetComponent<HeroBase> ();
                hero_animator = owner_net.GetComponent<Animator> ();


                StartCoroutine (EnterHoly ());

                // StartCoroutine runs EnterHoly only up to its first wait, so this id is already
                // stored when the coroutine later compares against it.
                hero_weapon_instance_id = hero.Weapon.GetInstanceID ();
            }
        }

        protected override void Update ()
        {
            base.Update ();
            if (isOver) {
                return;
            }
            if (hero == null) {
                return;
            }
            if (hero.Weapon == null) {
                return;
            }
            //当更换了武器的时候, 自动结束技能
            if (hero_weapon_instance_id != hero.Weapon.GetInstanceID ()) {
                isOver = true;
                StopHoly ();
                return;
            }


            if (hero.Skill != null) {
                // Zeroing charge every frame keeps the hero from building skill charge while
                // awakened.
                hero.Skill.CurChargeValue = 0;
            }
            duration_timer += Time.deltaTime;

            // Past duration, the stance ends only from idle or move, so an attack in progress
            // finishes first.
            if (duration_timer > duration) {
                var h_state_info = hero_animator.GetCurrentAnimatorStateInfo (0).fullPathHash;
                if (h_state_info == Animator.StringToHash ("Base Layer.idle")
                    || h_state_info == Animator.StringToHash ("Base Layer.move")) {
                    isOver = true;
                    StopHoly ();
                    return;
                }
            }
        }

        void StopHoly ()
        {
            // origin_ovrd stays null when EnterHoly gave up. A changed weapon also leaves the
            // current controller in place.
            if (null != origin_ovrd && hero_weapon_instance_id == hero.Weapon.GetInstanceID ()) {
                hero_animator.runtimeAnimatorController = origin_ovrd;
            }

            var ps_array = this.transform.GetComponentsInChildren<ParticleSystem> ();
            foreach (var item in ps_array) {
                item.Stop ();
            }
            destroy_timer = 2; 
            //这里要还原动作信息
            GetActionInfoBack ();
        }

        IEnumerator EnterHoly ()
        {
            yield return new WaitForSeconds (0.3f);

            float insurance_timer = 0;

            while (true) {
                var h_state_info = hero_animator.GetCurrentAnimatorStateInfo (0).fullPathHash;
                if (h_state_info == Animator.StringToHash ("Base Layer.idle")
                    || h_state_info == Animator.StringToHash ("Base Layer.move")) {
                    break;
                }
                yield return new WaitForEndOfFrame ();
                insurance_timer += Time.deltaTime;
                // After about 2 seconds outside idle and move, the else branch below marks the
                // skill over. It moves the object to (20, 100, 0) without applying the stance.
                if (insurance_timer > 2) {
                    break;
                }
            }

            if (null != hero.Weapon && hero_weapon_instance_id == hero.Weapon.GetInstanceID () && insurance_timer < 2) {
                transform.parent = hero.transform;
                var h_pos = hero.transform.position;
                h_pos.z -= 0.1f;
                transform.position = h_pos;

                origin_ovrd = hero_animator.runtimeAnimatorController;

                var ovrd_holy = ddSystem.actionMgr.transform.Find ("Dual_Sword_holyAwaken");

                var ovrd_ctrl = Instantiate (ovrd_holy.GetComponent<CategoryInfo> ().ovrdCtrl);
                hero_animator.runtimeAnimatorController = ovrd_ctrl;

                //获取动作信息
                GetActionInfoForHoly ();
            } else {
                isOver = true;
                transform.parent = null;
                transform.position = new Vector3 (20, 100, 0);
            }
          
        }

        //获取动作信息
        void GetActionInfoForHoly ()
        {
            hero.AttackInfoList.Clear ();
            var ovrd_holy = ddSystem.actionMgr.transform.Find ("Dual_Sword_holyAwaken");
            for (int i = 0; i < ovrd_holy.childCount; i++) {
                var a_kind = ovrd_holy.GetChild (i);
                hero.AttackInfoList.Add (a_kind.name, a_kind.GetComponent<ActionInfo> ());
            }
        }

        //还原动作信息
        void GetActionInfoBack ()
        {
            hero.AttackInfoList.Clear ();
            // The weapon's category name must match a child of the action manager, because the
            // result of Find is used without a check.
            var ovrd = ddSystem.actionMgr.transform.Find (hero.Weapon.category.ToString ());
            for (int i = 0; i < ovrd.childCount; i++) {
                var a_kind = ovrd.GetChild (i);
                hero.AttackInfoList.Add (a_kind.name, a_kind.GetComponent<ActionInfo> ());

            }
        }
    }
}
