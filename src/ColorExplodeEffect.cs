/*
 * A reusable explosion effect made of inner particles, smoke particles and a light. init resets
 * the timers and restarts both particle systems, and SetColor tints all three parts. Update counts
 * down the duration, stops emission and the light when it ends, then waits one more second before
 * setting can_reues.
 */
using UnityEngine;

namespace Solvenex
{
    public class ColorExplodeEffect : Effect
    {
        public ParticleSystem partical_inner;
        public ParticleSystem partical_smoke;
        public Light partical_light;

        public float duration;
        float duration_timer;
        float stop_timer;

        public override void init()
        {
            base.init();

            // The duration is copied so it can be counted down on each use. With a duration of 2,
            // emission stops about 2 s after init and can_reues is set about 1 s later.
            duration_timer = duration;
            stop_timer = 0;

            partical_inner.Clear();
            partical_inner.Play();
            partical_inner.startLifetime = partical_inner.startLifetime;

            partical_smoke.Clear();
            partical_smoke.Play();
            partical_smoke.startLifetime = partical_smoke.startLifetime;
        }

        public void SetColor(Color color)
        {
            // The inner particles take the colour at 50% alpha, while the smoke and light take it
            // unchanged. The light is switched on here and off when the duration ends.
            Color c = color;
            c.a = 0.5f;
            partical_inner.startColor = c;
            partical_smoke.startColor = color;
            partical_light.color = color;
            partical_light.enabled = true;
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();

            // Once reusable, both countdowns freeze until init clears can_reues. If duration is
            // zero or less, neither countdown starts, so this Update never sets can_reues.
            if (can_reues)
            {
                return;
            }

            if (duration_timer > 0)
            {
                duration_timer -= Time.deltaTime;
                if (duration_timer <= 0)
                {
                    partical_inner.Stop();
                    partical_smoke.Stop();
                    partical_light.enabled = false;

                    stop_timer = 1;
                }
            }

            if (stop_timer > 0)
            {
                stop_timer -= Time.deltaTime;
                if (stop_timer <= 0)
                {
                    can_reues = true;
                }
            }
        }
    }
}
