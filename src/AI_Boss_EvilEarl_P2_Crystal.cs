/*
 * Makes a crystal follow one ball transform of a boss, fade its sprites in and out, and
 * periodically throw a bullet at the nearest hero. Start caches every child SpriteRenderer and
 * randomises the first cast delay. Update does nothing until the photon view is active and both
 * ball_t and m_boss have been assigned from outside. Sorting order is kept one step behind or in
 * front of the boss in both Update and LateUpdate. Only the master client decides when to fire,
 * then broadcasts an RPC so every client spawns the same bullet locally.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_EvilEarl_P2_Crystal : Photon.MonoBehaviour
    {
        public GameObject bullet_prefab;
        [System.NonSerialized]
        public int bullet_damage;

        [System.NonSerialized]
        public AI_Boss_EvilEarl_P2 m_boss;
        [System.NonSerialized]
        public Transform ball_t;
        [System.NonSerialized]
        public bool is_L_Ball;

        private DDSystem ddSystem;
        private SpriteRenderer[] m_sr_list;
        private Transform crystal_t;
        private MonsterAnim m_bossAnim;

        /// <summary>
        /// FadeIn and FadeOut each set one of these two flags and clear the other, so at most one
        /// is true at a time.
        /// </summary>
        private bool isFadeIn;
        private bool isFadeOut;

        private float cast_bullet_timer;
        private float cast_bullet_interval;

        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            m_sr_list = GetComponentsInChildren<SpriteRenderer>();
            crystal_t = transform.Find("noumenon/effect/crystal");

            cast_bullet_interval = 8f;
            // The first delay is drawn from [0, 8) seconds, so crystals created on the same frame
            // start out of step with each other.
            cast_bullet_timer = UnityEngine.Random.Range(0f, cast_bullet_interval);
        }

        private void Update()
        {
            if (photonView != null)
            {
                if (!photonView.isActived)
                {
                    return;
                }
            }

            if(ball_t == null)
            {
                return;
            }

            if(m_boss == null)
            {
                return;
            }

            // The boss's MonsterAnim is looked up once, on the first frame that m_boss is set.
            if(m_bossAnim == null)
            {
                m_bossAnim = m_boss.GetComponent<MonsterAnim>();
            }

            // The crystal sits on the ball and copies the boss's scale and rotation every frame,
            // so it mirrors whatever the boss does.
            transform.position = ball_t.position;
            transform.localScale = m_boss.transform.localScale;
            transform.localRotation = m_boss.transform.localRotation;

            // 淡入淡出
            if (isFadeIn)
            {
                bool isUnOver = false;
                // Alpha rises by deltaTime, so a fade from 0 to 1 takes about one second. FadeIn
                // zeroes every alpha together, so all renderers reach 1 on the same frame and the
                // flag clears there.
                for (int i = 0; i < m_sr_list.Length; i++)
                {
                    SpriteRenderer sr = m_sr_list[i];

                    if(sr != null)
                    {
                        Color color = sr.color;
                        color.a += Time.deltaTime;
                        if (color.a > 1f)
                        {
                            color.a = 1f;
                            isUnOver = true;
                        }
                        sr.color = color;
                    }
                }

                if (isUnOver)
                {
                    isFadeIn = false;
                }
            }
            else if (isFadeOut)
            {
                bool isUnOver = false;
                // This is the reverse of the fade in. Alpha falls by deltaTime from the 1 that
                // FadeOut set, and the flag clears once a renderer clamps at 0.
                for (int i = 0; i < m_sr_list.Length; i++)
                {
                    SpriteRenderer sr = m_sr_list[i];

                    if (sr != null)
                    {
                        Color color = sr.color;
                        color.a -= Time.deltaTime;
                        if (color.a < 0f)
                        {
                            color.a = 0f;
                            isUnOver = true;
                        }
                        sr.color = color;
                    }
                }

                if (isUnOver)
                {
                    isFadeOut = false;
                }
            }

            // 设置层级
            for (int i = 0; i < m_sr_list.Length; i++)
            {
                SpriteRenderer sr = m_sr_list[i];
                if (sr != null)
                {
                    // This order comes from m_boss.sort_order on every frame, so the crystal
                    // follows the boss as its order changes.
                    if (is_L_Ball)
                    {
                        sr.sortingOrder = (m_boss.sort_order - 1);
                    }
                    else
                    {
                        sr.sortingOrder = (m_boss.sort_order + 1);
                    }
                }
            }

            if (PhotonNetwork.isMasterClient)
            {
                UpdateCastBullet();
            }
        }

        private void LateUpdate()
        {
            // This runs after every Update and checks only m_boss. It therefore reapplies the
            // order even while the view is inactive or ball_t is unset.
            if(m_boss != null)
            {
                // 设置层级
                for (int i = 0; i < m_sr_list.Length; i++)
                {
                    SpriteRenderer sr = m_sr_list[i];
                    if (sr != null)
                    {
                        if (is_L_Ball)
                        {
                            sr.sortingOrder = (m_boss.sort_order - 1);
                        }
                        else
                        {
                            sr.sortingOrder = (m_boss.sort_order + 1);
                        }
                    }
                }
            }
        }

        public void FadeIn()
        {
            // Alpha is reset to 0 first, so a fade in that interrupts a fade out still starts from
            // fully transparent.
            for (int i = 0; i < m_sr_list.Length; i++)
            {
                SpriteRenderer sr = m_sr_list[i];
                if (sr != null)
                {
                    Color color = sr.color;
                    color.a = 0f;
                    sr.color = color;
                }
            }

            isFadeIn = true;
            isFadeOut = false;
        }

        [DoNotRenameAttribute]
        public void FadeOut()
        {
            // Alpha is forced to 1 first, so the fade out always runs the full second from opaque.
            for (int i = 0; i < m_sr_list.Length; i++)
            {
                SpriteRenderer sr = m_sr_list[i];
                if (sr != null)
                {
                    Color color = sr.color;
                    color.a = 1f;
                    sr.color = color;
                }
            }

            isFadeOut = true;
            isFadeIn = false;
        }

        private void UpdateCastBullet()
        {
            // While the countdown is positive, no target search happens.
            if(cast_bullet_timer > 0f)
            {
                cast_bullet_timer -= Time.deltaTime;
                return;
            }

            // Distance is measured from the boss, not from the crystal, to the heroes under
            // hero_layer.
            Transform target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, m_boss.transform);
            if(target != null)
            {
                float disX = Mathf.Abs(target.position.x - m_boss.transform.position.x);
                float disY = Mathf.Abs(target.position.y - m_boss.transform.position.y);

                // The crystal fires whenever the boss is in the move state, or while it idles with
                // a hero roughly level (vertical gap under 1) and more than 4 units away
                // horizontally. For example, an idle boss with a hero at dx 5, dy 0.5 fires, but
                // with dx 3 it does not. When nothing matches, the timer stays at or below 0, so
                // the check repeats on every frame.
                if ((disY < 1f && disX > 4f
                    && m_bossAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle"))
                    || m_bossAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
                {
                    // The next delay is 8 times a factor in [0.8, 1.2], which gives 6.4 to 9.6
                    // seconds.
                    cast_bullet_timer = cast_bullet_interval * UnityEngine.Random.Range(0.8f, 1.2f);

                    // The target position is sent rather than a hero, so every client aims the
                    // bullet at the same point.
                    photonView.RPC("OnEventBornFlyBullet", PhotonTargets.All, target.position);
                }
            }
        }

        [PunRPC]
        protected void OnEventBornFlyBullet(Vector3 t_pos)
        {
            GameObject obj = Instantiate<GameObject>(bullet_prefab);
            obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // The bullet starts at the boss's height but at the crystal's x.
            Vector3 born_p = m_boss.transform.position;
            born_p.x = crystal_t.position.x;
            obj.transform.position = born_p;
            Entity entity = obj.GetComponent<Entity>();
            // The bullet faces right when the target lies to its right, otherwise left.
            if (t_pos.x > obj.transform.position.x)
            {
                entity.changeDir(1);
            }
            else
            {
                entity.changeDir(-1);
            }

            // 高度差
            float cast_w = (crystal_t.transform.position.y - m_boss.transform.position.y);

            Anim_MagicCrystal_Bullet bullet = obj.GetComponent<Anim_MagicCrystal_Bullet>();
            bullet.SendMessage("MsgSetupAttackPos", t_pos);
            bullet.speed = 7.5f;
            bullet.born_height = cast_w;

            // The damage component lives under noumenon/damageObject in the bullet prefab.
            DamageInfo damageInfo = obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageInfo.tag = "eDamage_collider";
            damageInfo.damage = bullet_damage;
        }
    }
}
