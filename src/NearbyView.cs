/*
 * Tiles the foreground sprite tile_num times edge to edge, centred on the parent's origin. It also
 * adds a kinematic wall object with two box colliders just beyond both ends of the row. Unlike the
 * other backdrop views, it does not follow the camera. init_y is neither serialized nor assigned,
 * so the tiles sit at local y 0.
 */
using UnityEngine;

namespace Solvenex
{
    public class NearbyView : MonoBehaviour {

        // 当初的w/h perspective's is for mini
        public float width;
        public float height;
        // 先定义为0吧
        // 再上去一截后面补天空
        public float top_blank = 1;

        float init_y;

        // 用以旧方式也就是总数量为整这种场景
        [System.NonSerialized]
        public int tile_num = 1;
       
    	// Use this for initialization
    	void Start () {
            // 算出两个方向的之后
            // 以0点为原点 向左最大堆积 向右最大拓展
            transform.localPosition = new Vector3(-width * (tile_num - 1) /2f, init_y, 0.5f);

            for (int i = 1; i < tile_num; i++)
            {
                // make child
                GameObject clone = Instantiate(gameObject);
                DestroyImmediate(clone.GetComponent<NearbyView>());
                clone.transform.parent = transform.parent;
                // Tiles step by the full width, without the 0.01 overlap the other views use.
                clone.transform.localPosition = new Vector3(width * (i - (tile_num - 1) / 2f), init_y, 0.5f + 0.002f * tile_num);
            }

            // Example: width 10 and 3 tiles give a total of 30. The walls, 1 unit wide, are then
            // centred at -15.4 and 15.4, with inner faces at ±14.9.
            float total_width = width * tile_num;

            // Add A Wall...
            GameObject wall = new GameObject("wall");
            wall.transform.parent = transform.parent;
            wall.transform.localPosition = Vector3.zero;
            wall.tag = "wall";
            
            wall.AddComponent<BoxCollider2D>();
            wall.AddComponent<BoxCollider2D>();
            // Both colliders are identical when fetched, so it doesn't matter which one becomes
            // the left wall.
            BoxCollider2D[] box_col2ds = wall.GetComponents<BoxCollider2D>();

            // 左边墙
            box_col2ds[0].offset = new Vector2(-total_width/2f - 0.4f, 0);
            box_col2ds[0].size = new Vector2(1, height+1);

            // 右边墙
            box_col2ds[1].offset = new Vector2(total_width/2f + 0.4f, 0);
            box_col2ds[1].size = new Vector2(1, height+1);

            wall.AddComponent<Rigidbody2D>();
            // Kinematic, so the walls are neither pulled by gravity nor pushed by collisions.
            wall.GetComponent<Rigidbody2D>().isKinematic = true;
        }

        // Update is called once per frame
        void Update () {
           
        }
    }
}
