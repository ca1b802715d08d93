/*
 * Forwards the left hand's smash explosion event to the linked final boss, which broadcasts it
 * from the master client.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class AI_Boss_Demonlord_LHand : MonoBehaviour
	{
		public AI_Boss_DemonLord_Final boss_final;

		private void Start()
		{
		}

		private void Update()
		{
		}

		[DoNotRename]
		private void EvtHandSmashCastExplosion()
		{
			this.boss_final.EvtTopSmashExplosion();
		}
	}
}
