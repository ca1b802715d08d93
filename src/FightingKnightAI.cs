using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// The fighting AI of a knight NPC; only its stop is among these files. An NPC released without
	/// a cage stops it and walks as a plain NPC.
	/// </summary>
	public class FightingKnightAI : MonoBehaviour
	{
		public void StopAI()
		{
			enabled = false;
		}
	}
}
