/*
 * Petrifies creatures when TakeEffect runs. Enemies from the MedusaSkillCollider get the full
 * _duration. Other heroes get half of it, and the caster also gets half unless a roll succeeds.
 * Random is seeded from m_seed first, so the roll gives the same result wherever it runs with the
 * same seed.
 */
using OPS.Obfuscator.Attribute;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Medusa : ExtraObjInNet
    {
        [SerializeField]
        private MedusaSkillCollider _collider;
        [SerializeField]
        private float _succeed_percent = 90f;
        [SerializeField]
        private float _discoverDis = 3f;
        [SerializeField]
        private float _duration = 7f;

        protected override void Start()
        {
            base.Start();
            
        }

        [DoNotRename]
        private void TakeEffect()
        {
            if (null == owner_net)
            {
                return;
            }
            UnityEngine.Random.InitState(m_seed);
            List<Transform> enemyTransformList = _collider.GetEnemyTransformList();
            for (int i = 0; i < enemyTransformList.Count; ++i)
            {
                Creature creature = enemyTransformList[i].GetComponent<Creature>();
                if (creature != null)
                {
                    creature.GetDebuff(Debuff.DebuffType.Petrochemical, damageInfo.damage, _duration, 1, null);
                }
            }
            List<Transform> heroTransformList = _collider.GetHeroTransformList();
            for (int i = 0; i < heroTransformList.Count; ++i)
            {
                Creature creature = heroTransformList[i].GetComponent<Creature>();
                // The caster is excluded here by comparing transforms; its own outcome is decided
                // separately below.
                if (creature != null && creature.transform != owner_net.transform)
                {
                    creature.GetDebuff(Debuff.DebuffType.Petrochemical, damageInfo.damage, _duration / 2, 1, null);
                }
            }
            //不改变自己
            int random = UnityEngine.Random.Range(0, 100);
            if (random < _succeed_percent)
            {
            }
            else
            {
                Creature owner = owner_net.GetComponent<Creature>();
                if (owner != null)
                {
                    owner.GetDebuff(Debuff.DebuffType.Petrochemical, damageInfo.damage, _duration / 2, 1, null);
                }
            }
        }
    }
}
