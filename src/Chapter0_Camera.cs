using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// The camera of the prologue (chapter 0): it shakes while Death is summoned or sent away.
    /// </summary>
    public class Chapter0_Camera : MonoBehaviour
    {
        public float shake_time = 1.5f;

        public float shake_amount = 0.1f;

        private CameraCtrl camCtrl;

        private void Shake()
        {
            if (camCtrl == null)
            {
                camCtrl = GetComponent<CameraCtrl>();
            }
            if (camCtrl != null)
            {
                camCtrl.Shake(shake_time, shake_amount);
            }
        }

        public void SummonMonster()
        {
            Shake();
        }

        public void HideMonster()
        {
            Shake();
        }
    }
}
