/*
 * Animates one picked-up coin on the game UI canvas for the hero who took it. After CoinMgr hands
 * it out and SetImage gives it a value and owner, Update eases it to a point above the hero's
 * body. It then either turns into soul, when the owner has a soul potion and the coin was not a
 * far drop, or spins and spawns one GetMoneyFlyAnim per unit of value. Both paths end in
 * DestroySelf, which parks it inactive under CoinMgr with isCanReuse set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
    public class GetMoneyAnim : MonoBehaviour
    {
        private float timer;

        /// <summary>
        /// Seconds taken by the climb to the head.
        /// </summary>
        float move_to_head_time = 0.4f;

        //回転スピード
        float rotate_speed = 360;

        float rotate_time = 0.5f;

        bool move_to_head = true;

        bool isRotate = false;

        private DDSystem ddSystem;

        [System.NonSerialized]
        public bool isGetBefore = false;

        /// <summary>
        /// World-unit offset from the body position where the climb ends.
        /// </summary>
        Vector3 move_to_head_offset_pos = new Vector3(0.7f,0.9f,0f);

        Hero owner;

        int value = 1;

        [System.NonSerialized]
        public bool isCanReuse = false;

        /// <summary>
        /// Off-screen parking spot used while waiting or pooled.
        /// </summary>
        Vector3 farPos = new Vector3(10000,10000,0);

        void Start()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Pooled, or not yet given an owner: there is nothing to animate.
            if (isCanReuse == true)
                return;

            if (owner == null)
                return;

            if (move_to_head)
            {
                timer += Time.deltaTime;
                if (timer >= move_to_head_time)
                {
                    // The soul branch stops both phases and lets the coroutine finish; otherwise
                    // the timer restarts for the spin.
                    if (owner.isHadSoulPotion && isGetBefore == false)
                    {
                        move_to_head = false;
                        StartCoroutine(BornSoulEffect());
                    }
                    else
                    {
                        timer = 0;
                        move_to_head = false;
                        isRotate = true;
                    }
                    return;
                }
                // Sine easing: halfway through, at 0.2 seconds, the offset is about 0.71 of its
                // full value, moving fast at first and slowing at the end.
                float x = move_to_head_offset_pos.x * Mathf.Sin(timer / move_to_head_time * Mathf.PI * 0.5f);
                float y = move_to_head_offset_pos.y * Mathf.Sin(timer / move_to_head_time * Mathf.PI * 0.5f);

                // Re-projected every frame from the main camera into the UI camera, so the icon
                // follows the hero as it moves.
                Vector3 headPos = owner.transform.Find("noumenon/body").position + new Vector3(x, y);
                Vector3 screenPos = Camera.main.WorldToScreenPoint(headPos);
                Vector3 target_pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPos);
                transform.position = target_pos;
            }
            else if (isRotate)
            {
                timer += Time.deltaTime;
                if (timer >= rotate_time)
                {
                    timer = 0;
                    isRotate = false;
                    StartCoroutine(BornFlyCoin());
                    return;
                }
                // Eases the yaw from 0 to 360 degrees over 0.5 seconds, one full turn.
                float x = rotate_speed * Mathf.Sin(timer / rotate_time * Mathf.PI * 0.5f);
                transform.localRotation = Quaternion.Euler(0, x,0);
                Vector3 headPos = owner.transform.Find("noumenon/body").position + move_to_head_offset_pos;
                Vector3 screenPos = Camera.main.WorldToScreenPoint(headPos);
                Vector3 target_pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPos);
                transform.position = target_pos;
            }
       
        }

        public void SetImage(int value,Hero owner)
        {
            this.value = value;
            this.owner = owner;
        }


        IEnumerator BornSoulEffect()
        {
            GameObject effect = ddSystem.effectsMgr.getEffectByName("coinToSoulEffect");
            effect.transform.parent = owner.NoumenonTransform;
            Vector3 pos = owner.transform.position;
            pos.y -= 0.1f;
            effect.transform.position = pos;

            // Hides the icon at once while the effect plays.
            DelayDestroyCoin();

            yield return new WaitForSeconds(2f);

            // The hero can be gone after the two-second wait.
            if (owner == null)
                yield break;

            BagSystem bag = ddSystem.bagMgr.GetBagSystem(owner.NetId);
            if (bag != null)
            {
                bag.UpdateMoney();
                // Converts the value into soul and records it, after refreshing the money display.
                StatisticsData.Instance.GetStatisticsPersonalData(owner.UserUniqueID).pick_soul += value;
                bag.AddSoul(value);
            }
            DestroySelf();
        }

        IEnumerator BornFlyCoin()
        {
            if (owner == null)
                yield break;

            // Spawns one fly coin every 0.1 seconds: a value of 3 spawns them at 0, 0.1 and 0.2
            // seconds.
            for (int i = 0; i < value; i++)
            {
                GetMoneyFlyAnim temp = ddSystem.coinMgr.GetMoneyFlyAnimObj();
                temp.transform.localPosition = this.transform.localPosition;
                temp.Init(owner);
                if (i == value - 1)
                {
                    // After the last fly coin, this object is parked under CoinMgr and waits 2
                    // seconds for them before refreshing the bag and returning to the pool.
                    this.transform.SetParent(ddSystem.coinMgr.transform);
                    this.transform.localPosition = farPos;
                    yield return new WaitForSeconds(2f);
                    if (owner != null)
                    {
                        BagSystem bag = ddSystem.bagMgr.GetBagSystem(owner.NetId);
                        if (bag)
                        {
                            bag.UpdateMoney();
                        }
                    }
                    DestroySelf();
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

           
        }

        private void DelayDestroyCoin()
        {
            this.transform.localPosition = farPos;
        }


        [DoNotRename]
        private void DestroySelf()
        {
            isGetBefore = false;
            isCanReuse = true;
            owner = null;

            //返回缓存池
            this.transform.SetParent(ddSystem.coinMgr.transform);
            this.transform.localPosition = farPos;
            transform.gameObject.SetActive(false);
        }

        public void ReUse()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            // Without the canvas it returns at once, with isCanReuse unchanged.
            if (UIMgr.Instance.gameUICanvas == null)
                return;

            isCanReuse = false;
            this.transform.SetParent(UIMgr.Instance.gameUICanvas.transform);
            // The first sibling is drawn before, and so behind, the other canvas children.
            transform.SetAsFirstSibling();
            this.transform.localScale = Vector3.one;
            transform.gameObject.SetActive(true);

            // Resets to the climb phase.
            isRotate = false;
            move_to_head = true;
            timer = 0;
        }


    }
}
