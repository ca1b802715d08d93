/*
 * Keeps a sprite fill at the creature's current HP over its max HP, writing the fill only when
 * that fraction changes. It sets its own scale to turn_vec when the creature's x scale is
 * negative, and to normal_vec otherwise. creature must be set before Start for the first fill;
 * until then, Update does nothing.
 */
using UnityEngine;

namespace Solvenex
{
    public class UIPVP_HPBar : MonoBehaviour
    {
        [System.NonSerialized]
        public Creature creature;
        private SpriteFilled spriteFilled;
        [System.NonSerialized]
        public Vector3 turn_vec = new Vector3(-1,1,1);
        [System.NonSerialized]
        public Vector3 normal_vec = new Vector3(1,1,1);
        private float old_percent = 1;
        void Start()
        {
            spriteFilled = GetComponent<SpriteFilled>();
            if(null != creature)
            {
                float percent = (float)creature.propertiesInspector.CurrentHp/(float)creature.propertiesInspector.maxHp;
                spriteFilled.fillAmount = percent;
                old_percent = percent;
            }
        }

        private void Update()
        {
            if(null == creature)
            {
                return;
            }
                
            float percent = (float)creature.propertiesInspector.CurrentHp/(float)creature.propertiesInspector.maxHp;
            // old_percent starts at 1, so a creature at full health causes no write until its HP
            // changes.
            if(percent != old_percent)
            {
                spriteFilled.fillAmount = percent;
                old_percent = percent;
            }
            if(creature.transform.localScale.x < 0)
            {
                transform.localScale = turn_vec;
            }
            else
            {
                transform.localScale = normal_vec;
            }
        }
    }
}
