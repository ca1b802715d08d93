/*
 * Fires a row of mortar bombs forward from this object on behalf of the player, one every
 * shootInterval. Each bomb lands one unit farther than the last. Bombs carry player-side tags,
 * damageValue damage and hard_value 30. The object removes itself two seconds after the last shot.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_GoblinFortBombs_Player : ExtraObjInNet
    {
        private Creature creature;
        private bool isInit;

        public GameObject bomb_prefab;
        public int shootCount = 5;
        public float shootInterval = 0.1f;
        public int damageValue = 50;

        // Use this for initialization
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            creature = getOwner().GetComponent<Creature>();
            Random.InitState(m_seed);
            StartCoroutine(Shooting());
        }

        IEnumerator Shooting()
        {
            // If the owner creature is not alive when shooting starts, the object is destroyed
            // before any bomb fires.
            for (int i = 0; i < shootCount; i++)
            {
                if (!creature.IsAlive)
                {
                    Destroy(gameObject);
                    yield break;
                }
            }

            for (int i = 0; i < shootCount; i++)
            {
                // The landing x is 3 + i units in the facing direction; with five shots that is 3
                // through 7. The y offset is -0.2.
                var pos = transform.position + new Vector3(getDir() * 3 + getDir() * i, -0.2f, 0);
                BornBomb(pos);
                yield return new WaitForSeconds(shootInterval);
            }
            yield return new WaitForSeconds(2);
            Destroy(gameObject);
        }

        private void BornBomb(Vector3 pos)
        {
            GameObject go = Instantiate(bomb_prefab, ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            // Every bomb starts at the same muzzle offset; only its target differs.
            go.transform.position = transform.position + new Vector3(getDir() * 0.23f, -0.48f, 0);
            Anim_MortarBomb bombScript = go.GetComponent<Anim_MortarBomb>();
            bombScript.SetTargetPos(pos);
            go.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            DamageInfo damage_info = go.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage_info.damage = damageValue;
            damage_info.hard_value = 30;
        }
    }
}
