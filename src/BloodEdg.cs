/*
 * Drives a full-screen red edge overlay for the locally owned heroes. Each frame Update finds the
 * owned hero with the lowest current HP and tints the edge more strongly as that HP falls below
 * half, optionally pulsing with the heartbeat. A CharacterBeAttacked notification for an owned
 * hero switches Update into a 0.4-second blink instead. Start must run first, since it subscribes
 * to the attack subject and caches the system and the edge image that the other methods use;
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

namespace Solvenex
{
    /// <summary>
    /// 受伤时出现的红色光圈效果
    /// </summary>
    public class BloodEdg : MonoBehaviour, Observer
    {
        /// <summary>
        /// Divisor that turns 0-255 channel values into Unity's 0-1 colour range, so the red of 130
        /// becomes about 0.51.
        /// </summary>
        private const float maxValue = 255f;

        private DDSystem ddSystem;
        private Image edgImage;
        private Color startColor = new Color(130 / maxValue, 0, 0, 0);      //初始颜色
        /// <summary>
        /// alphaMax is the peak extra alpha of a hit blink and alphaMaxByHp is the peak low-HP
        /// alpha, both on the 0-255 scale.
        /// </summary>
        private int alphaMax = 180;
        private int alphaMaxByHp = 180;
        private float heartBeatTimer;
        private bool isPlayHeartbeat;

        private float blinkTimer;
        /// <summary>
        /// The heartbeat pulse follows sin(π·t/0.51), so one full swing takes about 1.02 s and adds
        /// up to ±0.25 alpha.
        /// </summary>
        private float heartBeatTime = 0.51f;
        private float heartBeatAddAlpha = 0.25f;
        private float blinkTime = 0.4f;
        private bool m_isBeAttack;
        private Vector3 farPos = new Vector3(5000, 5000, 5000);

        void Start()
        {
            CharacterBeAttackedSub.GetInstance().addObserver(this);
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            edgImage = transform.Find("edg").GetComponent<Image>();
            edgImage.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;

        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.CharacterBeAttacked:
                    AttackInfo attackInfo = (AttackInfo)obEvent.obj;

                    BeAttack(attackInfo.injurer.GetComponent<Hero>());
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless at least one non-null hero in the system is owned locally; null
        /// entries in heros are skipped.
        /// </summary>
        void Update()
        {
            bool isOwner = false;
            foreach (var hero in ddSystem.heros)
            {
                if (hero == null)
                {
                    continue;
                }
                if (hero.IsOwner)
                {
                    isOwner = true;
                    break;
                }
            }
            if (isOwner == false)
            {
                return;
            }
            if (m_isBeAttack == false)
            {
                // Picks the owned hero with the smallest CurrentHp; on a tie the first one in list
                // order is kept.
                Hero hero = null;
                foreach (var h in ddSystem.heros)
                {
                    if (h == null)
                    {
                        continue;
                    }
                    if (h.IsOwner == false)
                    {
                        continue;
                    }
                    if (hero == null)
                    {
                        hero = h;
                    }
                    else
                    {
                        if (h.propertiesInspector.CurrentHp < hero.propertiesInspector.CurrentHp)
                        {
                            hero = h;
                        }
                    }
                }
                // Example: 25 of 100 HP gives 0.25, so alpha = cos(π/8)·180/255 ≈ 0.65. At 50% HP
                // or more the low-HP tint is switched off.
                float hpPercent = (float)hero.propertiesInspector.CurrentHp / hero.propertiesInspector.maxHp;

                if (hpPercent < 0.5f)
                {
                    startColor.a = Mathf.Cos(hpPercent * Mathf.PI / 2) * alphaMaxByHp / maxValue;
                }
                else
                {
                    startColor.a = 0f;
                }
                if (isPlayHeartbeat)       //是否播放心跳音效
                {
                    heartBeatTimer += Time.deltaTime;
                    startColor.a += heartBeatAddAlpha * Mathf.Sin(Mathf.PI * heartBeatTimer / heartBeatTime);
                }
                edgImage.color = startColor;
            }
            else
            {
                // Blink: alpha rises by sin(π·t/0.4) on top of the HP-based base, peaking at 0.2 s
                // with about +0.71, and red is raised by half the base alpha. Once 0.4 s has
                // passed the flag clears and the next frame goes back to the HP tint.
                blinkTimer += Time.deltaTime;

                Color tarColor = new Color(startColor.a / 2, 0f, 0f, Mathf.Sin(blinkTimer / blinkTime * Mathf.PI) * alphaMax / maxValue) + startColor;
                edgImage.color = tarColor;
                if (blinkTimer >= blinkTime)
                {
                    m_isBeAttack = false;
                }
            }
        }

        /// <summary>
        /// 是否播放心跳声音
        /// </summary>
        /// <param name="isPlay"></param>
        public void IsPlayHeartBeat(bool isPlay)
        {
            isPlayHeartbeat = isPlay;
        }

        /// <summary>
        /// 受到伤害，产生鲜血覆盖在屏幕上的效果（持续0.4秒，闪烁一次）
        /// </summary>
        private void BeAttack(Hero hero)
        {
            // Hits on heroes that are not owned locally are ignored. A new hit during a blink
            // restarts the 0.4 s blink from zero.
            if (!hero.IsOwner)
                return;
            m_isBeAttack = true;
            blinkTimer = 0;
        }

        /// <summary>
        /// Coroutine form of the blink branch in Update. It keeps its own local timer, advances
        /// once per end of frame and clears m_isBeAttack when blinkTime is reached.
        /// </summary>
        private IEnumerator BloodChange()
        {
            float blinkTimer = 0;
            while (true)
            {
                blinkTimer += Time.deltaTime;

                Color tarColor = new Color(startColor.a / 2, 0f, 0f, Mathf.Sin(blinkTimer / blinkTime * Mathf.PI) * alphaMax / maxValue) + startColor;
                edgImage.color = tarColor;
                if (blinkTimer >= blinkTime)
                {
                    m_isBeAttack = false;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Parks the overlay off-screen, stops the heartbeat sound that Show starts and clears the
        /// tint before deactivating the object.
        /// </summary>
        public void Hide()
        {
            transform.localPosition = farPos;
            if (isPlayHeartbeat)
            {
                ddSystem.audioMgr.stopSoundEffect("character_heartbeat");     //心跳声音
            }

            edgImage.color = Color.clear;
            gameObject.SetActive(false);
        }

        public void Show()
        {
            transform.localPosition = Vector3.zero;
            if (isPlayHeartbeat)
            {
                ddSystem.audioMgr.playSoundEffect("character_heartbeat", true, false, true);  //心跳声音
            }
            gameObject.SetActive(true);
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        /// <summary>
        /// Detaches from the attack subject; OnDestroy calls this so that no notification reaches a
        /// destroyed component.
        /// </summary>
        public void ClearSelfFromSub()
        {
            CharacterBeAttackedSub.GetInstance().removeObserver(this);
        }
    }
}
