/*
 * Shows the PVP clock and the opening countdown. Each frame Update writes the mode's current game
 * time as minutes and seconds, and the first time the mode reports overtime it starts an endless
 * pulse on the clock text. Show plays the countdown images from the last to the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class UI_PVPGameUI : MonoBehaviour
    {
        public TextMeshProUGUI time_text;
        public List<Image> countdown_list;

        private DDSystem ddSystem;

        private bool isHadStartOverTimeAnim;

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // The object is renamed at start, and time_text is then looked up by child name,
            // replacing any value assigned in the inspector.
            transform.name = "PVP_GameUI";
            time_text = transform.Find("time_text").GetComponent<TextMeshProUGUI>();
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing is drawn until a PVP mode exists.
            if (ddSystem.pvpMgr.pvpMode == null)
            {
                return;
            }
            // Seconds round up: 75.2 becomes 76, shown as "01 : 16".
            int totalSecond = Mathf.CeilToInt(ddSystem.pvpMgr.pvpMode.CurrentGameTime);
            int minute = totalSecond / 60;
            int second = totalSecond % 60;

            time_text.text = minute.ToString("00") + " : " + second.ToString("00");

            // 如果是超时时间，开启动画
            if (ddSystem.pvpMgr.pvpMode.IsOverTime)
            {
                if (!isHadStartOverTimeAnim)
                {
                    // The flag makes sure only one pulse coroutine is started.
                    isHadStartOverTimeAnim = true;
                    StartCoroutine(OverTimeAnim());
                }
            }
        }

        IEnumerator OverTimeAnim()
        {
            while (true)
            {
                float scale_timer = 0f;
                float scale_duration = 0.4f;
                Vector3 old_scale = time_text.transform.localScale;
                // Each half eases over 0.4 s along a quarter sine. The timer is clamped to the
                // duration, so the grow half ends exactly 0.8 up and the shrink half exactly 0.8
                // down, back at the starting scale.
                while (scale_timer < scale_duration)
                {
                    scale_timer += Time.deltaTime;
                    if (scale_timer >= scale_duration)
                    {
                        scale_timer = scale_duration;
                    }
                    Vector3 cur_scale = time_text.transform.localScale;
                    cur_scale.x = old_scale.x + Mathf.Sin(scale_timer / scale_duration * Mathf.PI / 2f) * 0.8f;
                    cur_scale.y = old_scale.y + Mathf.Sin(scale_timer / scale_duration * Mathf.PI / 2f) * 0.8f;
                    time_text.transform.localScale = cur_scale;
                    yield return new WaitForEndOfFrame();
                }

                scale_timer = 0f;
                old_scale = time_text.transform.localScale;
                while (scale_timer < scale_duration)
                {
                    scale_timer += Time.deltaTime;
                    if (scale_timer >= scale_duration)
                    {
                        scale_timer = scale_duration;
                    }
                    Vector3 cur_scale = time_text.transform.localScale;
                    cur_scale.x = old_scale.x - Mathf.Sin(scale_timer / scale_duration * Mathf.PI / 2f) * 0.8f;
                    cur_scale.y = old_scale.y - Mathf.Sin(scale_timer / scale_duration * Mathf.PI / 2f) * 0.8f;
                    time_text.transform.localScale = cur_scale;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        #region PublicMethod
        public void Show()
        {
            StartCoroutine(CountTimeTimer());
        }

        IEnumerator CountTimeTimer()
        {
            yield return new WaitForEndOfFrame();
            // Runs from countdown_list[3] down to [0], so four images are needed. Each shows fully
            // opaque for 0.4 s, fades along a quarter cosine over about 0.2 s, waits 0.2 s more
            // and is hidden.
            for (int i = 3; i >= 0; i--)
            {
                Image countdown_img = countdown_list[i];
                countdown_img.gameObject.SetActive(true);
                Color cur_color = countdown_img.color;
                cur_color.a = 1f;
                countdown_img.color = cur_color;
                yield return new WaitForSeconds(0.4f);

                float timer = 0;
                float duration = 0.2f;
                while (timer < duration)
                {
                    cur_color = countdown_img.color;
                    float alpha = Mathf.Cos((timer / duration) * Mathf.PI / 2f);
                    if (timer >= duration)
                    {
                        alpha = 0f;
                    }
                    cur_color.a = alpha;
                    countdown_img.color = cur_color;
                    yield return new WaitForEndOfFrame();
                    timer += Time.deltaTime;
                }

                yield return new WaitForSeconds(0.2f);

                countdown_img.gameObject.SetActive(false);
            }
        }
        #endregion PublicMethod
    }
}
