/*
 * Fades in every SpriteRenderer under this object. Each frame it sets their alpha to the elapsed
 * fraction of fade_time, capped at 1, and stops once fade_time has passed.
 */
using UnityEngine;

namespace Solvenex
{
    public class FadeInObj : MonoBehaviour
    {

        public float fade_time;
        SpriteRenderer[] sr_list;
        // Use this for initialization
        void Start()
        {

            sr_list = GetComponentsInChildren<SpriteRenderer>();
        }

        float timer;

        void LateUpdate()
        {

            // Once the fade is done, later color changes made elsewhere are kept. With fade_time 0
            // this check passes on the first frame, so no fade happens.
            if (timer >= fade_time)
            {
                return;
            }

            timer += Time.deltaTime;

            for (int i = 0; i < sr_list.Length; i++)
            {
                var c = sr_list[i].color;

                c.a = timer / fade_time;

                if (c.a > 1.0f)
                {
                    c.a = 1.0f;
                }

                sr_list[i].color = c;
            }
        }
    }
}
