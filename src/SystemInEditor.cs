/*
 * Declares empty Start and Update handlers, so it runs no work of its own.
 */
using UnityEngine;

namespace Solvenex
{
	public class SystemInEditor : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
		}
	}
}
