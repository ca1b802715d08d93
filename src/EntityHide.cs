/*
 * Keeps every sprite under the entity switched off each LateUpdate until ReShow is called. Awake
 * walks the whole hierarchy once and records every sprite renderer, plus a separate list of those
 * enabled at that moment. ReShow turns only that second list back on, so sprites that started
 * disabled stay off. For a Hero it also hides the weapons and the shadow collider, restores them
 * in ReShow, and then removes this component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	//让实体在场景中隐藏，用于卷轴／洞穴类场景，因为实体会摆动和行走，所以要处理所有子物体
	public class EntityHide : MonoBehaviour
	{
		private List<SpriteRenderer> sr_list;

		private List<SpriteRenderer> sr_all_list;

		private BoxCollider2D shadow_collider;

		private bool isHide = true;

		private void Awake()
		{
			if (sr_list == null)
			{
				sr_list = new List<SpriteRenderer>();
			}

			if (sr_all_list == null)
			{
				sr_all_list = new List<SpriteRenderer>();
			}

			setup_sr_list(transform);

			if (GetComponent<Hero>() != null)
			{
				GetComponent<HumanAppearance>().HideWeapon();
				shadow_collider = GetComponent<Hero>().ShadowCollider;
				if (shadow_collider != null)
				{
					shadow_collider.enabled = false;
				}
			}
			isHide = true;
		}

		private void Start()
		{
		}

		public void ReShow()
		{
			isHide = false;

			for (var i = 0; i < sr_list.Count; i++)
			{
				var sr = sr_list[i];
				if (sr != null)
				{
					sr.enabled = true;
				}
			}

			if (GetComponent<Hero>() != null)
			{
				GetComponent<HumanAppearance>().ShowWeapon();
				if (shadow_collider == null)
				{
					shadow_collider = GetComponent<Hero>().ShadowCollider;
				}
				if (shadow_collider != null)
				{
					shadow_collider.enabled = true;
				}
			}

			Destroy(this);
		}

		private void LateUpdate()
		{
			// Disabling again every frame, after Update, catches renderers that were switched back
			// on during the frame.
			if (isHide == true)
			{
				for (var i = 0; i < sr_all_list.Count; i++)
				{
					var sr = sr_all_list[i];
					if (sr != null)
					{
						sr.enabled = false;
					}
				}
			}
		}

		private void setup_sr_list(Transform t)
		{
			var sr = t.GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				sr_all_list.Add(sr);
				if (sr.enabled == true)
				{
					sr_list.Add(sr);
				}
			}
			for (var i = 0; i < t.childCount; i++)
			{
				var child = t.GetChild(i);
				setup_sr_list(child);
			}
		}
	}
}
