/*
 * Fires a straight row of crystal effects one after another. The cast positions are computed once
 * at initialisation from this object's position, a start offset and a per-step offset, both
 * mirrored by facing. Update pops the front position each time the cast timer runs out and spawns
 * an effect there that carries the owner's damage stats. Once the list is empty it stops casting
 * and sets destroy_timer so the base teardown takes over.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // class CrystalImpactCtrl
    //

    public class CrystalImpactCtrl : ExtraObjInNet
    {
        public GameObject crystal_prefab;
        public int crystal_num;

        public Vector3 cast_start_offset;
        public Vector3 cast_next_offset;

        public float cast_interval;

        private float cast_timer;

        private bool isOver;

        private List<Vector3> crystal_pos_list;

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            // The first crystal comes 0.05 seconds after initialisation instead of waiting a full
            // cast_interval.
            cast_timer = 0.05f;
            Random.InitState(m_seed);
            setupCrystalPosList();
        }

        protected override void Update()
        {
            base.Update();

            if (!IsInitOver)
            {
                return;
            }

            if (isOver)
            {
                return;
            }

            cast_timer -= Time.deltaTime;
            if (cast_timer < 0f)
            {
                Random.InitState(m_seed);
                m_seed++;
                cast_timer = cast_interval;

                // The list is never empty here: setup always adds the start position whatever
                // crystal_num is, and isOver is raised right after the last pop.
                Vector3 pos = crystal_pos_list[0];
                crystal_pos_list.RemoveAt(0);

                RpcCastCrystal(pos);

                if (crystal_pos_list.Count == 0)
                {
                    isOver = true;
                    destroy_timer = 1f;
                }
            }

        }

        private void RpcCastCrystal(Vector3 cast_pos)
        {
            GameObject crystal = ddSystem.effectsMgr.getEffectByName(crystal_prefab.name);
            crystal.transform.position = cast_pos;
            crystal.GetComponent<Entity>().changeDir(getDir());

            // Tag, hard value, damage and knockback are copied from the owner's damageObject,
            // while the team comes from this object.
            DamageInfo crystalDamageInfo = crystal.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            DamageInfo damageInfo = getOwner().transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            crystalDamageInfo.tag = damageInfo.tag;
            crystalDamageInfo.attacker_team_type = team_type;
            crystalDamageInfo.hard_value = damageInfo.hard_value;
            crystalDamageInfo.damage = damageInfo.damage;
            crystalDamageInfo.back_dis = damageInfo.back_dis;

            if (owner_net != null)
            {
                crystalDamageInfo.creature = owner_net.transform;
            }
        }

        private void setupCrystalPosList()
        {
            Random.InitState(m_seed);

            crystal_pos_list = new List<Vector3>();
            // Scaling by (getDir(), 1, 1) flips only the x of each offset. With start offset (1,
            // 0, 0), step (0.5, 0, 0), direction -1 and crystal_num 3, crystals land at x -1, -1.5
            // and -2 from this object.
            Vector3 dirVec = new Vector3(getDir(), 1f, 1f);

            Vector3 fronPos = transform.position + Vector3.Scale(cast_start_offset, dirVec);
            crystal_pos_list.Add(fronPos);
            for (int i = 1; i < crystal_num; i++)
            {
                crystal_pos_list.Add(fronPos + i * Vector3.Scale(cast_next_offset, dirVec));
            }
        }
    }
}
