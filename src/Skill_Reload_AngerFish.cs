/*
 * Swaps the owner hero's dash and combo attack clips for an angler-fish shot and counts down
 * shots, hiding one of five bullet indicators per shot. It hears action-end events through
 * CharacterDoActionEndSub, registering in InitExtraObj and unregistering in OnDestroy. Each frame
 * it follows the owner's position and body height. It ends when shots run out, when the hero
 * changes weapon, or after 20 seconds (a timer started only on the master client). Ending restores
 * the saved clips from _tmpClip, either at once or after a 0.4-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 怒狗鱼技能
/// </summary>
namespace Solvenex
{
    public class Skill_Reload_AngerFish : ExtraObjInNet, Observer
    {
        //爆裂怒狗鱼攻击动画
        public AnimationClip _anglerFishShootClip;

        private HeroAnim heroAnim;

        /// <summary>
        /// Clips to restore: index 0 goes to dashAttack and attackA, index 1 to attackAA and index
        /// 2 to attackAAA. At least three entries are needed.
        /// </summary>
        public AnimationClip[] _tmpClip;


        public int attack_num;
        //飞行怒狗鱼特效
        public GameObject anglerFish_flyingObj;
        private Extra_DamageObject extra_DamageObject;
        //是否射击怒狗鱼
        private bool is_shot = false;

        public GameObject bullet_1;
        public GameObject bullet_2;
        public GameObject bullet_3;
        public GameObject bullet_4;
        public GameObject bullet_5;

        private bool isOver = false;
        private HeroBase hero;

        //记录英雄武器
        private Equipment hero_weapon;
        /// <summary>
        /// Shots left. It starts at attack_num and drops by one per owner action end, and the
        /// delayed check ends the skill once it reaches 0 or less. For example, attack_num 5 ends
        /// after the fifth shot.
        /// </summary>
        private int attack_timer;

        //怒狗鱼动画中心y
        private float m_origin_height = 0.0f;
        protected override void Start()
        {
            base.Start();
            // Stores the authored noumenon height, so Update adds the hero's offset to it instead
            // of building up each frame.
            m_origin_height = transform.Find("noumenon").localPosition.y;
            extra_DamageObject = owner_net.GetComponent<Extra_DamageObject>();
            // Gives the flying prefab to the owner's Extra_DamageObject. The owner's Animator then
            // replaces this object's animator field.
            extra_DamageObject.extra_damageObject = anglerFish_flyingObj;
            animator = owner_net.GetComponent<Animator>();
            is_shot = false;
            if (PhotonNetwork.isMasterClient)
                StartCoroutine(DestroyDelayLong());
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            CharacterDoActionEndSub.GetInstance().addObserver(this);

            hero = owner_net.GetComponent<HeroBase>();
            heroAnim = owner_net.GetComponent<HeroAnim>();
            hero_weapon = hero.Weapon;
            attack_timer = attack_num;

            Vector3 temp_pos = owner_net.transform.position;
            // Sits 0.01 below the owner in y, the same offset Update keeps each frame.
            temp_pos.y -= 0.01f;
            transform.position = temp_pos;

            //初始化怒狗鱼朝向
            changeDir(1);

            ReplaceAnim();

            DeleteOtherReload();
        }

        /// <summary>
        /// Finds Skill_Reload components under the shared parent and destroys all but the last one
        /// in the returned order.
        /// </summary>
        private void DeleteOtherReload()
        {
            Skill_Reload[] others = transform.parent.GetComponentsInChildren<Skill_Reload>();
            if (others.Length <= 1)
                return;
            for(int i = 0; i < others.Length - 1; i++)
            {
                Destroy(others[i].gameObject);
            }
        }

        protected override void DestroyObj()
        {
            base.DestroyObj();

            // Clips are restored only if the hero still holds the weapon captured at init.
            if (hero_weapon == hero.Weapon)
            {
                RestoreAnimImmediately();
            }

            attack_timer = 0;
            isOver = true;

            destroy_timer = 1.0f;

            Debug.LogWarning("AF EndByDestroy");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClearSelfFromSub();
        }
        public void ClearSelfFromSub()
        {
            CharacterDoActionEndSub.GetInstance().removeObserver(this);
        }
        protected override void Update()
        {
            if (hero == null)
                return;
            // This check runs before base.Update, so a weapon change destroys the object
            // immediately, skipping the one-second timer.
            if (hero_weapon != hero.Weapon)
            {
                Destroy(gameObject);
                return;
            }
            base.Update();

            if (!IsInitOver) { return; }
            //人物位置改变，怒狗鱼位置随之改变
            if (owner_net != null)
            {
                Vector3 temp_pos = owner_net.transform.position;
                temp_pos.y -= 0.01f;
                transform.position = temp_pos;
            }
            //high
            float noumenon_y_offset = hero.NoumenonTransform.localPosition.y - hero.BodyHeight;
            // Local y becomes the recorded height plus the hero's noumenon height above its body
            // height. For example, origin 0.5, noumenon 1.3 and body 1.0 give 0.8.
            Vector3 locPos = transform.Find("noumenon").localPosition;
            locPos.y = m_origin_height + noumenon_y_offset;
            transform.Find("noumenon").localPosition = locPos;

            if (isOver)
                return;
            if (hero_weapon == null || hero_weapon != hero.Weapon)
            {
                isOver = true;
                destroy_timer = 1.0f;
            }

        }
        public void onNotify(ObEvent obEvent)
        {
            if (isOver)
                return;
            if (owner_net == null)
            {
                return;
            }
            // Actions that end while the hero is jumping do not count as shots.
            if (hero != null && hero.GetComponent<Hero>() != null && hero.GetComponent<Hero>().IsJumping)
                return;
            if (obEvent.type == ObEventType.CharacterDoActionEnd)
            {

                if (obEvent.obj == null)
                {
                    return;
                }
                // Only a Transform whose name equals the owner's name counts as a shot. The match
                // is by name, not by reference.
                Transform temp_trans = (Transform)(obEvent.obj);
                //只响应人物平砍攻击
                if (temp_trans != null && ( temp_trans.name.Equals(owner_net.transform.name)))
                {
                    DamageInfo tempDamageInfo = owner_net.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    // The int overload excludes 150, so damage ranges from 90 to 149.
                    tempDamageInfo.damage = Random.Range(90,150);
                    //移动判定帧，攻击发射raycast
                    tempDamageInfo.transform.GetComponent<BoxCollider2D>().offset.Set(0, -2.0f);
                    ShootAnglerFish();
                    tempDamageInfo.transform.GetComponent<BoxCollider2D>().offset.Set(0, 0f);
                    // Hides the indicator for the current count before decrementing, so 5 hides
                    // bullet_5 and 1 hides bullet_1. Counts above 5 hide nothing.
                    if (attack_timer == 5 && bullet_5 != null)
                        bullet_5.SetActive(false);
                    else if (attack_timer == 4 && bullet_4 != null)
                        bullet_4.SetActive(false);
                    else if (attack_timer == 3 && bullet_3 != null)
                        bullet_3.SetActive(false);
                    else if (attack_timer == 2 && bullet_2 != null)
                        bullet_2.SetActive(false);
                    else if (attack_timer == 1 && bullet_1 != null)
                        bullet_1.SetActive(false);
                    attack_timer--;
                    // Cleared after the coroutine starts, so that coroutine sees false when its
                    // 0.1-second wait ends.
                    is_shot = false;
                }
                else
                {
                    return;
                }
            }
        }



        private void ReplaceAnim()
        {
            StartCoroutine(ReplaceAnim_Process());
        }

        private IEnumerator ReplaceAnim_Process()
        {
            yield return new WaitForSeconds(0.1f);

            animator.Play("Base Layer.idle", 0, 0.0f);
            animator.Update(0.0f);

            // While the skill lasts, dash and all three combo states play the same shot clip.
            heroAnim.ChangeStateClip("dashAttack", _anglerFishShootClip);
            heroAnim.ChangeStateClip("attackA", _anglerFishShootClip);
            heroAnim.ChangeStateClip("attackAA", _anglerFishShootClip);
            heroAnim.ChangeStateClip("attackAAA", _anglerFishShootClip);


        }

        private void RestoreAnim()
        {
            StartCoroutine(RestoreAnim_Process());
        }

        private void RestoreAnimImmediately()
        {
            animator.Play("Base Layer.idle", 0, 0.0f);
            animator.Update(0.0f);

            heroAnim.ChangeStateClip("dashAttack", _tmpClip[0]);
            heroAnim.ChangeStateClip("attackA", _tmpClip[0]);
            heroAnim.ChangeStateClip("attackAA", _tmpClip[1]);
            heroAnim.ChangeStateClip("attackAAA", _tmpClip[2]);
        }

        private IEnumerator RestoreAnim_Process()
        {
            yield return new WaitForSeconds(0.4f);

            animator.Play("Base Layer.idle", 0, 0.0f);
            animator.Update(0.0f);

            heroAnim.ChangeStateClip("dashAttack", _tmpClip[0]);
            heroAnim.ChangeStateClip("attackA", _tmpClip[0]);
            heroAnim.ChangeStateClip("attackAA", _tmpClip[1]);
            heroAnim.ChangeStateClip("attackAAA", _tmpClip[2]);
        }

        private void ShootAnglerFish()
        {
            StartCoroutine(ShootAnglerFish_Process());
        }
        //发射怒狗鱼
        private IEnumerator ShootAnglerFish_Process()
        {
            yield return new WaitForSeconds(0.1f);
            if (!is_shot)
            {
                Debug.LogError("devtag" + " ShootAnglerFish_Process");
                is_shot = true;
                if (attack_timer <= 0)
                {
                    // Uses the delayed restore, while DestroyObj restores at once.
                    RestoreAnim();
                    isOver = true;
                    destroy_timer = 1.0f;
                }
            }
        }

        private IEnumerator DestroyDelayLong()
        {
            yield return new WaitForSeconds(20.0f);
            Destroy(gameObject);
        }



    }

}
