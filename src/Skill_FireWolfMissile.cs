/*
 * Fires a burst of homing-missile prefabs from the owner creature, one every shootInterval.
 * Prefabs are picked by seeded random draws, so the same m_seed gives the same picks. Each missile
 * gets its own seed, owner, side tag, facing and attack-scaled damage. The launcher destroys
 * itself once the burst ends or the owner dies.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Solvenex
{
    public class Skill_FireWolfMissile : ExtraObjInNet
    {
        [System.NonSerialized]
        public Vector3 target_pos;
        public bool isPlayer;
        public List<GameObject> missile_prefab;

        public float discoverDis = 30;

        public int shootCount = 5;
        public float shootInterval = 0.1f;
        public float explodeTime = 2.5f;
        public float damage_factor = 1.5f;

        public Vector3 startOffset = Vector3.zero;

        private Creature creature;
        private bool isInit;

        // Use this for initialization
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            // Seeds Unity's shared random state here, so the prefab picks in Shooting follow
            // m_seed.
            creature = getOwner().GetComponent<Creature>();
            Random.InitState(m_seed);
            StartCoroutine(Shooting());
        }

        IEnumerator Shooting()
        {
            // With no prefabs nothing is fired and the launcher removes itself.
            if (missile_prefab.Count <= 0)
            {
                Destroy(gameObject);
                yield break;
            }

            GameObject curPrefab = null;
            // With prefabs [A, B], the first pick might be A, leaving [B]. The next pick must be
            // B, and A is put back, leaving [A]. So two prefabs strictly alternate.
            for (int i = 0; i < shootCount; i++)
            {
                if (!creature.IsAlive)
                {
                    Destroy(gameObject);
                    yield break;
                }

                // The prefab fired last shot was taken out of the list, so the same prefab never
                // fires twice in a row unless it is the only one. It is put back only after this
                // pick, or before it when the list would otherwise be empty.
                if (missile_prefab.Count == 0)
                {
                    missile_prefab.Add(curPrefab);
                    curPrefab = null;
                }
                GameObject prefab = missile_prefab[Random.Range(0, missile_prefab.Count)];
                if (curPrefab != null)
                {
                    missile_prefab.Add(curPrefab);
                }

                missile_prefab.Remove(prefab);
                curPrefab = prefab;

                // A null entry uses up a shot without a missile or a wait.
                if (prefab != null)
                {
                    // Each missile gets m_seed + i, so shots differ from each other but repeat for
                    // the same m_seed.
                    CreateMissile(prefab, m_seed + i);

                    yield return new WaitForSeconds(shootInterval);
                }
            }

            yield return new WaitForSeconds(shootInterval);
            Destroy(gameObject);
        }

        void CreateMissile(GameObject prefab, int tempSeed)
        {
            Transform owner = getOwner();

            GameObject bubble = GameObject.Instantiate(prefab) as GameObject;
            bubble.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // The facing value scales every component of startOffset, not only x.
            bubble.transform.position = owner.position + startOffset * creature.getDir();
            
            if (isPlayer)
            {
                // The collider tag marks which side the missile damages: mDamage_collider for
                // players, eDamage_collider otherwise.
                bubble.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            }
            else
            {
                bubble.transform.Find("noumenon/damageObject").tag = "eDamage_collider";
            }

            Anim_FireWolfMissile missile = bubble.GetComponent<Anim_FireWolfMissile>();
            missile.seed = tempSeed;
            missile.explodeTime = explodeTime;
            missile.isPlayer = isPlayer;
            missile.discoverDis = discoverDis;
            missile.creature = creature;

            Vector3 scale = bubble.transform.localScale;
            scale.x = creature.getDir();
            bubble.transform.localScale = scale;

            DamageInfo damage_info = bubble.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Truncated to int; for example, attack 33 * 1.5 = 49.5 gives 49.
            damage_info.damage = (int)(creature.propertiesInspector.attack * damage_factor);
            damage_info.attacker_team_type = team_type;
        }
    }
}
