/*
 * Collects the parents of shadow colliders that enter the trigger of a Skill_Medusa child. A
 * parent is collected when its facing is opposite to the skill's. Monster, generic and hero
 * shadows all go into the same enemy list. The lists are handed out by reference through the
 * getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class MedusaSkillCollider : MonoBehaviour
    {
        private Skill_Medusa _skill_Medusa;
        private List<Transform> enemyTransformList = new List<Transform>();
        private List<Transform> heroTransformList = new List<Transform>();

        private void Start()
        {
            this._skill_Medusa = base.transform.parent.GetComponent<Skill_Medusa>();
        }

        private void Update()
        {
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.tag == "monster_shadow" || other.gameObject.tag == "shadow")
            {
                Transform parent = other.transform.parent;
                // A product below 0 means the x scales have opposite signs, for example -1 and 1.
                // Position is not checked.
                if (parent.localScale.x * this._skill_Medusa.transform.localScale.x < 0f)
                {
                    // Nothing removes entries on exit, and re-entering adds the same transform
                    // again.
                    this.enemyTransformList.Add(parent);
                }
            }
            else if (other.gameObject.tag == "hero_shadow")
            {
                Transform parent2 = other.transform.parent;
                if (parent2.localScale.x * this._skill_Medusa.transform.localScale.x < 0f)
                {
                    this.enemyTransformList.Add(parent2);
                }
            }
        }

        public List<Transform> GetEnemyTransformList()
        {
            return this.enemyTransformList;
        }

        public List<Transform> GetHeroTransformList()
        {
            return this.heroTransformList;
        }
    }
}
