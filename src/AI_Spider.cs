/*
 * Spider base type whose two hooks only defer to MonsterAI.
 */
using UnityEngine;

namespace Solvenex {
public class AI_Spider : MonsterAI {

	protected override void move ()
	{
		base.move ();
	}
	
	protected override void attack ()
	{
		base.attack ();
	}
}

}
