using System.Collections;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// The camera of the imperial war cutscene (chapter 3): it leaves following the heroes while
    /// the cutscene moves it, and follows them again when the cutscene ends.
    /// </summary>
    public class Chapter3_Camera : MonoBehaviour
    {
        private CameraCtrl camCtrl;
        private IEnumerator moveIEnumerator;

        void Start()
        {
            camCtrl = GetComponent<CameraCtrl>();
            if (camCtrl != null)
            {
                camCtrl.StopCamFollow();
            }
        }

        /// <summary>
        /// Moves sideways at speed_x units a second for move_time seconds.
        /// </summary>
        public void MoveCamera(float speed_x, float move_time)
        {
            if (moveIEnumerator != null)
            {
                StopCoroutine(moveIEnumerator);
            }
            moveIEnumerator = MoveCameraTimer(speed_x, move_time);
            StartCoroutine(moveIEnumerator);
        }

        private IEnumerator MoveCameraTimer(float speed_x, float move_time)
        {
            float timer = 0f;
            while (timer < move_time)
            {
                transform.position += new Vector3(speed_x * Time.deltaTime, 0f, 0f);
                timer += Time.deltaTime;
                yield return null;
            }
            moveIEnumerator = null;
        }

        public void AnimEnd()
        {
            if (moveIEnumerator != null)
            {
                StopCoroutine(moveIEnumerator);
                moveIEnumerator = null;
            }
            if (camCtrl != null)
            {
                camCtrl.StartCamFollow();
            }
        }
    }
}
