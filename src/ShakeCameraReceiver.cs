/*
 * Turns named shake requests into camera shakes and controller rumble. All handlers except the two
 * self-controller ones first drop the request when the object's Hero has "phantom" in its name or
 * is a networked copy owned by another client; objects without a Hero always pass. Camera handlers
 * fetch CameraCtrl from the main camera when DDSystem lacks one and store it there, and the
 * parameterised handlers read time and amount from an underscore-separated string.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 动作事件的接受者
    /// </summary>
    public class ShakeCameraReceiver : MonoBehaviour
    {
        private DDSystem ddSystem;

        private Hero hero;
        
        /// <summary>
        /// ddSystem stays null without a "system" object and hero stays null without a Hero
        /// component; a null hero turns off the phantom and ownership checks.
        /// </summary>
        void Start()
        {
            GameObject system=GameObject.Find("system");
            if (system != null) {
                ddSystem = system.GetComponent<DDSystem>();
            }
            hero = GetComponent<Hero>();
        }

        [DoNotRenameAttribute]
        void ShakeCamera()
        {
            if (hero != null) {
                // Contains is ordinal and case-sensitive, so "Hero_phantom(Clone)" is skipped but
                // "Phantom" is not.
                if (hero.transform.name.Contains("phantom"))
                    return;
                // Blocks only copies whose active PhotonView belongs to another client, so a
                // remote copy does not shake this client's camera.
                if (hero.photonView.isActived && !hero.photonView.isMine)
                    return;
            }

            // Stored on the shared DDSystem, so later calls and the other camera handlers reuse
            // it.
            if (ddSystem.camCtrl == null)
            {
                ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();
            }
            ddSystem.camCtrl.Shake();
        }

        [DoNotRenameAttribute]
        void ShakeCameraSoft()
        {
            if (hero !=null)
            {
                if (hero.transform.name.Contains("phantom"))
                    return;
                if (hero.photonView.isActived && !hero.photonView.isMine)
                    return;
            }
            if (ddSystem.camCtrl == null)
            {
                ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();
            }
            ddSystem.camCtrl.SoftShake();
        }

        [DoNotRenameAttribute]
        void ShakeCameraWithPara(string time_amount)
        {
            if (hero != null) {
                if (hero.transform.name.Contains("phantom"))
                    return;
                if (hero.photonView.isActived && !hero.photonView.isMine)
                    return;
            }

            // Expects "time_amount": "0.4_0.15" gives shake_time 0.4 and shake_amount 0.15; the
            // invariant culture keeps '.' as the decimal mark on every locale, a string without
            // '_' makes temp[1] throw, and parts after the second are ignored.
            string[] temp = time_amount.Split('_');
            float shake_time = float.Parse(temp[0], System.Globalization.CultureInfo.InvariantCulture);
            float shake_amount = float.Parse(temp[1], System.Globalization.CultureInfo.InvariantCulture);

            // This check comes after parsing, so a malformed string throws even with no DDSystem;
            // a main camera without CameraCtrl just skips the shake.
            if (ddSystem == null) {
                return;
            }
            if (ddSystem.camCtrl == null)
            {
                ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();
            }
            if (ddSystem.camCtrl != null) {
                ddSystem.camCtrl.Shake(shake_time, shake_amount);
            }
        }

        [DoNotRenameAttribute]
        void ShakeController()
        {
            if (hero != null)
            {
                if (hero.transform.name.Contains("phantom"))
                    return;
                if (hero.photonView.isActived && !hero.photonView.isMine)
                    return;
            }

            ddSystem.joystickCtrl.ShakeJoystick(0.3f);
        }

        [DoNotRenameAttribute]
        void ShakeControllerSoft()
        {
            if (hero != null)
            {
                if (hero.transform.name.Contains("phantom"))
                    return;
                if (hero.photonView.isActived && !hero.photonView.isMine)
                    return;
            }

            ddSystem.joystickCtrl.SoftShakeJoystick(0.3f);
        }

        [DoNotRenameAttribute]
        void ShakeControllerWithPara(string time_amount)
        {
            if (hero != null)
            {
                if (hero.transform.name.Contains("phantom"))
                    return;
                if (hero.photonView.isActived && !hero.photonView.isMine)
                    return;
            }

            // Same "time_amount" format as ShakeCameraWithPara; the parsed amount goes to both the
            // second and third ShakeJoystick arguments.
            string[] temp = time_amount.Split('_');
            float shake_time = float.Parse(temp[0], System.Globalization.CultureInfo.InvariantCulture);
            float shake_amount = float.Parse(temp[1], System.Globalization.CultureInfo.InvariantCulture);

            ddSystem.joystickCtrl.ShakeJoystick(shake_time, shake_amount, shake_amount);
        }


        [DoNotRenameAttribute]
        void ShakeSelfController(float shakeTime)
        {
            // Reads Hero again rather than using the cached field, has no phantom or ownership
            // check, and hands the time straight to Hero.ShakeJoystick.
            Hero hero = this.GetComponent<Hero>();
            if (hero != null)
            {
                hero.ShakeJoystick(shakeTime);
            }
        }

        [DoNotRenameAttribute]
        void ShakeSelfControllerSoft(float shakeTime)
        {
            // Soft counterpart of ShakeSelfController, likewise without the phantom and ownership
            // checks.
            Hero hero = this.GetComponent<Hero>();
            if (hero != null)
            {
                hero.ShakeJoystickSoft(shakeTime);
            }
        }
    }
}
