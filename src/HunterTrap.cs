/*
 * An active prop that adds only a control_time setting, which defaults to 4.
 */
using UnityEngine;


namespace Solvenex
{
	 /// <summary>
	 /// Hunter的陷阱物体
	 /// </summary>
	public class HunterTrap : PropActive
	{
		public float control_time = 4;
		
	}
	
}
