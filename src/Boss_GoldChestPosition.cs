/*
 * Moves this object each frame to a chest spot away from the boss. Candidates are taken nearest
 * first by MyMath.Distance, and the first whose weighted distance exceeds chest_min_away_boss_dist
 * is used. If none exceed it, the last one taken, which is the farthest, is used. An empty list
 * leaves the object where it is.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Solvenex
{
	public class Boss_GoldChestPosition : MonoBehaviour {
		public Transform boss;
        public List<Transform> goldChestPos_list;
        public float chest_min_away_boss_dist;
        List<Transform> temp_goldChestPos_list;
		// Use this for initialization
		void Start () {
            temp_goldChestPos_list = new List<Transform>();
		

		}
		
		// Update is called once per frame
		void Update () {
				
			if (boss == null)
            {
                return; 
            }
            temp_goldChestPos_list.Clear();
            for (int i = 0; i < goldChestPos_list.Count; i++)
            {
                temp_goldChestPos_list.Add(goldChestPos_list[i]);
            }

            Transform target_pos = null;
            while (temp_goldChestPos_list.Count > 0)
            {
                float min_dist = float.MaxValue;
                for (int i = 0; i < temp_goldChestPos_list.Count; i++)
                {
                    float dist = MyMath.Distance(temp_goldChestPos_list[i].position, boss.transform.position);
                    if (dist < min_dist)
                    {
                        min_dist = dist;
                        target_pos = temp_goldChestPos_list[i];
                    }
                }
                // Vertical distance counts less: sqrt(dx² + 0.4·dy²). For example, dx = 3 and dy =
                // 5 give sqrt(9 + 10) ≈ 4.36 instead of 5.83.
                float dist_f = Mathf.Pow((target_pos.position.x - boss.position.x)* (target_pos.position.x - boss.position.x) + (target_pos.position.y - boss.position.y) * (target_pos.position.y - boss.position.y) * 0.4f,0.5f);

                if (dist_f > chest_min_away_boss_dist)
                {
                    break;
                }
                temp_goldChestPos_list.Remove(target_pos);
            }
            

            if (target_pos != null)
            {
                transform.position = target_pos.transform.position;
            }
		}
	}
}
