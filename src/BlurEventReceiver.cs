/*
 * Forwards blur requests to the camera controller held by the DDSystem on the scene object named
 * "system", dropping them on a networked copy that another client owns.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 动作事件的接受者
    /// </summary>
    public class BlurEventReceiver : MonoBehaviour
    {
        private DDSystem ddSystem;

        private bool isHasPun;
        private PhotonView punEnt;

        void Start()
        {
            // Needs a "system" object carrying DDSystem; the PhotonView is optional.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            PhotonView pun = GetComponent<PhotonView>();
            if (pun != null)
            {
                isHasPun = true;
                punEnt = pun;
            }
        }

        [DoNotRenameAttribute]
        void BlurMotionCamera(float blur_time)
        {
            // Only an active PhotonView owned by another client blocks the blur; objects without a
            // PhotonView always pass.
            if (isHasPun && punEnt.isActived == true && punEnt.isMine == false)
            {
                return;
            }

            ddSystem.camCtrl.blurMotionCamera(blur_time);
        }

        [DoNotRenameAttribute]
        void BlurTiltShiftHdr(float blur_time)
        {
            if (isHasPun && punEnt.isActived == true && punEnt.isMine == false)
            {
                return;
            }

            ddSystem.camCtrl.blurTiltShiftHdr(blur_time);
        }
    }
}
