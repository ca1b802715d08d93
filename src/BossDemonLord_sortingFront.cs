/*
 * Brings a sprite hierarchy to the front. Start collects every SpriteRenderer under this object
 * that is on the "Entity" sorting layer. Update moves those renderers to "Effect" every frame
 * until RecoverSortingEntity puts them back on "Entity" for good.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class BossDemonLord_sortingFront : MonoBehaviour
	{
		private List<SpriteRenderer> sr_list;

		private bool isOver;

		private void Start()
		{
			this.sr_list = new List<SpriteRenderer>();
			this.initSrList();
		}

		/// <summary>
		/// Reapplied every frame, so anything that sets these renderers back to Entity is
		/// overridden until isOver is set.
		/// </summary>
		private void Update()
		{
			if (this.isOver)
			{
				return;
			}
			this.setSrToEffect();
		}

		private void setSrToEffect()
		{
			for (int i = 0; i < this.sr_list.Count; i++)
			{
				this.sr_list[i].sortingLayerName = "Effect";
			}
		}

		public void RecoverSortingEntity()
		{
			this.RpcRecoverSorting();
		}

		private void RpcRecoverSorting()
		{
			if (this.isOver)
			{
				return;
			}
			this.isOver = true;
			for (int i = 0; i < this.sr_list.Count; i++)
			{
				this.sr_list[i].sortingLayerName = "Entity";
			}
		}

		private void initSrList()
		{
			this.getSr(base.transform);
		}

		/// <summary>
		/// Depth-first walk. Renderers on other layers are skipped, but their children are still
		/// visited.
		/// </summary>
		private void getSr(Transform temp)
		{
			if (null == temp)
			{
				return;
			}
			SpriteRenderer component = temp.GetComponent<SpriteRenderer>();
			if (null != component && component.sortingLayerName.Equals("Entity"))
			{
				this.sr_list.Add(component);
			}
			if (temp.childCount == 0)
			{
				return;
			}
			for (int i = 0; i < temp.childCount; i++)
			{
				this.getSr(temp.GetChild(i));
			}
		}
	}
}
