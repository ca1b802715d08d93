/*
 * Shows a guardian figure that follows behind the hero and mirrors the hero's attacks with its own
 * animator. Each frame it matches the hero's facing and position. Unless its own clip is the
 * opening skill or an attack under 90 percent, it starts the attack matching the hero's current
 * state and copies scaled damage from the hero. After duration, it cross-fades to die and sets
 * destroy_timer to 2 once idle or near the end of a clip.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Holy_Guard : ExtraObjInNet
    {
        public float duration;
        public float damage_factor;

        HeroBase hero;
        Animator hero_animator;

        Animator m_animator;

        float duration_timer;





        protected override void Awake ()
        {
            base.Awake ();
            var noumenon = transform.Find ("noumenon").gameObject;
            // The figure stays hidden until showDelay re-enables it at the end of the frame in
            // which init started the skill clip.
            noumenon.SetActive (false);
        }

        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            m_animator = GetComponent<Animator> ();
            hero = owner_net.GetComponent<HeroBase> ();

            hero_animator = owner_net.GetComponent<Animator> ();

            if (hero is FallenHunter) {
                // For a FallenHunter owner, the damage collider uses the eDamage_collider tag
                // instead of its prefab tag.
                transform.Find ("noumenon/damageObject").tag = "eDamage_collider";
            }

            m_animator.Play ("skill", 0, 0.01f);
            StartCoroutine (showDelay ());
        }

        IEnumerator showDelay ()
        {
            yield return new WaitForEndOfFrame ();
            transform.Find ("noumenon").gameObject.SetActive (true);
        }

        bool isOver;

        protected override void Update ()
        {
            base.Update ();

            if (!IsInitOver) {
                return;
            }
            // Position keeps following the hero even after isOver, so the dying figure stays
            // attached.
            changeDir (hero.getDir ());
            var pos = hero.transform.position;
            pos.x -= 0.1f * getDir ();
            pos.y += 0.02f;//多加一点高度，不然会地面遮住
            transform.position = pos;

            if (isOver) {
                return;
            }

            var h_state_info = hero_animator.GetCurrentAnimatorStateInfo (0);
            var state_info = m_animator.GetCurrentAnimatorStateInfo (0);
            if (state_info.fullPathHash != Animator.StringToHash ("Base Layer.skill.skill")) {
                // An attack clip under 90 percent is left playing. For example, attackA at 0.5
                // waits, even with the hero already in attackAA, until it passes 0.9.
                if (state_info.normalizedTime < 0.9f && (state_info.fullPathHash == Animator.StringToHash ("Base Layer.attack.attackA")
                    || state_info.fullPathHash == Animator.StringToHash ("Base Layer.attack.attackAA")
                    || state_info.fullPathHash == Animator.StringToHash ("Base Layer.attack.attackAAA")
                    || state_info.fullPathHash == Animator.StringToHash ("Base Layer.dashAttack"))) {//这个判断是为了当没有播放完动画播下一个，会导致动画特效的错误

                } else {
                    // Each branch also requires the figure not to be in that clip already, so a
                    // held hero state starts it once instead of every frame.
                    if (h_state_info.fullPathHash == Animator.StringToHash ("Base Layer.attack.attackA") && state_info.fullPathHash != Animator.StringToHash ("Base Layer.attack.attackA")) {
                        m_animator.Play ("attackA");
                        setupDamageInfo ();
                    } else if (h_state_info.fullPathHash == Animator.StringToHash ("Base Layer.attack.attackAA") && state_info.fullPathHash != Animator.StringToHash ("Base Layer.attack.attackAA")) {
                        m_animator.Play ("attackAA");
                        setupDamageInfo ();
                    } else if (h_state_info.fullPathHash == Animator.StringToHash ("Base Layer.attack.attackAAA") && state_info.fullPathHash != Animator.StringToHash ("Base Layer.attack.attackAAA")) {
                        m_animator.Play ("attackAAA");
                        setupDamageInfo ();
                    } else if (h_state_info.fullPathHash == Animator.StringToHash ("Base Layer.dashAttack") && state_info.fullPathHash != Animator.StringToHash ("Base Layer.dashAttack")) {
                        m_animator.Play ("dashAttack");
                        setupDamageInfo ();
                    } else if (h_state_info.fullPathHash == Animator.StringToHash ("Base Layer.jump_attack") && state_info.fullPathHash != Animator.StringToHash ("Base Layer.jump_attack")) {
                        m_animator.Play ("jump_attack");
                        setupDamageInfo ();
                    }
                }
            }

            duration_timer += Time.deltaTime;
            if (duration_timer > duration) {
                // isOver is set only once the figure is idle or past 90 percent of its current
                // clip, so the skill can outlast duration.
                if (state_info.fullPathHash == Animator.StringToHash ("Base Layer.idle")) {
                    isOver = true;
                    m_animator.CrossFade ("die", 0.1f);
                    destroy_timer = 2;
                } else if (state_info.normalizedTime > 0.9f) {
                    isOver = true;
                    m_animator.CrossFade ("die", 0.1f);
                    destroy_timer = 2;
                }
            }



        }

        void setupDamageInfo ()
        {
            var info_from_hero = hero.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
            var info = this.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();

            // Hero damage 100 with damage_factor 1.5 gives 100 × 1.5 × 0.8 = 120; the hit width is
            // 1.5 times the hero's.
            info.damage = (int)(info_from_hero.damage * damage_factor * 0.8f);
            info.hard_value = 8;
            info.attack_effect = info_from_hero.attack_effect;
            info.damage_width = info_from_hero.damage_width * 1.5f;
            info.back_dis = info_from_hero.back_dis;
            info.fell_dowm_dis = info_from_hero.fell_dowm_dis;
            info.attacker_team_type = team_type;

        }

    }
}
