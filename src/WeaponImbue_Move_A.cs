/*
 * Moves the object's local position along the segment from start_pos to end_pos, either back and
 * forth or by jumps to random points on it; normalized is the shared state, a 0-to-1 position in
 * one mode and a timer in the other.
 */
using UnityEngine;

namespace Solvenex
{
    public class WeaponImbue_Move_A : MonoBehaviour
    {
        //from A to B
        public Vector3 start_pos;
        public Vector3 end_pos;

        public enum LoopMode
        {
            BackToStart,
            RandomFromStartToEnd,
        }

        //move mode
        public LoopMode loop_mode;

        //move speed
        public float speed;

        private float normalized; //变化的参数
        private bool flag;

        void Start()
        {

        }

        void Update()
        {

            //往返运动
            if (loop_mode == LoopMode.BackToStart)
            {
                if (flag)
                {
                    // Speed is scaled by 0.3 + 0.7·sin(π·normalized): 0.3 at the ends and 1.0 at
                    // 0.5, so the motion slows near both ends.
                    normalized += Time.deltaTime * speed * (Mathf.Sin(normalized * Mathf.PI) * 0.7f + 0.3f);
                }
                else
                {
                    normalized -= Time.deltaTime * speed * (Mathf.Sin(normalized * Mathf.PI) * 0.7f + 0.3f);
                }

                // normalized can pass 1 or drop below 0 by one step before the direction flips,
                // placing the object briefly just beyond an end.
                if (normalized >= 1)
                {
                    flag = false;
                }

                if (normalized <= 0)
                {
                    flag = true;
                }

                Vector3 pos = start_pos + (end_pos - start_pos) * normalized;
                transform.localPosition = pos;

            }
            else if (loop_mode == LoopMode.RandomFromStartToEnd)
            {
                // Here speed is an interval in seconds: each time more than speed seconds have
                // passed, the object jumps to a random point between start and end.
                normalized += Time.deltaTime;
                if (normalized > speed)
                {
                    normalized = 0;
                    Vector3 pos = start_pos + (end_pos - start_pos) * Random.Range(0, 1f);
                    transform.localPosition = pos;
                }
            }
        }
    }
}
