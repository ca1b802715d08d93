/*
 * Adds white HP to the owner when cre.IsOwner is true, then attaches a shield armlet effect under
 * the owner's noumenon and schedules teardown.
 */
using UnityEngine;

namespace Solvenex
{
	public class Skill_Shield : ExtraObjInNet
	{
		public int shield_percent;
        public GameObject shield_armlet_effect_prefab;
        protected override void Start()
		{
			base.Start();

		}

		protected override void InitExtraObj()
		{
			base.InitExtraObj();

			Creature cre = owner_net.GetComponent<Creature>();
            if (cre.IsOwner)
            {
                // Adds shield_percent of max HP, using integer division, to the existing white HP
                // and caps the total at max HP. For example, max 1000 at 30% with 800 existing
                // gives 1100, capped to 1000.
                int value = cre.propertiesInspector.maxHp * shield_percent / 100 + cre.propertiesInspector.WhiteHp;
                if (value > cre.propertiesInspector.maxHp)
                {
                    value = cre.propertiesInspector.maxHp;
                }
                cre.propertiesInspector.WhiteHp = value;
            }

            GameObject tmp = Instantiate(shield_armlet_effect_prefab);
            tmp.transform.parent = cre.transform.Find("noumenon");
            tmp.transform.localPosition = new Vector3(-0.3f, -0.3f, -0.02f);
            destroy_timer = 1.0f;

        }

	}


}
