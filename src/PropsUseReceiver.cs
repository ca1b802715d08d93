/*
 * UseProps instantiates the assigned prefab and removes Unity's "(Clone)" suffix, so the copy
 * carries the prefab's name.
 */
using UnityEngine;

using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class PropsUseReceiver : MonoBehaviour
	{
		public GameObject instantiate_prefab;
		
		[DoNotRename]
		public void UseProps()
		{
			GameObject tmpObj = GameObject.Instantiate(instantiate_prefab);
			
			tmpObj.transform.name = tmpObj.transform.name.Replace("(Clone)", string.Empty);
		}
	}
}
