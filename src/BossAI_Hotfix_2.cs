/*
 * Subclasses BossAI_Hotfix_Base with an empty body, keeping every inherited behavior as is.
 */
using UnityEngine;

namespace Solvenex
{
	public class BossAI_Hotfix_2 : BossAI_Hotfix_Base
	{

	}
}
