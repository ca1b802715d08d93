/*
 * Spawns timed attack effects around an owner for a set duration. InitExtraObj sets the per-hit
 * damage from the owner hero's attack and, for a hero owner, starts CastPrice, which charges the
 * hero a share of max HP after a short delay. Update keeps the object just under its owner and
 * counts down the lifetime. Each time cast_timer runs out, it picks a target transform within 9
 * units, or a random nearby point, and hands it to OnEventCastEvilAtk. That method places a pooled
 * effect and writes damage, tag and team into its DamageInfo. Nothing in Update runs until
 * IsInitOver is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex {
    public class EvilOldOne : ExtraObjInNet {
        public float duration;
        public GameObject evil_atk_prefab;
        public float cast_interval;
        public bool isPassive;
        /// <summary>
        /// Set once duration has passed; from then on Update only follows the owner while
        /// destroy_timer runs out.
        /// </summary>
        private bool isOver;
        private float duration_timer;
        private float cast_timer;
        private int atk_damage;

        public EvilOldOne () {
        }
        protected override void Start () {
            base.Start ();
        }
        protected override void InitExtraObj () {
            base.InitExtraObj ();
            cast_timer = 0.8f;
            atk_damage = 30;
            if (owner_net != null) {
                HeroBase hero_cmpt = owner_net.GetComponent<HeroBase> ();
                if (hero_cmpt != null) {
                    // Example: Attack 10 gives 32 damage per hit. Without a HeroBase the damage
                    // stays 30 and CastPrice is never started.
                    atk_damage = 22 + hero_cmpt.Attribute.Attack;
                    StartCoroutine (CastPrice ());
                }
            }
        }

        /// <summary>
        /// After 0.7 s, unless isPassive, takes 10% of max HP from the owner, capped so it cannot
        /// kill: max HP 200 gives 20, but with 15 HP left the cost becomes 14, leaving 1. The
        /// achievement is granted whenever the hero is the local owner, passive or not.
        /// </summary>
        IEnumerator CastPrice () {
            yield return new WaitForSeconds (0.7f);
            var hero = owner_net.GetComponent<HeroBase> ();
            if (!isPassive) {
                var damage = (int)(0.1f * hero.propertiesInspector.maxHp);
                if(damage > hero.propertiesInspector.CurrentHp) {
                    damage = hero.propertiesInspector.CurrentHp - 1;
                }
                hero.BeAttackedByDebuff(damage, Debuff.DebuffType.None, null);
            }
            if (hero.IsOwner) {
                ddSystem.achievementMgr.GainAchievement (AchievementType.Eroded);
            }
        }

        protected override void Update () {
            base.Update ();

            if (!IsInitOver) return;
            if (owner_net != null) {
                Vector3 pos = owner_net.transform.position;
                // Keeps the object 0.02 below the owner every frame, even after isOver, until it
                // is destroyed.
                pos.y -= 0.02f;
                transform.position = pos;
            }
            if (isOver) {
                return;
            }
            // 时间控制
            duration_timer += Time.deltaTime;
            if (duration_timer > duration) {
                isOver = true;
                destroy_timer = 1f;
            }
            // 攻击技能
            cast_timer -= Time.deltaTime;
            if (cast_timer < 0) {

                // Reseeds Unity's global generator from m_seed and advances it, so the
                // Random.Range calls of each cast depend only on how many casts came before.
                Random.InitState (m_seed);
                m_seed += 1;
                Transform pos = null;
                // Monster-owned casts look in the monster layer first, then fall back to the hero
                // layer filtered by team_type; other owners look only in the hero layer, all
                // within 9 units.
                if (ownerType == FlyingobjInfo.OwnerType.Monster){
                    pos = MyAI.getRandomTransformDiscovered (ddSystem.stageCtrl.cur_stage.monster_layer, transform, 9f);
                    if (pos == null){
                        pos = MyAI.getRandomTransformDiscoveredWithOtherTeam(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 9f, team_type);
                    }
                } else {
                    pos = MyAI.getRandomTransformDiscovered (ddSystem.stageCtrl.cur_stage.hero_layer, transform, 9f);
                }
                if (pos != null) {
                    // Next wait is 0.4 to 1.5 times cast_interval, e.g. 0.8 to 3 s for an interval
                    // of 2; with no target the upper bound drops to 1 and the strike lands up to 3
                    // units across and 1.5 up or down from this object.
                    cast_timer = Random.Range (0.4f, 1.5f) * cast_interval;
                    OnEventCastEvilAtk(pos.position);
                } else {
                    cast_timer = Random.Range(0.4f, 1f) * cast_interval;
                    Vector2 new_pos  = transform.position;
                    new_pos.x += Random.Range(-3f,   3f);
                    new_pos.y += Random.Range(-1.5f, 1.5f);
                    OnEventCastEvilAtk(new_pos);      
                }
            }
        }

        void OnEventCastEvilAtk (Vector3 atk_pos) {
            // Only the prefab's name is used, to fetch a pooled effect; that effect needs a
            // noumenon/damageObject child carrying a DamageInfo.
            var new_effect = ddSystem.effectsMgr.getEffectByName (evil_atk_prefab.name);
            // 略微下移发射点
            atk_pos.y -= 0.05f;
            new_effect.transform.position = atk_pos;
            var damage_cmpt = new_effect.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
            // The hit carries this object's tag and team_type, plus the per-hit damage set in
            // InitExtraObj.
            damage_cmpt.tag = this.damageInfo.tag;
            damage_cmpt.damage = atk_damage;
            damage_cmpt.attacker_team_type = team_type;
        }
    }
}
