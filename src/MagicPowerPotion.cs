/*
 * Gives the drinker a timed aura that shoots a magic bullet at a random nearby monster on each
 * effect tick. DrinkPotion runs the base start-up and places a tinted burst just under the owner.
 * It also parents a surround effect to the owner's noumenon and keeps it in magic_surround_obj, so
 * StopEffect can later halt its particles. TakeEffect chooses a target on the master client only
 * and sends OnEventBornBullet to all clients, so each client spawns and sets up the same bullet.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class MagicPowerPotion : Potion
    {
        public GameObject magic_bullet_prefab;
        public GameObject magic_surround_prefab;

        private GameObject magic_surround_obj;
        public Color effect_color;

        /// <summary>
        /// Base bullet damage; OnEventBornBullet adds the owner's current Attack, so with Attack 12
        /// a bullet deals 32.
        /// </summary>
        private int magic_bullet_damage = 20;

        protected override void DrinkPotion(int seed)
        {
            // Both guards return before base.DrinkPotion, so no timer starts when there is no
            // stage or no owner.
            if (ddSystem.stageCtrl.cur_stage == null)
            {
                return;
            }

            if (owner == null)
            {
                return;
            }

            base.DrinkPotion(seed);

            GameObject colorExplodeEffect_obj = ddSystem.effectsMgr.getEffectByName("colorExplodeEffect");
            if (colorExplodeEffect_obj == null)
            {
                Debug.LogError("colorExplodeEffect  is none");
                return;
            }

            colorExplodeEffect_obj.transform.parent = ddSystem.stageCtrl.cur_stage.effect_layer;
            Vector3 effect_pos = owner.transform.position;
            effect_pos.y -= 0.1f;

            colorExplodeEffect_obj.transform.position = effect_pos;
            ColorExplodeEffect ce = colorExplodeEffect_obj.GetComponent<ColorExplodeEffect>();
            ce.SetColor(effect_color);

            ///创建光环特效
            magic_surround_obj = ddSystem.effectsMgr.getEffectByName(magic_surround_prefab.name);

            magic_surround_obj.transform.parent = owner.transform.Find("noumenon");
            // Cancels the noumenon's own local x and drops by BodyHeight, the same placement
            // Potion.ShowEffect uses, but at z 0.1 instead of -0.1.
            magic_surround_obj.transform.localPosition = new Vector3(0 - owner.NoumenonTransform.localPosition.x, 0 - owner.BodyHeight, 0.1f);
        }


        [DoNotRenameAttribute]
        protected override void TakeEffect()//take effect
        {
            base.TakeEffect();

            // base.TakeEffect has already shown the tick effect; only the bullet is skipped while
            // the stage is changing.
            if (ddSystem.stageCtrl.IsStageChanging == true)
            {
                return;
            }
            if (PhotonNetwork.isMasterClient)
            {
                Transform targetMonster = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.monster_layer, owner.transform, 8.0f);
                if (targetMonster != null)
                {
                    PhotonView target_pv = targetMonster.GetComponent<PhotonView>();
                    if (target_pv != null)
                    {
                        photonView.RPC("OnEventBornBullet", PhotonTargets.All, target_pv.viewID);
                    }
                }
            }
        }

        protected override void StopEffect()
        {
            // Once base.StopEffect clears isUsing, later calls from PotionDestorySelf or OnDestroy
            // return here without touching the particles again.
            if (IsUsing == false)
            {
                return;
            }
            base.StopEffect();

            if (magic_surround_obj != null)
            {
                magic_surround_obj.GetComponentInChildren<ParticleSystem>().Stop();
            }
        }

        [PunRPC]
        protected void OnEventBornBullet(int netId)
        {
            // Runs on every client; netId is the target's view id sent by TakeEffect, and the
            // bullet starts at the owner's position.
            PhotonView pv = PhotonView.Find(netId);

            GameObject bullet = GameObject.Instantiate(magic_bullet_prefab) as GameObject;
            bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            bullet.transform.position = owner.transform.position;

            if (pv != null)
            {
                Entity entity = bullet.GetComponent<Entity>();
                // Faces the bullet right (1) when the target has the greater x, otherwise left
                // (-1); if no view is found, changeDir is not called.
                if (pv.transform.position.x > bullet.transform.position.x)
                {
                    entity.changeDir(1);
                }
                else
                {
                    entity.changeDir(-1);
                }
            }
            Anim_MagicBullet anim = bullet.GetComponent<Anim_MagicBullet>();
            if (netId > 0)
            {
                anim.BroadcastMessage("MsgSetupAttackTarget", netId);
            }

            ///设置邪恶子弹伤害层
            DamageInfo damage = anim.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage.tag = "mDamage_collider";
            // Damage is fixed per bullet at spawn from the owner's Attack at that moment, and
            // carries the owner's team type.
            damage.damage = magic_bullet_damage + owner.Attribute.Attack;
            damage.attacker_team_type = owner.MyTeamType;
        }

    }
}
