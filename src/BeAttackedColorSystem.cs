/*
 * Tints the sprite renderers under a hit transform toward a color, fades them back over a set
 * time, then restores their captured colors. ctrlBeAttackedColor takes a pooled bean for a
 * transform that has no bean yet. LateUpdate advances each active bean and, on expiry, restores
 * its colors and frees it for reuse. The _Hero methods serve a separate bean held by HeroBase,
 * which is restored before a "character" transform is tinted. bean_list is created in Start, so
 * calls made before Start runs find it null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class BeAttackedColorSystem : MonoBehaviour
	{
		/// <summary>
		/// Per-target record of the renderers found and their colors at capture time, kept in
		/// matching order so index i in both lists refers to the same sprite.
		/// </summary>
		public class BeAttackedColorBean
		{
			public bool can_reuse;

			public Transform obj;

			public float timer;

			public float duration;

			public Color to_color;

			public List<SpriteRenderer> renderer_list;

			public List<Color> original_color_list;

			/// <summary>
			/// Reuses the existing lists to avoid allocating again. Because timer starts at 0, the
			/// target shows the full to_color on the first frame.
			/// </summary>
			public void init(Transform root, Color color, float duration)
			{
				if (renderer_list == null)
				{
					renderer_list = new List<SpriteRenderer>();
				}
				if (original_color_list == null)
				{
					original_color_list = new List<Color>();
				}
				can_reuse = false;
				renderer_list.Clear();
				original_color_list.Clear();
				timer = 0f;
				obj = root;
				to_color = color;
				this.duration = duration;
				getSpriteRendererAndColor(obj);
				setSpriteRendererColor(to_color);
			}

			/// <summary>
			/// Sets up a HeroBase-style bean with new lists. It never sets can_reuse or a duration,
			/// so it is not meant for the pooled fade.
			/// </summary>
			public void Init(Transform root)
			{
				obj = root;
				renderer_list = new List<SpriteRenderer>();
				original_color_list = new List<Color>();
				GetSpriteRenderAndColor_Hero(obj);
			}

			public void GetSpriteRenderAndColor_Hero(Transform root)
			{
				SpriteRenderer[] componentsInChildren = root.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer spriteRenderer in componentsInChildren)
				{
					// If a renderer named "body" is already below 0.3 alpha, nothing is captured,
					// and the later alpha and recover calls on this bean do nothing.
					if (spriteRenderer.transform.name.Equals("body") && (double)spriteRenderer.color.a < 0.3)
					{
						return;
					}
				}
				for (int j = 0; j < componentsInChildren.Length; j++)
				{
					SpriteRenderer spriteRenderer2 = componentsInChildren[j];
					if (!spriteRenderer2.transform.name.Contains("effect") && !spriteRenderer2.transform.name.Contains("Effect") && !spriteRenderer2.transform.name.Contains("shadow") && !spriteRenderer2.transform.name.Contains("dialog") && !spriteRenderer2.transform.name.Contains("UI"))
					{
						renderer_list.Add(spriteRenderer2);
						original_color_list.Add(spriteRenderer2.color);
					}
				}
			}

			private void getSpriteRendererAndColor(Transform root)
			{
				SpriteRenderer[] componentsInChildren = root.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer spriteRenderer in componentsInChildren)
				{
					// Unlike the hero capture, this also skips renderers named exactly "hair" or
					// "faceFeature" and any name containing "halo", so those keep their own color
					// during a hit tint.
					if (!spriteRenderer.transform.name.Contains("effect") && !spriteRenderer.transform.name.Contains("Effect") && !spriteRenderer.transform.name.Contains("shadow") && !spriteRenderer.transform.name.Contains("dialog") && !spriteRenderer.transform.name.Equals("hair") && !spriteRenderer.transform.name.Equals("faceFeature") && !spriteRenderer.transform.name.Contains("UI") && !spriteRenderer.transform.name.Contains("halo"))
					{
						renderer_list.Add(spriteRenderer);
						original_color_list.Add(spriteRenderer.color);
					}
				}
			}

			public void setSpriteRendererColor(Color color)
			{
				for (int i = 0; i < renderer_list.Count; i++)
				{
					SpriteRenderer spriteRenderer = renderer_list[i];
					// Moves linearly from to_color at timer 0 to the captured original at timer ==
					// duration. For example, original white (1,1,1,1), to_color (1,0,0,1), timer
					// 0.05 and duration 0.1 give (0,1,1,0)*0.5+(1,0,0,1) = (1,0.5,0.5,1).
					Color color2 = (original_color_list[i] - to_color) * (timer / duration) + to_color;
					if (null != spriteRenderer)
					{
						spriteRenderer.color = color2;
					}
				}
			}

			/// <summary>
			/// Keeps each captured RGB and replaces only alpha.
			/// </summary>
			public void SetSpriteRendererAlpha_Hero(float alpha)
			{
				for (int i = 0; i < renderer_list.Count; i++)
				{
					SpriteRenderer spriteRenderer = renderer_list[i];
					Color color = original_color_list[i];
					color.a = alpha;
					if (null != spriteRenderer)
					{
						spriteRenderer.color = color;
					}
				}
			}

			public void recoverSpriteRendererColor()
			{
				if (renderer_list == null)
				{
					return;
				}
				if (renderer_list != null)
				{
					for (int i = 0; i < renderer_list.Count; i++)
					{
						SpriteRenderer spriteRenderer = renderer_list[i];
						Color color = original_color_list[i];
						if (null != spriteRenderer)
						{
							spriteRenderer.color = color;
						}
					}
				}
				if (obj != null)
				{
					// Lets any component on obj or its children restore its own colors;
					// DontRequireReceiver avoids an error when none listens.
					obj.BroadcastMessage("RecoverAllSpriteRendererColor", SendMessageOptions.DontRequireReceiver);
				}
			}

			public void RecoverSpriteRendererColor_Hero()
			{
				if (renderer_list == null)
				{
					return;
				}
				if (renderer_list != null)
				{
					for (int i = 0; i < renderer_list.Count; i++)
					{
						SpriteRenderer spriteRenderer = renderer_list[i];
						Color color = original_color_list[i];
						if (null != spriteRenderer)
						{
							spriteRenderer.color = color;
						}
					}
				}
			}
		}

		public Color beAttackedColor;

		public Color poinsonedColor;

		public Color burnedColor;

		public Color freezingColor;

		public float beAttackedColor_duration = 0.1f;

		public float poinsonedColor_duration = 0.15f;

		public float burnedColor_duration = 0.15f;

		public float freezingColor_duration = 0.15f;

		/// <summary>
		/// Beans are never removed, only marked can_reuse, so the list size equals the most targets
		/// tinted at once.
		/// </summary>
		private List<BeAttackedColorBean> bean_list;

		private void Start()
		{
			bean_list = new List<BeAttackedColorBean>();
		}

		private void LateUpdate()
		{
			UpdateBeAttackedColor();
			// A pool above 100 logs an error on every frame from then on.
			if (bean_list.Count > 100)
			{
				Debug.LogError("BeAttackedColorSystem :  too much obj!!! May be there is a Bug!");
			}
		}

		public bool IsHadBeenAttacked(Transform beAtk_t)
		{
			for (int i = 0; i < bean_list.Count; i++)
			{
				BeAttackedColorBean beAttackedColorBean = bean_list[i];
				if (beAttackedColorBean != null && beAttackedColorBean.obj == beAtk_t)
				{
					return true;
				}
			}
			return false;
		}

		public void RecoverTargetBeans(Transform beAtk_t)
		{
			for (int i = 0; i < bean_list.Count; i++)
			{
				BeAttackedColorBean beAttackedColorBean = bean_list[i];
				if (beAttackedColorBean != null && beAttackedColorBean.obj == beAtk_t)
				{
					beAttackedColorBean.recoverSpriteRendererColor();
				}
			}
		}

		public void ctrlBeAttackedColor(Transform transform, Color to_color, float duration)
		{
			if (transform == null)
			{
				return;
			}
			BeAttackedColorBean beAttackedColorBean = null;
			for (int i = 0; i < bean_list.Count; i++)
			{
				BeAttackedColorBean beAttackedColorBean2 = bean_list[i];
				// A target that already has an active bean is ignored, so a new hit neither
				// restarts nor recolors it. Freed beans have obj null and never match.
				if (beAttackedColorBean2.obj == transform)
				{
					return;
				}
			}
			for (int j = 0; j < bean_list.Count; j++)
			{
				BeAttackedColorBean beAttackedColorBean3 = bean_list[j];
				if (beAttackedColorBean3.can_reuse)
				{
					beAttackedColorBean = beAttackedColorBean3;
					break;
				}
			}
			if (beAttackedColorBean == null)
			{
				beAttackedColorBean = new BeAttackedColorBean();
				bean_list.Add(beAttackedColorBean);
			}
			// init captures the current colors as originals, so the hero's own bean is restored
			// first. Otherwise an altered alpha would be saved and then restored later.
			if (transform.name.Contains("character"))
			{
				HeroBase component = transform.GetComponent<HeroBase>();
				if (component != null && component.ColorBean != null)
				{
					component.ColorBean.RecoverSpriteRendererColor_Hero();
				}
			}
			beAttackedColorBean.init(transform, to_color, duration);
		}

		private void UpdateBeAttackedColor()
		{
			for (int i = 0; i < bean_list.Count; i++)
			{
				BeAttackedColorBean beAttackedColorBean = bean_list[i];
				if (!beAttackedColorBean.can_reuse)
				{
					if (beAttackedColorBean.obj != null)
					{
						Color color = (Color.white - beAttackedColorBean.to_color) * (beAttackedColorBean.timer / beAttackedColorBean.duration) + beAttackedColorBean.to_color;
						beAttackedColorBean.setSpriteRendererColor(color);
					}
					// A destroyed target is forced to expire this frame; the null checks in
					// recover skip its dead renderers.
					if (beAttackedColorBean.obj == null)
					{
						beAttackedColorBean.timer = beAttackedColorBean.duration;
					}
					beAttackedColorBean.timer += Time.deltaTime;
					// The timer is advanced after coloring, so the last frame drawn with a tint is
					// below duration. The restore then puts back the exact originals.
					if (beAttackedColorBean.timer >= beAttackedColorBean.duration)
					{
						beAttackedColorBean.recoverSpriteRendererColor();
						beAttackedColorBean.renderer_list.Clear();
						beAttackedColorBean.original_color_list.Clear();
						beAttackedColorBean.obj = null;
						beAttackedColorBean.can_reuse = true;
					}
				}
			}
		}
	}
}
