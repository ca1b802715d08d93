/*
 * Shows a stage title that fades in, holds and fades out. UpdateStageName sets the text and
 * activates the object, which must be active for the coroutine to run, then starts ShowStageName.
 * HideStageName can cut the display short by setting isHide, which the coroutine checks every
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Solvenex
{
    public class StageName : MonoBehaviour
    {
        TextMeshProUGUI stageText;

        private bool isHide = false;

        private float fadeOutTime = 1f;
        private float stayTime = 2f;

        // Use this for initialization
        void Start()
        {
            stageText = GetComponent<TextMeshProUGUI>();
            gameObject.SetActive(false);
        }

        public void UpdateStageName(string stageName)
        {
            isHide = false;
            stageText.text = stageName;
            gameObject.SetActive(true);

            StartCoroutine(ShowStageName());
        }

        public void HideStageName()
        {
            isHide = true;
            Color c = stageText.color;
            c.a = 0;
            stageText.color = c;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Alpha follows sin(t / fadeOutTime × π): with fadeOutTime 1, t 0.25 gives about 0.71 and
        /// t 0.5 gives 1. From t 0.5 the fade holds for stayTime, 2 s, near full alpha, and because
        /// stayTimer is then above 0 the hold happens only once. At t 1 alpha is set to 0 and the
        /// loop ends, leaving the object active.
        /// </summary>
        IEnumerator ShowStageName()
        {
            float fadeOutTimer = 0f;
            float stayTimer = 0;
            bool isStay = false;

            while (true)
            {
                if (isHide)
                {
                    Color c = stageText.color;
                    c.a = 0;
                    stageText.color = c;
                    gameObject.SetActive(false);
                    break;
                }

                if (!isStay)
                {
                    fadeOutTimer += Time.deltaTime;
                    if (fadeOutTimer >= fadeOutTime / 2 && stayTimer == 0)
                    {
                        isStay = true;
                    }
                    if (fadeOutTimer >= fadeOutTime)
                    {
                        Color c = stageText.color;
                        c.a = 0;
                        stageText.color = c;
                        break;
                    }
                    float transparent = Mathf.Sin((fadeOutTimer / fadeOutTime) * Mathf.PI);
                    Color t = stageText.color;
                    t.a = transparent;
                    stageText.color = t;
                }
                else
                {
                    stayTimer += Time.deltaTime;
                    if (stayTimer >= stayTime)
                    {
                        isStay = false;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
