/*
 * Pulses the alpha of a text while it is selected. BeSelected switches the text to to_color and
 * starts the pulse, which Update drives; HideSelected stops the pulse and restores the color the
 * text had when that color was first captured.
 */
using UnityEngine;
using TMPro;
namespace Solvenex
{
    public class TextColorTransition : MonoBehaviour
    {
        float transparentTimer = 0f;
        float transparentTime = 2;
        float waitTimer = 0;
        float waitTime = 0.5f;

        bool isWait = false;

        bool isShowEffect = false;

        public TextMeshProUGUI text;
        public Color to_color;

        private Color origin_color;

        // Use this for initialization
        void Start()
        {
            if (text == null)
                text = GetComponent<TextMeshProUGUI>();
            // A color equal to default(Color) is treated as not yet captured, so only the first
            // capture is kept.
            if (origin_color == default(Color))
                origin_color = text.color;
        }

        // Update is called once per frame
        void Update()
        {
            if (isShowEffect)
            {
                if (!isWait)
                {
                    transparentTimer += RealTime.deltaTime;
                    if (transparentTimer >= transparentTime)
                    {
                        transparentTimer = 0;
                        isWait = true;
                    }

                    // Alpha is |cos(t / 2 × π)| + 0.2: t 0 gives 1.2, t 1 gives 0.2, and t 2 gives
                    // 1.2 again. When the timer reaches 2 it resets, and the alpha for t 0 is held
                    // through a 0.5 second wait.
                    float value = Mathf.Abs(Mathf.Cos((transparentTimer / transparentTime) * Mathf.PI)) + 0.2f;

                    Color t = text.color;
                    t.a = value;
                    text.color = t;
                }
                else
                {
                    waitTimer += RealTime.deltaTime;
                    if (waitTimer >= waitTime)
                    {
                        isWait = false;
                        waitTimer = 0;
                    }
                }
            }
        }

        public void HideSelected()
        {
            if (null == text)
                text = GetComponent<TextMeshProUGUI>();
            if (origin_color == default(Color))
                origin_color = text.color;
            text.color = origin_color;

            // Resetting the timer makes the next BeSelected start the pulse from its peak.
            transparentTimer = 0;
            isShowEffect = false;
        }

        public void BeSelected()
        {
            if (null == text)
                text = GetComponent<TextMeshProUGUI>();
            if (origin_color == default(Color))
                origin_color = text.color;

            isShowEffect = true;
            text.color = to_color;
            transparentTimer = 0;
        }
    }
}
