/*
 * Adds helmet and clothes randomization flags to HumanAppearance.
 */
using UnityEngine;

namespace Solvenex {
	public class NpcAppearance : HumanAppearance {
		private int npc_seed;
		public bool random_helmet = true;
		public bool random_clothes = true;
	}
}
