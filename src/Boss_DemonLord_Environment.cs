/*
 * Drives three fire-trap colliders in a boss stage. All three get fire_damage at start, and after
 * a 2 s wait they toggle together every 0.3 s until dontCastDamage switches them off.
 */
using UnityEngine;

namespace Solvenex{
    public class Boss_DemonLord_Environment : MonoBehaviour
    {
        public int fire_damage;
        float fire_db_timer = 2f;

        /// <summary>
        /// 底部，顶部，右侧，火焰陷阱
        /// </summary>
        public BoxCollider2D fire_top_db;
        public BoxCollider2D fire_down_db;
        public BoxCollider2D fire_right_db;
        // Start is called before the first frame update
        void Start()
        {
            fire_top_db.GetComponent<DamageInfo>().damage = fire_damage;
            fire_down_db.GetComponent<DamageInfo>().damage = fire_damage;
            fire_right_db.GetComponent<DamageInfo>().damage = fire_damage;
        }

        // Update is called once per frame
        void Update()
        {
            fire_db_timer -= Time.deltaTime;
            if(fire_db_timer<0f){
                fire_db_timer = 0.3f;
                // Each collider flips its own current state, so they stay in step only if the
                // scene starts them alike.
                fire_top_db.enabled = !fire_top_db.enabled;
                fire_down_db.enabled = !fire_down_db.enabled;
                fire_right_db.enabled = !fire_right_db.enabled;
            }
        }

        public void dontCastDamage(){
            fire_top_db.enabled = false;
            fire_down_db.enabled = false;
            fire_right_db.enabled = false;
            // Pushes the next toggle 2147483647 s away so Update does not turn them back on.
            fire_db_timer = 2147483647f;
        }
    }
}
