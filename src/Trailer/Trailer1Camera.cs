/*
 * Zooms an orthographic camera in from start_size once StartCam is called, with a speed that eases
 * up to zoom_speed. When the size drops below 5, it stops and has CameraEffectCtrl shake the
 * camera.
 */
using UnityEngine;

namespace Trailer {
    public class Trailer1Camera : MonoBehaviour {
        public float start_size;
        public float zoom_speed;
        public float zoom_speedup_duration;

        private bool isStart = false;
        private bool isOver = false;

        private float zoom_speedup_timer = 0;

        Camera m_camera;

        void Start() {
            m_camera = GetComponent<Camera>();
            m_camera.orthographicSize = this.start_size;
        }

        void Update() {
            if (isStart == false) {
                return;
            }
            if (isOver) {
                return;
            }
            float zoom_curve_x = zoom_speedup_timer / zoom_speedup_duration;
            // The speed is zoom_speed·sin(π/2·t/duration): 0 on the first frame, about
            // 0.707·zoom_speed halfway, and full speed once the timer stops growing.
            float zoom_speed_cal = zoom_speed * Mathf.Sin(zoom_curve_x * Mathf.PI / 2);
            if (zoom_speedup_timer < zoom_speedup_duration) {
                zoom_speedup_timer += Time.deltaTime;
            }
            float cam_size = m_camera.orthographicSize;
            cam_size -= Time.deltaTime * zoom_speed_cal;

            m_camera.orthographicSize = cam_size;
            if (cam_size < 5.0f) {
                isOver = true;
                OverCam();
            }
        }
        private void OverCam() {
            GetComponent<Camera>().GetComponent<Solvenex.CameraEffectCtrl>().shakeCam(2.0f, 0.2f);
        }

        public void StartCam() {
            isStart = true;
        }
    }
}
