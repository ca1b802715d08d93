/*
 * Shows an elemental enchantment on a weapon. WeaponImbueOn and WeaponImbueOff switch one
 * element's effect object on or off, tint the material of the "noumenon" sprite through
 * _lightVector, and set which way an optional overlay sprite fades; Update then moves the
 * overlay's alpha, shows or hides it by alpha, and switches off stopped particle effects once
 * their last particle has died. The two fade flags and the pending particle list are the state
 * these calls share with Update, and the list exists only after Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class WeaponImbue : MonoBehaviour
    {
        /// <summary>
        /// One effect object per element; when an element's object is null, On and Off for it
        /// return before touching the fade flags or particles.
        /// </summary>
        public GameObject fire_imbue;
        public GameObject ice_imbue;
        public GameObject poison_imbue;
        public GameObject electricity_imbue;

        /// <summary>
        /// Stopped particle systems waiting for Update to switch their objects off once
        /// particleCount reaches 0.
        /// </summary>
        private List<ParticleSystem> ps_wait_to_unactive;

        public enum WeaponImbueType
        {
            fire,
            ice,
            poison,
            electricity,
        }

        /// <summary>
        /// noumenon_sr carries the element tint in its material; imbue_sr is the optional
        /// imbue_effect overlay whose alpha drives its visibility.
        /// </summary>
        private SpriteRenderer noumenon_sr;
        private SpriteRenderer imbue_sr;

        /// <summary>
        /// On sets open and clears close, Off does the reverse, and Update clears each flag when
        /// alpha reaches its bound.
        /// </summary>
        private bool isToOpenImbueSr = false;
        private bool isToCloseImbueSr = false;
        private float delay_close_imbueSr_timer = 0;

        void Start()
        {
            ps_wait_to_unactive = new List<ParticleSystem>();
            // The "noumenon" child is required, as its SpriteRenderer is read unchecked;
            // "noumenon/imbue_effect" is optional and starts hidden and fully transparent.
            noumenon_sr = transform.Find("noumenon").GetComponent<SpriteRenderer>();

            if (transform.Find("noumenon/imbue_effect") != null)
            {
                imbue_sr = transform.Find("noumenon/imbue_effect").GetComponent<SpriteRenderer>();
            }
            if (imbue_sr != null)
            {
                imbue_sr.gameObject.SetActive(false);
                imbue_sr.color = Color.clear;
            }
        }

        void Update()
        {
            // Without an overlay nothing below runs, including the switching off of drained
            // particle systems.
            if (imbue_sr == null)
            {
                return;
            }
            
            // Visibility is set from alpha before this frame's fade step, so the overlay appears
            // one frame after a fade-in leaves 0.
            if (imbue_sr.color.a > 0)
            {
                imbue_sr.gameObject.SetActive(true);
            }
            else
            {
                imbue_sr.gameObject.SetActive(false);
            }


            // At most one drained system is switched off per frame; if two drain together, the
            // second goes on the next frame.
            if (ps_wait_to_unactive.Count > 0)
            {
                ParticleSystem run_out_if_effect = null;
                foreach (ParticleSystem var in ps_wait_to_unactive)
                {
                    if (var.particleCount == 0)
                    {
                        run_out_if_effect = var;
                        break;
                    }
                }
                if (null != run_out_if_effect)
                {
                    ps_wait_to_unactive.Remove(run_out_if_effect);
                    run_out_if_effect.gameObject.SetActive(false);
                }
            }
            // Fade-out lowers alpha by 1 per second, so a full overlay takes about one second; the
            // flag clears once alpha is 0 or below.
            if (isToCloseImbueSr && null != imbue_sr)
            {
                Color temp = imbue_sr.color;
                temp.a -= Time.deltaTime;
                imbue_sr.color = temp;
                if (temp.a <= 0)
                {
                    isToCloseImbueSr = false;
                }
            }
            // Fade-in runs at twice that rate: from 0, alpha reaches 1 after 0.5 s, about 30
            // frames at 60 fps.
            if (isToOpenImbueSr && null != imbue_sr)
            {
                Color temp = imbue_sr.color;
                temp.a += Time.deltaTime*2;
                imbue_sr.color = temp;
                if (temp.a >= 1)
                {
                    isToOpenImbueSr = false;
                }
            }
        }

        //************************
        //
        //打开武器魔化
        //
        //************************
        public void WeaponImbueOn(WeaponImbueType type)
        {
            GameObject imbue_effect_go = null;
            Color target_color = Color.clear;
            // Each case tints the material only if the element's effect object is assigned, and
            // sets the overlay to the element color at alpha 0 so the fade-in starts from
            // transparent.
            switch (type)
            {
            case WeaponImbueType.fire:
                imbue_effect_go = fire_imbue;
                if (null != imbue_effect_go && null != noumenon_sr)
                {
                    noumenon_sr.material.SetVector("_lightVector", new Vector4(1.4f, 1, 1));
                }
                target_color.r = 1;
                target_color.g = 0.4f;
                target_color.b = 0;
                target_color.a = 0;
                if (null != imbue_sr)
                {
                    imbue_sr.color = target_color;
                }
                break;
                
            case WeaponImbueType.ice:
                imbue_effect_go = ice_imbue;
                if (null != imbue_effect_go && null != noumenon_sr)
                {
                    noumenon_sr.material.SetVector("_lightVector", new Vector4(1, 1.2f, 1.4f));
                }
                target_color.r = 0.6f;
                target_color.g = 0.8f;
                target_color.b = 1;
                target_color.a = 0;
                if (null != imbue_sr)
                {
                    imbue_sr.color = target_color;
                }
                break;
                
            case WeaponImbueType.poison:
                imbue_effect_go = poison_imbue;
                if (null != imbue_effect_go && null != noumenon_sr)
                {
                    noumenon_sr.material.SetVector("_lightVector", new Vector4(1, 1.4f, 1));
                }
                target_color.r = 0.23f;
                target_color.g = 1;
                target_color.b = 0.23f;
                target_color.a = 0;
                if (null != imbue_sr)
                {
                    imbue_sr.color = target_color;
                }
                break;
                
            case WeaponImbueType.electricity:
                imbue_effect_go = electricity_imbue;
                if (null != imbue_effect_go && null != noumenon_sr)
                {
                    noumenon_sr.material.SetVector("_lightVector", new Vector4(1.2f, 1f, 1.4f));
                }
                                
                target_color.r = 0.47f;
                target_color.g = 0.2f;
                target_color.b = 1;
                target_color.a = 0;
                if (null != imbue_sr)
                {
                    imbue_sr.color = target_color;
                }
                break;
            default:
                break;
            }
            
            
            // The overlay color set above keeps alpha 0 when this returns, so an unassigned effect
            // leaves the overlay hidden.
            if (null == imbue_effect_go)
            {
                return;
            }

            // Clearing close stops a running fade-out, which would otherwise subtract from the
            // fade-in on the same frames.
            isToCloseImbueSr = false;
            isToOpenImbueSr = true;

            imbue_effect_go.SetActive(true);
            var emission = imbue_effect_go.GetComponent<ParticleSystem>();
            if (emission != null)
            {
                // Taking this system off the pending list keeps Update from switching off an
                // effect that was turned back on before its old particles died.
                ps_wait_to_unactive.RemoveAll(ps => ps == emission);
                emission.Play();
                var cur_start_lifetime = emission.startLifetime;
                emission.startLifetime = cur_start_lifetime;
            }
            return;
        }
        
        
        //************************
        //
        //关闭武器魔化
        //
        //************************
        public void WeaponImbueOff(WeaponImbueType type)
        {
            GameObject imbue_effect_go = null;
            switch (type)
            {
            case WeaponImbueType.fire:
                imbue_effect_go = fire_imbue;
                break;
                
            case WeaponImbueType.ice:
                imbue_effect_go = ice_imbue;
                break;
                
            case WeaponImbueType.poison:
                imbue_effect_go = poison_imbue;
                break;
                
            case WeaponImbueType.electricity:
                imbue_effect_go = electricity_imbue;
                break;
            default:
                break;
            }
            
            if (null == imbue_effect_go)
            {
                return;
            }
            
            // Material and overlay are shared by all elements, so turning off any assigned element
            // resets the tint to (1, 1, 1) and fades the overlay, whichever element is on.
            if (null != noumenon_sr)
            {
                noumenon_sr.material.SetVector("_lightVector", new Vector4(1, 1, 1));
            }

            isToCloseImbueSr = true;
            isToOpenImbueSr = false;

            ParticleSystem particleSys = imbue_effect_go.GetComponent<ParticleSystem>();
            // An effect object without a ParticleSystem has nothing to drain and is switched off at once.
            if (particleSys != null)
            {
                // Stop halts emission but lets live particles finish; Update switches the object
                // off when none remain.
                particleSys.Stop();
                ps_wait_to_unactive.Add(particleSys);
            }
            else
            {
                imbue_effect_go.SetActive(false);
            }
            return;
        }

        /// <summary>
        /// Runs WeaponImbueOff for all four enum values in declaration order, then hides the
        /// overlay object directly.
        /// </summary>
        public void WeaponImbueOffAll()
        {
            //遍历所有属性的魔化
            foreach (WeaponImbueType imbue_type in System.Enum.GetValues(typeof(WeaponImbueType)))
            {
                WeaponImbueOff(imbue_type);
            }
            
            if (imbue_sr != null)
            {
                imbue_sr.gameObject.SetActive(false);
            }
        }

    }
}
