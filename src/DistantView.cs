/*
 * Tiles one background sprite tile_num times side by side, centred on the parent's origin. Every
 * frame it shifts all tiles by the camera's horizontal movement times v_rate. Start makes the
 * copies and then multiplies width up to the full strip, and Update compares the camera with the
 * position kept in cam_last_pos. tile_num is not serialized, so it stays 1, with no copies, unless
 * other code sets it before Start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class DistantView : MonoBehaviour {

        // 当初的w/h perspective's is for mini
        public float width;
        [SerializeField]
        float init_y;

        List<GameObject> distanV_list;

        // 反向增加相机位移
        public float v_rate = 1;

        // 用以旧方式也就是总数量为整这种场景
        [System.NonSerialized]
        public int tile_num = 1;

        // Use this for initialization
        void Start () {

            distanV_list = new List<GameObject>();
            distanV_list.Add(gameObject);

           
            // 算出两个方向的之后
            // 以0点为光标中点 向左最大堆积 向右最大拓展
            transform.localPosition = new Vector3(-(width -0.01f) * (tile_num-1) / 2,init_y, 0.5f);
           
            // Tiles step by width - 0.01, so neighbours overlap slightly. Example: width 10 and 3
            // tiles put the original at -9.99 and the copies at 0 and 9.99, with the copies at z
            // 0.506.
            for (int i = 1; i < tile_num; i++)
            {
                // make child
                GameObject clone = Instantiate(gameObject);
                // The copy loses this component so it cannot tile again.
                DestroyImmediate(clone.GetComponent<DistantView>());
                // Instantiate leaves the copy at the scene root, so it is parented first; its
                // local position is then measured in the original's frame.
                clone.transform.parent = transform.parent;
                clone.transform.localPosition = new Vector3((width - 0.01f) * (i-(tile_num - 1) / 2f), init_y, 0.5f + 0.002f * tile_num);

                distanV_list.Add(clone);
            }

            // 刷新宽度供下次复位判定位置依据
            width = width * tile_num;
        }

        // Update is called once per frame
        void Update () {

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

            // v_rate 1 moves the tiles exactly with the camera, keeping them fixed on screen,
            // while smaller values let them slide back. Vertical camera movement is ignored.
            for (int i=0;i< distanV_list.Count; i++)
            {
                Vector3 cur_distinV_pos = distanV_list[i].transform.localPosition;
                cur_distinV_pos.x += x_add;
                distanV_list[i].transform.localPosition = cur_distinV_pos;
            }
            cam_last_pos = Camera.main.transform.localPosition;
        }

        Vector3 cam_last_pos = Vector3.zero;
    }
}
