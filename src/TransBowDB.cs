/*
 * Declares an ExtraObjInNet subclass that adds no members of its own.
 */
using UnityEngine;

namespace Solvenex
{
	public class TransBowDB :ExtraObjInNet
    {
    }
}
