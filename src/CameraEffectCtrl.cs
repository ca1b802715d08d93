/*
 * Drives a set of image-effect components on this camera object, plus a position shake, each as a
 * small timed animation. Awake caches the effect components once. Public trigger methods set a
 * flag and timer or duration fields and enable the matching component. Update then advances every
 * animation each frame, clearing the flag when its time runs out and disabling the component for
 * some effects. Each effect has its own fields, so several can run at once. The shake keeps its
 * own baseline, so outside movement of the camera during a shake is carried along rather than
 * overwritten.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;


namespace Solvenex
{
    public class CameraEffectCtrl : MonoBehaviour
    {
        private BlurOptimized blur;
        private bool        isBlur;

        private CameraMotionBlur blurMotion;
        private bool        isBlurMotion;
        private float       blurMotion_timer;

        private TiltShift   tiltShiftHdr;
        private bool        isTiltShiftHdr;
        private float       tiltShiftHdr_timer;

        private Twirl       twirl;
        private bool        isTwirl;
        private Vector2     twirl_radius;
        private float       twirl_angle;
        private float       twirl_duration;
        private float       twirl_timer;

        private ScreenOverlay screenOverlay ;
        private bool        isScreenOverlay;
        /// <summary>
        /// Chooses the curve in UpdateScreenOverlay: true raises intensity from 0 to 2, false
        /// lowers it from 2 to 0.
        /// </summary>
        private bool        isFadeIn;
        private float       fade_timer;
        private float       fade_duration;

        private VignetteAndChromaticAberration vignette;
        private bool        isVignette;
        private float       vignette_timer;
        private float       vignette_duration;
        private float       vignette_intensity;
        /// <summary>
        /// Selects the vignette curve: true starts at 1+intensity and eases down to 1; false rises
        /// from 1 to 1+intensity at the midpoint and back down.
        /// </summary>
        private bool        vignette_isMutant;

        private Fisheye     fishEye;
        private bool        isFishEye;
        /// <summary>
        /// Direction of the fisheye swing: true moves strengthX up and strengthY down, false the
        /// reverse.
        /// </summary>
        private bool        fishEye_dir;



        public bool IsShaking 
        { 
            get { return isShake;} 
        }
        /// <summary>
        /// Caches the effect components from this GameObject; only blurMotionCamera retries its
        /// lookup when the cached reference is null.
        /// </summary>
        void Awake()
        {
            blur = GetComponent<BlurOptimized>();
            blurMotion = GetComponent<CameraMotionBlur>();
            tiltShiftHdr = GetComponent<TiltShift>();
            twirl = GetComponent<Twirl>();
            screenOverlay = GetComponent<ScreenOverlay>();
            vignette = GetComponent<VignetteAndChromaticAberration>();
            fishEye = GetComponent<Fisheye>();
        }
        /// <summary>
        /// Each effect update does nothing unless its own flag is set, so calling all of them every
        /// frame is cheap.
        /// </summary>
        void Update()
        {
            UpdateBlur();
            UpdateShake();
            UpdateTwirl();
            UpdateScreenOverlay();
            UpdateVignette();
            UpdateFishEye();
        }


        /// <summary>
        /// beforeShake_pos is the rest position the shake jitters around; lastAfterShake_pos is
        /// where this component last put the camera, used to detect outside movement between
        /// frames.
        /// </summary>
        private bool     isShake;
        private float    shakeTimer;
        private float    shakeAmount;
        private Vector3  shakePos = Vector3.zero;
        private Vector3  beforeShake_pos = Vector3.zero;  
        private Vector3  lastAfterShake_pos = Vector3.zero;  
        /// <summary>
        /// Starts or restarts a shake. The amount is scaled by orthographicSize / 6, so the offset
        /// keeps the same share of the screen at any zoom; e.g. amount 0.1 with size 12 gives a
        /// radius of 0.2. A call mid-shake takes the current, already offset position as the new
        /// rest position.
        /// </summary>
        public void shakeCam( float shakeTime=0.15f , float amount = 0.1f  )
        {
            isShake = true;
            shakeTimer = shakeTime;
            shakeAmount = amount*(Camera.main.orthographicSize/6);

            beforeShake_pos = transform.localPosition;
            lastAfterShake_pos = transform.localPosition;
        }
       
        bool UpdateShake()
        {
            if(!isShake)
                return false;

            // Adds movement made by other code since the last frame to the rest position, so the
            // shake follows that movement instead of snapping back.
            beforeShake_pos = beforeShake_pos+(transform.localPosition-lastAfterShake_pos);

            shakeTimer -= Time.deltaTime;
            // While deltaTime is 0 (paused), the offset stays frozen and the shake cannot end.
            if(Time.deltaTime > 0 )
            {
                if(shakeTimer > 0)
                {
                    // Random point within a circle of radius shakeAmount, so only x and y are
                    // offset.
                    shakePos = Random.insideUnitCircle * shakeAmount;  
                    transform.localPosition = beforeShake_pos+ shakePos ; 
                }
                else
                {
                    isShake = false;
                    transform.localPosition = beforeShake_pos;
                }
            }
            lastAfterShake_pos = transform.localPosition;
            return true;
        }


        /// <summary>
        /// Turning blur on resets it to one iteration, no downsampling and size 0. UpdateBlur then
        /// grows the size by 0.8 per second until it passes 2, about 2.5 seconds, and leaves it
        /// there with the component enabled. Turning it off disables it at once.
        /// </summary>
        public void blurCamera(bool isBlur)
        {
            this.isBlur = isBlur;
            if(isBlur)
            {
                blur.enabled = true;
                blur.blurIterations = 1;
                blur.blurSize = 0;
                blur.downsample=0;
            }
            else
            {
                blur.enabled = false;
            }
        }
        /// <summary>
        /// A new call restarts the countdown rather than adding to it.
        /// </summary>
        public void blurMotionCamera(float blurMotion_time)
        {

            isBlurMotion = true;
            blurMotion_timer = blurMotion_time;

            if(null==blurMotion)
                blurMotion = GetComponent<CameraMotionBlur>();   

            blurMotion.enabled = true;
       
        }
        /// <summary>
        /// Uses the same countdown scheme as motion blur, applied to the tilt-shift component.
        /// </summary>
        public void blurTiltShiftHdr(float blurTiltShiftHdr_time)
        {
            isTiltShiftHdr = true;
            tiltShiftHdr_timer = blurTiltShiftHdr_time;
            
            tiltShiftHdr.enabled = true;
        }
        void UpdateBlur()
        {
            if(this.isBlur)
            {
                if(blur.blurSize > 2)
                {
                    isBlur = false;
                }
                else 
                {
                    blur.blurSize += 0.8f*Time.deltaTime;
                }
               
            }
            if(this.isBlurMotion)
            {
                blurMotion_timer -= Time.deltaTime;
                // The effect is disabled once the timer drops below zero, so a time of 0 ends it
                // on the next UpdateBlur.
                if( blurMotion_timer < 0 )
                {
                    this.isBlurMotion = false;
                    blurMotion.enabled = false;
                }
            }

            if(this.isTiltShiftHdr)
            {
                tiltShiftHdr_timer -= Time.deltaTime;
                if( tiltShiftHdr_timer < 0 )
                {
                    this.isTiltShiftHdr = false;
                    tiltShiftHdr.enabled = false;
                }
            }
        }


        /// <summary>
        /// Ignored while a twirl is running, so a second call can neither restart nor change it.
        /// center applies at once; radius, angle and duration are animated by UpdateTwirl from time
        /// 0.
        /// </summary>
        public void TwirlCamera(Vector2 center,Vector2 radius,float angle,float duration)
        {
           if(isTwirl == true)
                return;

            isTwirl = true;

            twirl.center = center;

            twirl_radius     = radius;
            twirl_duration    = duration;
            twirl_angle      = angle;
            twirl_timer      = 0;


            twirl.enabled = true;
        }

        private void UpdateTwirl()
        {
            if( isTwirl == false )
                return;
            
            // factor is elapsed time as a share of duration, from 0 up to just over 1 on the last
            // frame.
            float factor = twirl_timer/twirl_duration;
            float pow = 1;
            // Radius envelope: over the first 30% pow rises along a quarter sine from 0 to 1,
            // holds at 1 in the middle, and falls toward 0 over the last 30%. E.g. factor 0.15
            // gives sin(π/4) ≈ 0.71, and so does factor 0.85.
            if( factor < 0.3f)
            {
                pow = Mathf.Sin((Mathf.PI*0.5f)*(factor/0.3f));
            }
            else if( factor > 0.7f)
            {
                pow = Mathf.Sin((Mathf.PI*0.5f)+(Mathf.PI*0.5f)*((factor-0.7f)/0.3f));
            }
            else 
            {
                pow = 1;
            }
                    
            twirl.radius = twirl_radius*pow;
            // The angle climbs along a quarter sine over the whole duration, reaching full
            // twirl_angle only at the end while the radius is already shrinking.
            twirl.angle = Mathf.Sin((Mathf.PI*0.5f)*factor)*twirl_angle;
            twirl_timer += Time.deltaTime;
            // Everything is zeroed and the component disabled, so the next TwirlCamera starts from
            // a clean state.
            if(twirl_timer > twirl_duration)
            {
                isTwirl = false;
                twirl.center = Vector2.zero;
                twirl.radius = Vector2.zero;
                twirl.angle = 0;
                twirl.enabled = false;
            }
        }

        /// <summary>
        /// Soft-light overlay with no texture, starting at intensity 0. UpdateScreenOverlay raises
        /// it to 2 over duration and then disables the overlay. Either fade call restarts any
        /// running fade, since both share fade_timer.
        /// </summary>
        public void FadeInCamera(float duration)
        {
            isScreenOverlay = true;
            isFadeIn = true; 
            fade_timer = 0;
            fade_duration = duration;


            screenOverlay.blendMode = ScreenOverlay.OverlayBlendMode.SoftLight;
            screenOverlay.intensity = 0;
            screenOverlay.texture = null;

            screenOverlay.enabled = true;
        }
        /// <summary>
        /// Starts at intensity 2 and falls to 0 over duration; unlike the fade in, the overlay
        /// stays enabled afterwards.
        /// </summary>
        public void FadeOutCamera(float duration)
        {
            isScreenOverlay = true;
            isFadeIn = false;
            fade_timer = 0;
            fade_duration = duration;


            screenOverlay.blendMode = ScreenOverlay.OverlayBlendMode.SoftLight;
            screenOverlay.intensity = 2;
            screenOverlay.texture = null;

            screenOverlay.enabled = true;
        } 

        private void UpdateScreenOverlay()
        {
            if(false == this.isScreenOverlay)
                return;

            // Fade in uses 2·sin(π/2·factor); fade out uses 2·sin(π/2 + π/2·factor), which equals
            // 2·cos(π/2·factor). At factor 0.5 both give about 1.41.
            float factor = fade_timer/fade_duration;
            if(isFadeIn)
            {
                screenOverlay.intensity = Mathf.Sin((Mathf.PI/2.0f)*factor)*2.0f;
            }
            else
            {
                screenOverlay.intensity = Mathf.Sin((Mathf.PI/2.0f)+(Mathf.PI/2.0f)*factor)*2.0f;
            }
            fade_timer += Time.deltaTime;
            if(fade_timer > fade_duration )
            {
                isScreenOverlay = false;
                if(isFadeIn)
                {
                    screenOverlay.enabled = false;
                }
            }
        }


        /// <summary>
        /// Ignored while a pulse is running. intensity is the amount added above the base intensity
        /// of 1 over duration seconds.
        /// </summary>
        public void vignetteCamera(float intensity,float duration,bool isMutant)
        {
            if(this.isVignette)
                return;

            this.isVignette = true;

            vignette_timer = 0;
            vignette_duration = duration;
            vignette_intensity = intensity;

            vignette_isMutant = isMutant;


            vignette.enabled = true;
        }

        private void UpdateVignette()
        {
            if(this.isVignette == false)
                return;

            // E.g. intensity 0.5 at factor 0.5 gives 1 + cos(π/4)·0.5 ≈ 1.35 for the mutant curve,
            // and 1 + sin(π/2)·0.5 = 1.5 for the other.
            float factor = vignette_timer/vignette_duration; 
            float val = 1;
            if(vignette_isMutant)
            {
                val = val + Mathf.Cos(Mathf.PI*0.5f*factor)*vignette_intensity;
            }
            else
            {
                val = val + Mathf.Sin(Mathf.PI*1.0f*factor)*vignette_intensity;
            }

            

            vignette.intensity = val;

            vignette_timer += Time.deltaTime;
            // Intensity returns to 1, but the component is left enabled.
            if(vignette_timer > vignette_duration)
            {
                isVignette = false;
                vignette.intensity = 1;
            }
        }
        /// <summary>
        /// Turning on restarts the swing from zero strength, moving strengthX upward first. Turning
        /// off disables the component without resetting the strengths.
        /// </summary>
        public void FishEyeCamera(bool isFish)
        {
            this.isFishEye = isFish;

            if(isFish)
            {
                fishEye.enabled = true;
                fishEye.strengthX = 0;
                fishEye.strengthY = 0;

                fishEye_dir = true;
            }
            else
            {
                fishEye.enabled = false;
            }
        }
        void UpdateFishEye()
        {
            if(this.isFishEye == false)
                return;

            // Direction flips once strengthX passes ±0.1. At 0.1 per second it swings between
            // about -0.1 and 0.1 with a period near 4 seconds, and strengthY always mirrors it
            // with the opposite sign.
            if(fishEye.strengthX > 0.1f)
            {
                fishEye_dir = false;
            }
            else if(fishEye.strengthX < -0.1f)
            {
                fishEye_dir = true;
            }

            if(fishEye_dir)
            {
                fishEye.strengthX += Time.deltaTime*0.1f;
                fishEye.strengthY -= Time.deltaTime*0.1f;    
            }
            else
            {
                fishEye.strengthX -= Time.deltaTime*0.1f;
                fishEye.strengthY += Time.deltaTime*0.1f;  
            }
        }
    }
}
