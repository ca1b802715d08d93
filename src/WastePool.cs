/*
 * A MonoBehaviour with an empty Start, so it adds no behaviour of its own.
 */
using UnityEngine;

namespace Solvenex
{
	public class WastePool : MonoBehaviour 
	{
		void Start()
		{
		}
	}

}
