/*
 * Wolf form that temporarily replaces a Teammate. Setup binds the teammate, records its sprite
 * renderers and places the wolf. On the master client, Update keeps the wolf on the teammate,
 * copies the teammate's animator states to the wolf, ramps move into run and ends the form once
 * wolf_timer passes duration. LateUpdate hides every teammate sprite each frame. The recoverHero
 * RPC restores the sprites visible at Setup and the weapon before asking for destruction, and
 * observer events heal on special attacks and reparent across stage changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class TeammateWereWolf : Entity, Observer
    {
        /// <summary>
        /// Form length in seconds; wolf_timer counts up toward it.
        /// </summary>
        public float duration;
        /// <summary>
        /// Elapsed form time. WolfAnimOver and the no-monster check move it forward to shorten what
        /// remains.
        /// </summary>
        private float wolf_timer;
        public float wolf_damage;
        public float wolf_move_speed;

        public int wolf_special_attack_healing_percent = 50;    //百分比,狼自身特殊攻击时治疗的附带效果

        private Teammate teammate;
        private Animator teammate_animator;
        private Animator wolf_animator;

        /// <summary>
        /// Teammate renderers that were enabled at Setup; only these are re-enabled when the form
        /// ends, so sprites hidden beforehand stay hidden.
        /// </summary>
        private List<SpriteRenderer> sr_list;
        /// <summary>
        /// Every teammate renderer found at Setup; LateUpdate disables all of them each frame.
        /// </summary>
        private List<SpriteRenderer> sr_all_list;

        /// <summary>
        /// Set by Setup; together with isWolfOver, set by the end RPC, it bounds when the per-frame
        /// wolf logic runs.
        /// </summary>
        private bool isWolfStart;
        private bool isWolfOver;

        /// <summary>
        /// Position at the end of the previous Update, used to tell whether the wolf moved this
        /// frame.
        /// </summary>
        private Vector3 lastFrame_pos;
        /// <summary>
        /// Grows while in move or run and shrinks twice as fast otherwise; move becomes run after
        /// it passes 1 second.
        /// </summary>
        private float wolf_move_timer;
        private float wolf_true_speed;
        private float move_smoke_timer;
        private AnimatorStateInfo lastFrame_wolf_animState;

        /// <summary>
        /// When positive, counts down and then clears the animator's to_move bool.
        /// </summary>
        private float reset_to_move_timer;

        /// <summary>
        /// Throttles the living-monster scan to once per second.
        /// </summary>
        private float check_enemiesOver_timer;


        /// <summary>
        /// Height of the wolf's noumenon above the teammate's noumenon, applied each frame.
        /// </summary>
        private float hero_and_wolf_noumenon_diff_y = 0.244f;

        protected override void Start()
        {
            base.Start();
            // Starts under the stage's other_layer; stage change events move it later.
            this.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
            wolf_animator = GetComponent<Animator>();
            // Initial state for the change detection that triggers setDamageInfo.
            lastFrame_wolf_animState = wolf_animator.GetCurrentAnimatorStateInfo(0);

            // All three registrations are undone by ClearSelfFromSub in OnDestroy; the attack one
            // is also removed early when the form ends.
            CharacterAttackSub.GetInstance().addObserver(this);
            BeforeStageChangeSub.getInstance().addObserver(this);
            StageChangedSub.getSingleton().addObserver(this);

        }

        public void Setup(Teammate t)
        {
            teammate = t;
            teammate_animator = t.GetComponent<Animator>();

            sr_list = new List<SpriteRenderer>();
            sr_all_list = new List<SpriteRenderer>();
            // Walks the whole teammate hierarchy, so both lists must be created before this call.
            setup_sr_list(t.transform);

            // Turns on the follow, animation and hiding logic in Update and LateUpdate.
            isWolfStart = true;
            transform.position = teammate.transform.position;
            changeDir(teammate.getDir());

            DDSystem ddsys = GameObject.Find("system").GetComponent<DDSystem>();
            GameObject eff = ddsys.effectsMgr.getEffectByName("summon_effect");
            Vector3 pos = this.transform.position;
            pos.y-=0.1f;
            eff.transform.position = pos;
            
            // The weapon stays hidden for the whole form and is shown again in RpcRecoverHero.
            t.GetComponent<HumanAppearance>().HideWeapon();
        }

        protected override void Update()
        {
            base.Update();

            // Everything below, including damage updates and the timer, runs only on the master
            // client; other clients still run base.Update.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (isWolfStart)
            {
                Vector3 pps = teammate.transform.position;
                pps.y -= 0.05f; //@_@ 特么真的扯淡,狼打人时候跟天空战神贴图不同步,要调整
                transform.position = pps;
                changeDir(teammate.getDir());

                // Keeps the wolf's noumenon child vertically aligned with the teammate's, raised
                // by hero_and_wolf_noumenon_diff_y: a teammate noumenon at y 0.1 puts the wolf's
                // at 0.344.
                Vector3 t_nou_pos = teammate.transform.Find("noumenon").localPosition;
                Vector3 my_nou_pos = transform.Find("noumenon").localPosition;
                my_nou_pos.y = t_nou_pos.y + hero_and_wolf_noumenon_diff_y;
                transform.Find("noumenon").localPosition = my_nou_pos;
            }


            if (!isWolfOver && isWolfStart)
            {
                AnimatorStateInfo t_anim = teammate_animator.GetCurrentAnimatorStateInfo(0);
                AnimatorStateInfo m_anim = wolf_animator.GetCurrentAnimatorStateInfo(0);
                AnimatorStateInfo m_anim_next = wolf_animator.GetNextAnimatorStateInfo(0);
                // Moving this frame starts move from idle unless a transition to specialAction is
                // already queued. Standing still fades move or run back to idle when no transition
                // is running.
                if (lastFrame_pos != this.transform.position)
                {
                    if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.idle")
                        && m_anim_next.fullPathHash != Animator.StringToHash("Base Layer.specialAction"))
                    {
                        wolf_animator.Play("move");
                    }
                }
                else
                {
                    if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.move") || m_anim.fullPathHash == Animator.StringToHash("Base Layer.run"))
                    {
                        if (!wolf_animator.IsInTransition(0))
                        {
                            wolf_animator.CrossFade("idle", 0.1f);
                        }
                    }
                }

                // Ramp: after more than 1 second in move the wolf cross-fades to run. In run the
                // timer keeps growing up to 1.5, and in any other state it decays at double speed.
                if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.move"))
                {
                    wolf_move_timer += Time.deltaTime;
                    if (wolf_move_timer > 1f)
                    {
                        if (!wolf_animator.IsInTransition(0))
                        {
                            wolf_animator.CrossFade("run", 0.1f);
                        }
                    }
                }
                else if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.run"))
                {
                    if (wolf_move_timer < 1.5f)
                    {
                        wolf_move_timer += Time.deltaTime;
                    }
                }
                else
                {
                    if (wolf_move_timer > 0f)
                    {
                        wolf_move_timer -= Time.deltaTime * 2f;
                    }
                }
                // Speed rises from 70% of wolf_move_speed at timer 0 to 100% at timer 1 and beyond
                // that past 1: timer 0.5 gives 0.85 times, timer 1.5 gives 1.15 times.
                float wolf_anim_rate = wolf_move_timer / 1f;
                wolf_true_speed = (0.7f + 0.3f * wolf_anim_rate) * wolf_move_speed;


                // Mirrors the teammate's jump unless the wolf is already in jump or jump_attack,
                // so a jump attack is not cut off.
                if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.jump"))
                {
                    if (m_anim.fullPathHash != Animator.StringToHash("Base Layer.jump")
                        && m_anim.fullPathHash != Animator.StringToHash("Base Layer.jump_attack")
                        )
                    {
                        wolf_animator.Play("jump");
                    }
                }


                // Once the teammate is back in idle or move, a wolf left in jump or
                // jump_attack_end returns to idle.
                if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.idle")
                    || t_anim.fullPathHash == Animator.StringToHash("Base Layer.move")
                    )
                {
                    if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.jump"))
                    {
                        wolf_animator.Play("idle");
                    }
                }

                if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.idle")
                    || t_anim.fullPathHash == Animator.StringToHash("Base Layer.move")
                    )
                {
                    if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.jump_attack_end"))
                    {
                        wolf_animator.Play("idle");
                    }
                }

                // Die, fellDown and the two hit reactions are checked in that order. Each starts
                // only if the wolf is not already in it, so the animation is not restarted every
                // frame.
                if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.die"))
                {
                    if (m_anim.fullPathHash != Animator.StringToHash("Base Layer.die"))
                    {
                        wolf_animator.Play("die");
                    }
                }
                else if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.fellDown"))
                {
                    if (m_anim.fullPathHash != Animator.StringToHash("Base Layer.fellDown"))
                    {
                        if (!wolf_animator.IsInTransition(0))
                        {
                            wolf_animator.CrossFade("fellDown", 0.1f);
                        }
                    }
                }
                else if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.beAttackedA"))
                {
                    if (m_anim.fullPathHash != Animator.StringToHash("Base Layer.beAttackedA"))
                    {
                        wolf_animator.Play("beAttackedA");
                    }
                }
                else if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.beAttackedB"))
                {
                    if (m_anim.fullPathHash != Animator.StringToHash("Base Layer.beAttackedB"))
                    {
                        wolf_animator.Play("beAttackedB");
                    }
                }

                // Revive is mirrored only from fellDown and only outside a transition.
                if (!wolf_animator.IsInTransition(0))
                {
                    if (t_anim.fullPathHash == Animator.StringToHash("Base Layer.revive"))
                    {
                        if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.fellDown"))
                        {
                            wolf_animator.CrossFade("revive", 0.1f);
                        }
                    }
                }


                // With more than 10 seconds left, the monster layer is scanned once a second. If
                // no living Monster remains, the timer jumps to 8 seconds before the end, so
                // duration 30 and wolf_timer 5 becomes 22.
                if ((duration - wolf_timer) > 10f)
                {
                    check_enemiesOver_timer -= Time.deltaTime;
                    if (check_enemiesOver_timer < 0f)
                    {
                        check_enemiesOver_timer = 1f;
                        bool all_over = true;
                        for (int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++)
                        {
                            Monster monster = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<Monster>();
                            if (null != monster && monster.IsAlive)
                            {
                                all_over = false;
                                break;
                            }
                        }

                        if (all_over)
                        {
                            wolf_timer = duration - 8f;  
                        }
                        
                    }
                    
                    
                }
                
                // Past duration, the end RPC is sent only from idle, move or run, so an attack or
                // reaction finishes first. It is sent on each frame that meets this condition
                // while isWolfOver is still false.
                wolf_timer += Time.deltaTime;
                if (wolf_timer > duration)
                {
                    if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.idle")
                        || m_anim.fullPathHash == Animator.StringToHash("Base Layer.move")
                        || m_anim.fullPathHash == Animator.StringToHash("Base Layer.run"))
                    {
                        photonView.RPC("recoverHero",PhotonTargets.All);
                    }
                }
            }

            // Smoke puffs spawn every 0.2 to 0.4 seconds in move and every 0.1 to 0.2 in run. The
            // timer is reset only when a puff spawns, so a puff appears as soon as move or run
            // starts.
            if(!isWolfOver&&isWolfStart)
            {
                move_smoke_timer -= Time.deltaTime;
                if (move_smoke_timer < 0f)
                {
                    AnimatorStateInfo m_anim = wolf_animator.GetCurrentAnimatorStateInfo(0);
                    if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.move"))
                    {
                        move_smoke_timer = UnityEngine.Random.Range(0.2f, 0.4f);
                        GameObject fly = ddSystem.effectsMgr.getEffectByName("movingEffect", this.transform.localPosition, 5);
                        fly.transform.localPosition = this.transform.localPosition;
                    }
                    else if (m_anim.fullPathHash == Animator.StringToHash("Base Layer.run"))
                    {
                        move_smoke_timer = UnityEngine.Random.Range(0.1f, 0.2f);
                        GameObject fly = ddSystem.effectsMgr.getEffectByName("runningEffect", this.transform.localPosition, 5);
                        fly.transform.localPosition = this.transform.localPosition;
                    }
                }
            }

            // Damage settings are refreshed only on the frame the wolf's current state hash
            // changes.
            if (lastFrame_wolf_animState.fullPathHash != wolf_animator.GetCurrentAnimatorStateInfo(0).fullPathHash)
            {
                setDamageInfo();
            }
            lastFrame_wolf_animState = wolf_animator.GetCurrentAnimatorStateInfo(0);

            if (reset_to_move_timer > 0f)
            {
                reset_to_move_timer -= Time.deltaTime;
                if (reset_to_move_timer <= 0f)
                {
                    wolf_animator.SetBool("to_move",false);
                    reset_to_move_timer = 0f;
                }
            }

            lastFrame_pos = this.transform.position;
        }

        /// <summary>
        /// Writes into the wolf's damage object the settings for the state it has just entered,
        /// with critical reset to the teammate's value on each call.
        /// </summary>
        private void setDamageInfo()
        {
            DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.critical = teammate.propertiesInspector.critical;
            AnimatorStateInfo anim = wolf_animator.GetCurrentAnimatorStateInfo(0);
            // attackA and dashAttack force critical to 100 and trigger the teammate's scabbard
            // when it has one.
            if (anim.fullPathHash == Animator.StringToHash("Base Layer.attack.attackA"))
            {
                if (null != this.teammate.scabbard)
                {
                    damageInfo.critical = 100;
                    this.teammate.scabbard.Trigger();
                }
                damageInfo.damage = (int)((wolf_damage + teammate.Attribute.Attack) * 0.9f);
                damageInfo.damage_width = 0.6f;
                damageInfo.hard_value = 5;
                damageInfo.back_dis = 0.3f;
                damageInfo.attack_effect = "beScratch";
            }
            if (anim.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAA"))
            {
                // Every attack starts from wolf_damage plus teammate attack and scales it per
                // move. With 20 and 30, attackAA deals 50, dashAttack (int)52.5 = 52 and
                // specialAction 40.
                damageInfo.damage = (int)((wolf_damage + teammate.Attribute.Attack) * 1f);
                damageInfo.damage_width = 0.6f;
                damageInfo.hard_value = 5;
                damageInfo.back_dis = 0.3f;
                damageInfo.attack_effect = "beScratch";
            }
            if (anim.fullPathHash == Animator.StringToHash("Base Layer.attack.attackAAA"))
            {
                damageInfo.damage = (int)((wolf_damage + teammate.Attribute.Attack) * 1.1f);
                damageInfo.damage_width = 0.6f;
                // The third combo hit carries hard_value 25 against 5 for the others, and the
                // combo's longest back_dis.
                damageInfo.hard_value = 25;
                damageInfo.back_dis = 0.5f;
                damageInfo.attack_effect = "beScratch";
            }
            if (anim.fullPathHash == Animator.StringToHash("Base Layer.dashAttack"))
            {
                if (null != this.teammate.scabbard)
                {
                    damageInfo.critical = 100;
                    this.teammate.scabbard.Trigger();
                }
                damageInfo.damage = (int)((wolf_damage + teammate.Attribute.Attack) * 1.05f);
                damageInfo.damage_width = 0.8f;
                damageInfo.hard_value = 5;
                damageInfo.back_dis = 0.6f;
                damageInfo.attack_effect = "beScratch";
            }
            if (anim.fullPathHash == Animator.StringToHash("Base Layer.jump_attack"))
            {
                damageInfo.damage = (int)(wolf_damage + teammate.Attribute.Attack);
                damageInfo.damage_width = 0.6f;
                damageInfo.hard_value = 5;
                damageInfo.back_dis = 0.4f;
                damageInfo.attack_effect = "beScratch";
            }

            if (anim.fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
            {
                damageInfo.damage = (int)((wolf_damage + teammate.Attribute.Attack) * 0.8f);
                damageInfo.damage_width = 0.6f;
                damageInfo.hard_value = 4;
                damageInfo.back_dis = 0.3f;
                damageInfo.attack_effect = "blood_spread_effect";
            }
        }

        /// <summary>
        /// Passes the string argument unchanged to the teammate's DashFront.
        /// </summary>
        [DoNotRename]
        public void DashFront(string speed_duration)
        {
            teammate.DashFront( speed_duration);
        }

        /// <summary>
        /// Runs after Update each frame, so the teammate's renderers stay disabled even if they are
        /// enabled during Update.
        /// </summary>
        void LateUpdate()
        {
            if (!isWolfOver&&isWolfStart)
            {
                for (int i = 0; i < sr_all_list.Count; i++)
                {
                    SpriteRenderer tmp_render = sr_all_list[i];
                    if (null != tmp_render)
                    {
                        tmp_render.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk: every renderer goes into sr_all_list, and only those enabled at this
        /// moment go into sr_list.
        /// </summary>
        private void setup_sr_list(Transform t)
        {
            SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
            if (null != sr)
            {
                this.sr_all_list.Add(sr);

                if (sr.enabled)
                {
                    this.sr_list.Add(sr);
                }
            }

            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                setup_sr_list(child);
            }


        }

        /// <summary>
        /// Leaves time seconds of form: duration 30 with the default 3 sets wolf_timer to 27, and
        /// the end still waits for idle, move or run.
        /// </summary>
        public void WolfAnimOver(float time = 3f)
        {
            wolf_timer = duration - time;
        }

        /// <summary>
        /// Runs on every client through the RPC sent from Update and delegates to RpcRecoverHero.
        /// </summary>
        [PunRPC]
        [DoNotRename]
        protected void recoverHero()
        {
           
            RpcRecoverHero();
        }

        [DoNotRename]
        private void RpcRecoverHero()
        {
            // Sends WolfOver to this object and its children, then sets isWolfOver, which stops
            // the follow, animation and hiding logic.
            this.BroadcastMessage("WolfOver");
            isWolfOver = true;
            for (int i = 0; i < sr_list.Count; i++)
            {
                SpriteRenderer tmp_render = sr_list[i];
                if (null != tmp_render)
                {
                    tmp_render.enabled = true;
                }
            }

            GameObject eff = ddSystem.effectsMgr.getEffectByName("summon_effect");
            Vector3 pos = this.transform.position;
            pos.y-=0.1f;
            eff.transform.position = pos;

            teammate.GetComponent<HumanAppearance>().ShowWeapon();

            // Children are deactivated rather than destroyed, hiding the wolf during the
            // 0.3-second delay before destruction.
            for (int i = 0; i < this.transform.childCount; i++)
            {
                this.transform.GetChild(i).gameObject.SetActive(false);
            }


            // Only the attack subject is dropped here; the two stage subjects stay registered
            // until OnDestroy.
            CharacterAttackSub.GetInstance().removeObserver(this);

            StartCoroutine(recoverHeroEnd());
        }

        IEnumerator recoverHeroEnd()
        {
            yield return new WaitForSeconds(0.3f);
            // Only the master sends DestorySelf down the hierarchy, 0.3 seconds after the form
            // ends.
            if (PhotonNetwork.isMasterClient)
            {
                this.BroadcastMessage("DestorySelf");
            }
        }

        // - @ 实现狼吸血等特效
        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:
                    AttackInfo ai = (AttackInfo)obEvent.obj;
                    // Events from other attackers return early; an event whose info or attacker is
                    // null falls through to the specialAction check.
                    if (null != ai && null != ai.attacker && !ai.attacker.name.Equals(this.transform.name))
                    {
                        return;
                    }

                    if (wolf_animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
                    {
                        // Heals by a percentage of the damage actually dealt, using integer
                        // division: 37 damage at 50 percent restores 18.
                        int restore_value = ai.real_damage * wolf_special_attack_healing_percent / 100;
                        this.teammate.propertiesInspector.CurrentHp += restore_value;
                        GameObject eff = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
                        eff.transform.parent = this.transform;
                        eff.transform.localPosition = new Vector3(0, 0, -0.2f);
                        teammate.DamageValueShow(restore_value, false, Debuff.DebuffType.None);
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
                    }
                    break;
                // Before a stage change the wolf is parked under the DDSystem transform, and after
                // it moves into the new stage's other_layer.
                case ObEventType.BeforeStageChange:
                    this.transform.parent = ddSystem.transform;
                    break;
                case ObEventType.StageChanged:
                    this.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unregisters from all three subjects.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver(this);
            BeforeStageChangeSub.getInstance().removeObserver(this);
            StageChangedSub.getSingleton().removeObserver(this);
        }

    }
}
