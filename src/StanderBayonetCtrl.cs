/*
 * Thrusts bayonets in three waves ahead of the owner, widening from one spike to two to three.
 * InitExtraObj computes atk_damage and starts the coroutine, which captures the owner's position
 * and facing once. Each bayonet is a separate instance parented to the stage's temporary layer and
 * given the owner's id, damage, hard value 25 and the soulGate animation. The waves are 0.3
 * seconds apart, and after the last wait the coroutine sets destroy_timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // class StanderBayonetCtrl
    //

    public class StanderBayonetCtrl : ExtraObjInNet
    {
        public GameObject bayonet_prefab;

        /// <summary>
        /// Multiplier on the owner's attack, used both for atk_damage and for each bayonet's
        /// damage.
        /// </summary>
        public float atk_damage_factor;

        private bool isOver;

        private int atk_damage;

        private List<Vector3> bayonet_pos_list;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            if (owner_net != null)
            {
                HeroBase petrolerFather = owner_net.GetComponent<HeroBase>();

                if (petrolerFather != null)
                {
                    // Attack 40 with a factor of 0.75 gives 30; an owner without HeroBase leaves
                    // atk_damage at 0.
                    atk_damage = (int)(petrolerFather.propertiesInspector.attack * atk_damage_factor);
                }
            }
            else
            {
                // Without an owner this falls back to a base attack of 30, and the coroutine uses
                // the same fallback.
                atk_damage = (int)(((float)30) * atk_damage_factor);
            }

            StartCoroutine(Cast_Bayonet_Process());
        }

        protected override void Update()
        {
            base.Update();

            if (!IsInitOver)
            {
                return;
            }

            if (isOver)
            {
                return;
            }
        }

        //逐波生成刺刀效果
        private IEnumerator Cast_Bayonet_Process()
        {
            // Position and facing are read once, so later waves keep their layout even if the
            // owner moves; without OwnerHero the facing comes from this object.
            Vector3 playerPos = owner_net != null ? owner_net.transform.position : transform.position;
            int dir = owner_net != null && OwnerHero != null ? OwnerHero.getDir() : getDir();

            // Uses the owner's Hero component when there is an owner, else a base attack of 30;
            // damage is (int)(attack * atk_damage_factor), for example 20 * 1.5 = 30.
            int damage = owner_net != null ? owner_net.GetComponent<Hero>().propertiesInspector.attack : 30;

            GameObject output = Instantiate(bayonet_prefab);
            ExtraObjInNet newExtraObj = output.GetComponent<ExtraObjInNet>();
            // Each bayonet is bound to the owner by net id through MsgSetupOwner right after it is
            // instantiated.
            newExtraObj.MsgSetupOwner(ownerNetId);

            DamageInfo output_damage_info;
            Animator animator;

            output.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            // Only x is scaled by dir; with the owner at (0, 0) and dir -1 the first bayonet
            // stands at (-1, 0).
            output.transform.position = playerPos + new Vector3(dir * 1f, 0f, 0f);

            output.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            output_damage_info = output.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // This value is computed in the coroutine from the owner's Hero attack rather than
            // taken from atk_damage, and it is truncated; every bayonet gets the same value.
            output_damage_info.damage = (int)(damage * atk_damage_factor);
            output_damage_info.hard_value = 25;

            animator = output.transform.GetComponent<Animator>();
            animator.Play("Skill_soulGate");

            // The second wave follows 0.3 seconds after the first; its two bayonets spawn in the
            // same frame.
            yield return new WaitForSeconds(0.3f);


            output = Instantiate(bayonet_prefab);
            newExtraObj = output.GetComponent<ExtraObjInNet>();
            newExtraObj.MsgSetupOwner(ownerNetId);

            output.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            // Second wave: two bayonets 2 units ahead at y +0.5 and -0.5; these vertical offsets
            // are not mirrored by dir.
            output.transform.position = playerPos + new Vector3(dir * 2f, 0.5f, 0f);

            output.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            output_damage_info = output.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            output_damage_info.damage = (int)(damage * atk_damage_factor);
            output_damage_info.hard_value = 25;

            animator = output.transform.GetComponent<Animator>();
            animator.Play("Skill_soulGate");

            output = Instantiate(bayonet_prefab);
            newExtraObj = output.GetComponent<ExtraObjInNet>();
            newExtraObj.MsgSetupOwner(ownerNetId);

            output.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            output.transform.position = playerPos + new Vector3(dir * 2f, -0.5f, 0f);

            output.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            output_damage_info = output.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            output_damage_info.damage = (int)(damage * atk_damage_factor);
            output_damage_info.hard_value = 25;

            animator = output.transform.GetComponent<Animator>();
            animator.Play("Skill_soulGate");
            
            

            // Third wave after another 0.3 seconds.
            yield return new WaitForSeconds(0.3f);
            
            
            
            output = Instantiate(bayonet_prefab);
            newExtraObj = output.GetComponent<ExtraObjInNet>();
            newExtraObj.MsgSetupOwner(ownerNetId);

            output.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            // Third wave: three bayonets 3 units ahead at y +1, 0 and -1, completing the wedge of
            // one, two and three.
            output.transform.position = playerPos + new Vector3(dir * 3f, 1f, 0f);

            output.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            output_damage_info = output.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            output_damage_info.damage = (int)(damage * atk_damage_factor);
            output_damage_info.hard_value = 25;

            animator = output.transform.GetComponent<Animator>();
            animator.Play("Skill_soulGate");
            
            output = Instantiate(bayonet_prefab);
            newExtraObj = output.GetComponent<ExtraObjInNet>();
            newExtraObj.MsgSetupOwner(ownerNetId);

            output.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            output.transform.position = playerPos + new Vector3(dir * 3f, 0f, 0f);

            output.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            output_damage_info = output.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            output_damage_info.damage = (int)(damage * atk_damage_factor);
            output_damage_info.hard_value = 25;

            animator = output.transform.GetComponent<Animator>();
            animator.Play("Skill_soulGate");

            output = Instantiate(bayonet_prefab);
            newExtraObj = output.GetComponent<ExtraObjInNet>();
            newExtraObj.MsgSetupOwner(ownerNetId);

            output.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

            output.transform.position = playerPos + new Vector3(dir * 3f, -1f, 0f);

            output.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            output_damage_info = output.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            output_damage_info.damage = (int)(damage * atk_damage_factor);
            output_damage_info.hard_value = 25;

            animator = output.transform.GetComponent<Animator>();
            animator.Play("Skill_soulGate");

            // The final wait gives the last wave 0.3 seconds, so destroy_timer is set about 0.9
            // seconds after the coroutine starts.
            yield return new WaitForSeconds(0.3f);

            destroy_timer = 1f;
        }
    }
}
