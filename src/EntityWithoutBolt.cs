/*
 * On Start, attaches a SortingObj when sorting is wanted and the object has none yet, passing on
 * the complex-sorting flag and any separate sorting object. A null sortingObject defaults to this
 * object. DestorySelf destroys the whole GameObject.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class EntityWithoutBolt : MonoBehaviour
	{
		public bool isSortingComplex;

		public GameObject sortingObject;

		public bool isNeedSorting = true;

		private void Start()
		{
			//设置绘制顺序
			if (null == sortingObject)
			{
				sortingObject = this.gameObject;
			}

			if (isNeedSorting && this.gameObject.GetComponent<SortingObj>() == null)
			{
				gameObject.AddComponent<SortingObj>();
				if (isSortingComplex)
				{
					gameObject.GetComponent<SortingObj>().isSortingComplex = true;
				}

				if ((sortingObject != null) && (sortingObject != gameObject))
				{
					GetComponent<SortingObj>().sortingObject = sortingObject;
				}
			}
		}

		//销毁本物体
		[DoNotRename]
		public void DestorySelf()
		{
			Destroy(this.gameObject);
		}
	}
}
