/*
 * Once, at Start, multiplies the damage of the DamageInfo on child noumenon/damageObject by
 * damage_factor and truncates toward zero, so factor 1.5 on damage 7 gives 10.
 */
using UnityEngine;

namespace Solvenex {
    public class ApplyDamageFactor : MonoBehaviour {
        public float damage_factor = 1;

        void Start() {
            Transform transform_damageObject = transform.Find("noumenon/damageObject");
            if (transform_damageObject != null) {
                DamageInfo damageInfo = transform_damageObject.GetComponent<DamageInfo>();
                if (damageInfo != null) {
                    damageInfo.damage = (int)(damage_factor * damageInfo.damage);
                }
            }
        }
    }
}
