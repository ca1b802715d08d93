/*
 * PickupProps instantiates the assigned prefab and removes the "(Clone)" suffix Unity adds, so the
 * copy keeps the prefab's name.
 */
using UnityEngine;

using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class PropsPickupReceiver : MonoBehaviour
	{
		public GameObject instantiate_prefab;
		
		[DoNotRename]
		public void PickupProps()
		{
			GameObject tmpObj = GameObject.Instantiate(instantiate_prefab);
			tmpObj.transform.name = tmpObj.transform.name.Replace("(Clone)", string.Empty);

		}
	}
}
