/*
 * Keeps a poison area that damages hero creatures standing in it. Entering (tag hero_shadow)
 * records the creature with the current real time and damages at once; Update damages again each
 * second and restamps; leaving removes it. A coroutine plays the end animation after
 * loop_time_limits seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
	public class Nightmare_Poison_Puddle : Entity
		{
		[SerializeField]
		private int loop_time_limits = 5;
		private int loop_times;
		protected Animator _animator;

		/// <summary>
		/// Each creature inside maps to the real time of its last damage tick.
		/// </summary>
		private Dictionary<Creature, float> creatureTriggerTimeDict;

		protected override void Start () 
			{
				base.Start ();

				loop_times = 0;

				_animator = GetComponent<Animator>() as Animator;

				creatureTriggerTimeDict = new Dictionary<Creature, float>();

				StartCoroutine (DelayDestroy ());
			}

		IEnumerator DelayDestroy ()
		{
			// Waits whole seconds from the int field, then only crossfades to the end state.
			yield return new WaitForSeconds (loop_time_limits);
			_animator.CrossFade ("Base Layer.end", 0.1f);
		}

		protected override void Update()
			{
				base.Update();

				List<Creature> time_reached_creatures = new List<Creature>();

				foreach (Creature creature in creatureTriggerTimeDict.Keys) 
					{
						// Destroyed creatures are skipped but stay in the dictionary.
						if (creature == null)
					    {
							continue;
					    }

						// Real time ignores Time.timeScale; entering at 10.0 ticks on the first
						// frame at or after 11.0, and the next tick counts from that frame.
						if (Time.realtimeSinceStartup - creatureTriggerTimeDict [creature] >= 1) 
						    {
								DamageInPuddle (creature);
								time_reached_creatures.Add (creature);
						    }	
					}

				for (int i = 0; i < time_reached_creatures.Count; ++i)  // foreach不能修改其内部的东西
					{
						creatureTriggerTimeDict [time_reached_creatures [i]] = Time.realtimeSinceStartup;
					}
				}

		[OPS.Obfuscator.Attribute.DoNotRename]
		private void OnTriggerEnter2D(Collider2D other)
			{				
				Debug.LogWarning ("enter");
				if (other.gameObject.CompareTag ("hero_shadow")) {
					Creature creature = other.transform.GetComponentInParent<Creature> ();
					// A repeat enter while already inside is ignored, so it causes no extra
					// damage.
					if (!creatureTriggerTimeDict.ContainsKey (creature)) {
						creatureTriggerTimeDict.Add (creature, Time.realtimeSinceStartup);
						DamageInPuddle (creature);
					}
				}
			}

		private void OnTriggerExit2D(Collider2D other)
			{				
				if (other.gameObject.CompareTag ("hero_shadow")) {
					Creature creature = other.transform.GetComponentInParent<Creature> ();
					// After removal a re-entry damages immediately again.
					if (creatureTriggerTimeDict.ContainsKey (creature)) {
						creatureTriggerTimeDict.Remove (creature);
					}
				}
			}

		private void DamageInPuddle(Creature other_creature)
			{
			    Debug.LogWarning ("BBB");
                if (other_creature != null) {
					GameObject poison_effect = ddSystem.effectsMgr.getEffectByName ("beHitPoison");
					if (poison_effect != null) {
						Transform parent_trans = other_creature.NoumenonTransform;
						poison_effect.transform.SetParent (parent_trans);
						// Parented to the creature's body and offset against its local x and down
						// by BodyHeight.
						poison_effect.transform.localPosition = new Vector3 (-parent_trans.transform.localPosition.x, -other_creature.BodyHeight, 0);
						poison_effect.GetComponent<Entity> ().changeDir (getDir ());
					}
					// 5% of max HP, truncated: maxHp 250 gives 12; below 20 it gives 0.
					int damageValue = (int)(other_creature.propertiesInspector.maxHp * 0.05f);
					other_creature.DamageCalculateByDebuff (damageValue);	
					other_creature.DamageValueShow (-damageValue, false, Debuff.DebuffType.None);
					other_creature.HardValueHandle (0, 0, new Vector3 (-other_creature.getDir (), 0, 0), 0.2f, 10);
			}
		}
	}
}
