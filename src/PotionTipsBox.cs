/*
 * Shows one white tip text for 3 seconds, then fades it out over 0.5 seconds along a cosine curve
 * and moves the box off-screen. Hide cuts this short and deactivates the object. ShowTip never
 * moves the box, so the caller sets its on-screen position.
 */
using UnityEngine;
using TMPro;

namespace Solvenex
{
    public class PotionTipsBox : MonoBehaviour
    {

        private Vector3 farPos = new Vector3(-5000, 0, 0);
        private TextMeshProUGUI tip_text;

        /// <summary>
        /// showIntroTimer counts down the fully visible time; after that, hideIntroTimer counts up
        /// through the fade.
        /// </summary>
        private bool isShowIntro = false;
        private float showIntroTime = 3;
        private float showIntroTimer = 0;
        private float hideIntroTime = 0.5f;
        private float hideIntroTimer = 0;
        private void Start()
        {
            tip_text = transform.Find("tips_text").GetComponent<TextMeshProUGUI>();
        }

        private void Update()
        {
            if(isShowIntro)
            {
                showIntroTimer -= Time.deltaTime;
                if(showIntroTimer <= 0)
                {
                    hideIntroTimer += Time.deltaTime;
                    if(hideIntroTimer >= hideIntroTime)
                    {
                        hideIntroTimer = hideIntroTime;
                        isShowIntro = false;
                        transform.localPosition = farPos;
                    }
                    // Alpha is cos(t/0.5 · π/2): at t = 0.25 it is cos(π/4) ≈ 0.71, and once t is
                    // clamped to 0.5 it reaches 0.
                    float alpha = Mathf.Cos(hideIntroTimer / hideIntroTime * Mathf.PI / 2);
                    tip_text.color = new Color(1, 1, 1, alpha);
                }
            }
        }

        public void ShowTip(string tip)
        {
            gameObject.SetActive(true);
            // Looked up here as well, because the box may have been activated by this same call
            // and not yet run Start.
            if(tip_text == null)
            {
                tip_text = transform.Find("tips_text").GetComponent<TextMeshProUGUI>();
            }
            tip_text.text = tip;
            tip_text.color = Color.white;
            isShowIntro = true;
            showIntroTimer = showIntroTime;
            hideIntroTimer = 0;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            hideIntroTimer = hideIntroTime;
            isShowIntro = false;
            transform.localPosition = farPos;
        }
    }
}
