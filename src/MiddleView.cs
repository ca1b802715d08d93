/*
 * Repeats a middle-distance backdrop sprite tile_num times in a slightly overlapping row centred
 * on the parent's origin. It then moves the whole row horizontally by the camera's x movement
 * scaled by v_rate. Start builds the row once and widens width to the row length. Update tracks
 * the camera through cam_last_pos and does nothing on frames where the camera has not moved.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class MiddleView : MonoBehaviour {
        
        public float width;
        [SerializeField]
        float init_y;

        List<GameObject> middleV_list;

        // 反向增加相机位移
        public float v_rate = 1;

        // 用以旧方式也就是总数量为整这种场景
        [System.NonSerialized]
        public int tile_num = 1;

        // Use this for initialization
        void Start () {
            middleV_list = new List<GameObject>();
            middleV_list.Add(gameObject);

            // 算出两个方向的之后
            // 以0点为光标中点 向左最大堆积 向右最大拓展
            transform.localPosition = new Vector3(-(width - 0.01f) * (tile_num - 1) / 2f, init_y, 0.5f);

            // Example: width 8 and tile_num 2 give a step of 7.99, with the original at -3.995 and
            // one copy at 3.995; width then becomes 16.
            for (int i = 1; i < tile_num; i++)
            {
                // make child
                GameObject clone = Instantiate(gameObject);
                // Removing MiddleView from the copy keeps it from running Start and building rows
                // of its own.
                DestroyImmediate(clone.GetComponent<MiddleView>());
                clone.transform.parent = transform.parent;
                clone.transform.localPosition = new Vector3((width - 0.01f) * (i - (tile_num - 1) / 2f), init_y, 0.5f + 0.002f * tile_num);
                middleV_list.Add(clone);
            }

            // 刷新宽度供下次复位判定位置依据
            width = width * tile_num;
        }

        // Update is called once per frame
        void Update () {

            // A zero cam_last_pos only records the camera, so the row doesn't move on that frame.
            if (Vector3.zero == cam_last_pos)
            {
                cam_last_pos = Camera.main.transform.localPosition;
                return;
            }
            if (cam_last_pos == Camera.main.transform.localPosition)
            {
                return;
            }

            // Fallow With Main Camera
            float x_add = (Camera.main.transform.localPosition.x - cam_last_pos.x) * v_rate;

            // Every tile gets the same shift, so the row keeps its spacing.
            for (int i = 0; i < middleV_list.Count; i++)
            {
                Vector3 cur_middleV_pos = middleV_list[i].transform.localPosition;
                cur_middleV_pos.x += x_add;
                middleV_list[i].transform.localPosition = cur_middleV_pos;
            }

            cam_last_pos = Camera.main.transform.localPosition;
        }

        Vector3 cam_last_pos = Vector3.zero;
    }
}
