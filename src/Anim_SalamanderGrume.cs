/*
 * Adds nothing to FlyingObj; all behavior comes from the base class.
 */
using System;
using UnityEngine;

using Attribute = OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class Anim_SalamanderGrume : FlyingObj
	{
		
	}
}
