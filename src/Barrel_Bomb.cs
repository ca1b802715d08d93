using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Only holds the explosion damage for the barrel.
	/// </summary>
	public class Barrel_Bomb : MonoBehaviour
	{
		public int explode_damage;
		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}
	}
}
