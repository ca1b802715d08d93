/*
 * Keeps a cave ceiling just above the top edge of the orthographic main camera, raising it
 * slightly more the higher the camera sits between the stage's lowest camera height and its upper
 * ground. Start reads the stage bounds once, and LateUpdate follows the camera after it has moved
 * for the frame. The roof freezes while the stage controller reports a stage change.
 */
using UnityEngine;

namespace Solvenex
{
    public class CaveRoofView : MonoBehaviour {

        #region private and protected fields.

        private Camera main_camera;
        private float camera_half_height;
        private Vector3 roof_pos;
        private float camera_min_y;
        private float camera_delta_y;
        private const float roof_offset_y = 0.2f;

        // 天花板位移的整体偏移量
        public float roof_const_offset = 0.65f;

        DDSystem ddSystem;

        bool isInit;
        bool isStop;

        #endregion

        #region mono behaviour methods
        void Start () {
            main_camera = Camera.main;

            camera_half_height = main_camera.orthographicSize;

            roof_pos = transform.position;

            GameStage gameStage = GameObject.Find("stage").GetComponent<GameStage>();
            // This span of camera heights is what the extra offset grows across, from 0 at
            // camera_min_y up to roof_offset_y at up_ground_y.
            camera_delta_y = gameStage.up_ground_y - gameStage.camera_min_y;
            camera_min_y = gameStage.camera_min_y;

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        void LateUpdate () {

            // isInit is set on the first frame with no stage change. isStop is set on the first
            // changing frame after that and cleared on the next quiet frame. Each of these
            // transition frames skips positioning.
            if (!isInit && !ddSystem.stageCtrl.IsStageChanging)
            {
                isInit = true;
                return;
            }

            if (isInit && ddSystem.stageCtrl.IsStageChanging && !isStop)
            {
                isStop = true;
                return;
            }
            
            if (isInit && !ddSystem.stageCtrl.IsStageChanging && isStop)
            {
                isStop = false;
                return;
            }

            if (isStop)
            {
                return;
            }

            if (main_camera == null)
            {
                main_camera = Camera.main;
            }

            // Example: with the camera at camera_min_y the rate is 0 and the roof sits at camera y
            // + half height + 0.65. At up_ground_y the rate is 1 and 0.2 more is added.
            float camera_delta_rate = (main_camera.transform.position.y - camera_min_y) / camera_delta_y;
            float extra_offset = camera_delta_rate * roof_offset_y;

            roof_pos.y = main_camera.transform.position.y + camera_half_height + extra_offset + roof_const_offset;

            transform.position = roof_pos;
        }
        #endregion
    }
}
