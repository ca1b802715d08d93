/*
 * Animates a three-layer cloud backdrop and an optional moon. Each layer follows the main camera
 * by its own fraction of the camera's movement, while individual clouds drift right and wrap back
 * to the left bound. Start jitters every listed cloud, and after a one-second delay StartDelay
 * widens the wrap bounds from the camera controller and enables LateUpdate. LateUpdate shifts the
 * near, middle and far children by the camera's frame delta, then moves the moon, then drifts the
 * clouds. isStopCloud starts true, so following and drift stay off until IsStopCloud is set false;
 * the moon still follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class CloudView : MonoBehaviour
    {
        /// <summary>
        /// Clouds of the near layer; each drifts at nearby_speed_x and wraps between camera_min_x
        /// and camera_max_x, compared in its local x.
        /// </summary>
        public List<GameObject> nearby_list;
        public List<GameObject> distant_list;

        Transform nearby_transform;
        Transform middle_transform;
        Transform distant_transform;

        public Transform moon;

        // left to right
        float max_z_order = 12;

        // left to right
        public float nearby_speed_x = 0.08f;
        public float distant_speed_x = 0.03f;

        public float nearby_fallowCam_speed_y = 0.05f;
        /// <summary>
        /// Fraction of each camera step the near layer copies: at 0.8 it keeps 80% of the step, so
        /// on screen it slides back by the other 20%.
        /// </summary>
        public float nearby_fallowCam_speed_x = 0.8f;

        public float distant_followCam_speed_y = 0.02f;
        /// <summary>
        /// The middle and far layers both use these values; at 0.99 they move almost with the
        /// camera and look nearly fixed.
        /// </summary>
        public float distant_followCam_speed_x = 0.99f;

        /// <summary>
        /// Left at 0 unless set in the inspector, so by default the moon follows only vertically,
        /// at 95% of each camera step.
        /// </summary>
        public float moon_followCam_speed_x;
        public float moon_followCam_speed_y = 0.95f;

        /// <summary>
        /// Wrap bounds in the clouds' local x. StartDelay only ever widens them, to at least 13
        /// left of and 2 right of the camera controller's limits.
        /// </summary>
        public float camera_min_x;
        public float camera_max_x;

        /// <summary>
        /// Zero means no camera position has been recorded yet. While the camera sits exactly at
        /// the origin, LateUpdate keeps recording and moves nothing.
        /// </summary>
        Vector3 cam_last_pos = Vector3.zero;

        bool isStopCloud = true;

        bool isStart = false;

        public Transform NearbyTransform
        {
            get
            {
                return nearby_transform;
            }
        }

        public Transform MiddleTransform
        {
            get
            {
                return middle_transform;
            }
        }

        void Start()
        {
            // Init
            int i = 0;

            nearby_transform = transform.Find("near");
            middle_transform = transform.Find("middle");
            distant_transform = transform.Find("far");

            // Each axis of every cloud gets its own random shift between -1 and 1, so the layout
            // differs per run.
            for (i = 0; i < nearby_list.Count; i++)
            {
                GameObject temp = nearby_list[i];
                Vector3 cur_pos = temp.transform.localPosition;
                float x_offset = cur_pos.y + Random.Range(-1f, 1f);
                float x_size_offset = cur_pos.z + Random.Range(-1f, 1f);
                float y = cur_pos.x + Random.Range(-1f, 1f);
                temp.transform.localPosition = new Vector3(y, x_offset, x_size_offset);
            }

            for (i = 0; i < distant_list.Count; i++)
            {
                GameObject temp = distant_list[i];
                Vector3 cur_pos = temp.transform.localPosition;
                float x_offset = cur_pos.y + Random.Range(-1f, 1f);
                float x_size_offset = cur_pos.z + Random.Range(-1f, 1f);
                float y = cur_pos.x + Random.Range(-1f, 1f);
                temp.transform.localPosition = new Vector3(y, x_offset, x_size_offset);
            }

            // The wrap bounds and isStart are set only after the one-second wait, so LateUpdate
            // does nothing until then.
            StartCoroutine(StartDelay());
        }

        IEnumerator StartDelay()
        {
            // Delay For Wind Node Start
            yield return new WaitForSeconds(1f);

            DDSystem dds = GameObject.Find("system").GetComponent<DDSystem>();

            // Example: with a controller cam_min_x of 0, camera_min_x becomes -13 unless it is
            // already lower.
            if (camera_min_x > dds.camCtrl.cam_min_x - 13)
            {
                camera_min_x = dds.camCtrl.cam_min_x - 13;
            }

            if (camera_max_x < dds.camCtrl.cam_max_x + 2)
            {
                camera_max_x = dds.camCtrl.cam_max_x + 2;
            }

            isStart = true;
        }

        public bool IsStopCloud
        {
            get
            {
                return isStopCloud;
            }

            set
            {
                isStopCloud = value;
            }
        }

        void LateUpdate()
        {
            if (!isStart)
            {
                return;
            }

            // Follow With Main Camera
            if (Vector3.zero == cam_last_pos)
            {
                cam_last_pos = Camera.main.transform.localPosition;
                return;
            }

            float x_cam_add = 0;
            float y_cam_add = 0;

            // Layers are moved by the camera's per-frame delta rather than placed from its
            // position, so their own starting offsets are kept.
            if (cam_last_pos != Camera.main.transform.localPosition)
            {
                x_cam_add = Camera.main.transform.localPosition.x - cam_last_pos.x;
                y_cam_add = Camera.main.transform.localPosition.y - cam_last_pos.y;

                if (!IsStopCloud)
                {
                    // Nearby
                    Vector3 nearby_pos = nearby_transform.localPosition;
                    nearby_pos.x += x_cam_add * nearby_fallowCam_speed_x;
                    nearby_pos.y += y_cam_add * nearby_fallowCam_speed_y;
                    nearby_transform.localPosition = nearby_pos;

                    // Middle
                    Vector3 middle_pos = middle_transform.localPosition;
                    middle_pos.x += x_cam_add * distant_followCam_speed_x;
                    middle_pos.y += y_cam_add * distant_followCam_speed_y;
                    middle_transform.localPosition = middle_pos;

                    // distant
                    Vector3 distant_pos = distant_transform.localPosition;
                    distant_pos.x += x_cam_add * distant_followCam_speed_x;
                    distant_pos.y += y_cam_add * distant_followCam_speed_y;
                    distant_transform.localPosition = distant_pos;
                }

                // if not in cave
                // add moon pos
                if (moon != null && y_cam_add < 1)
                {
                    // add moon pos
                    Vector3 moon_pos = moon.localPosition;
                    // The moon follows only on frames where the camera rose less than 1 unit,
                    // falls included, and it does so even when IsStopCloud is true.
                    moon_pos.x += x_cam_add * moon_followCam_speed_x;
                    moon_pos.y += y_cam_add * moon_followCam_speed_y;
                    moon.localPosition = moon_pos;
                }
            }

            // Recorded every frame, also while clouds are stopped, so resuming does not replay the
            // camera movement made while stopped.
            cam_last_pos = Camera.main.transform.localPosition;

            if (!IsStopCloud)
            {
                // Left Move
                // IgnoreAddPos
                // Find Out All Max
                // Do Reflect
                int i = 0;

                // nearby
                for (i = 0; i < nearby_list.Count; i++)
                {
                    GameObject temp = nearby_list[i];
                    Vector3 cur_pos = temp.transform.localPosition;

                    // A cloud past camera_max_x jumps to camera_min_x with y and z each nudged by
                    // up to 1, instead of drifting on.
                    if (cur_pos.x > camera_max_x)
                    {
                        // restore pos
                        // random y

                        // Very Slow Y Random
                        float y_offset = cur_pos.y + Random.Range(-1f, 1f);
                        // 稍微在z也加一点点随机
                        float z_offset = cur_pos.z + Random.Range(-1f, 1f);

                        temp.transform.localPosition = new Vector3(camera_min_x, y_offset, z_offset);
                    }
                    else
                    {
                        // normal move
                        if (cur_pos.z < 0)
                        {
                            cur_pos.z = 0;
                        }
                        // Speed scales with cos(z / 12), and negative z is first clamped to 0.
                        // With the default speed, z 0 moves 0.08 per second, z 6 about 0.07 and z
                        // 12 about 0.043. Past z of about 18.85 the cosine turns negative and the
                        // cloud drifts left.
                        cur_pos.x += Mathf.Cos(cur_pos.z / max_z_order) * nearby_speed_x * Time.deltaTime;
                        temp.transform.localPosition = cur_pos;
                    }
                }

                // distant
                for (i = 0; i < distant_list.Count; i++)
                {
                    GameObject temp = distant_list[i];
                    Vector3 cur_pos = temp.transform.localPosition;

                    if (cur_pos.x > camera_max_x)
                    {
                        // restore pos
                        // random y
                        // Very Slow Y Random
                        float y_offset = cur_pos.y + Random.Range(-1f, 1f);
                        // 稍微在z也加一点点随机
                        float z_offset = cur_pos.z + Random.Range(-1f, 1f);

                        temp.transform.localPosition = new Vector3(camera_min_x, y_offset, z_offset);
                    }
                    else
                    {
                        // normal move
                        if (cur_pos.z < 0)
                        {
                            cur_pos.z = 0;
                        }
                        // Same drift rule as the near clouds, scaled by distant_speed_x, so with
                        // the defaults a far cloud at z 0 moves 0.03 per second.
                        cur_pos.x += Mathf.Cos(cur_pos.z / max_z_order) * distant_speed_x * Time.deltaTime;
                        temp.transform.localPosition = cur_pos;
                    }
                }
            }
        }
    }
}
