/*
 * Fades out a bramble barrier's child sprites, then moves its child box colliders aside. Start
 * caches the renderers and colliders, and BossDie runs the fade on them.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
	public class Boss_BigHead_BrambleWay : MonoBehaviour
	{
		private BoxCollider2D[] move_collider;
		private SpriteRenderer[] sr_list;


		private void Start()
		{
			this.move_collider = base.GetComponentsInChildren<BoxCollider2D>();
			this.sr_list = base.GetComponentsInChildren<SpriteRenderer>();
		}

		public void BossDie()
		{
			base.StartCoroutine(this.bossDieProcess());
		}

		/// <summary>
		/// Alpha falls by 0.4 per second, so an opaque sprite clears in 2.5 s. The loop ends once
		/// any renderer reaches zero, and then each collider offset is set to y = 100.
		/// </summary>
		private IEnumerator bossDieProcess()
		{
			for (;;)
			{
				bool isFade = false;
				for (int i = 0; i < this.sr_list.Length; i++)
				{
					SpriteRenderer sr = this.sr_list[i];
					if (sr != null)
					{
						Color color = sr.color;
						color.a -= Time.deltaTime * 0.4f;
						if (color.a <= 0f)
						{
							color.a = 0f;
							isFade = true;
						}
						sr.color = color;
					}
				}
				if (isFade)
				{
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			Vector2 offset = Vector2.zero;
			offset.y = 100f;
			for (int j = 0; j < this.move_collider.Length; j++)
			{
				if (this.move_collider[j] != null)
				{
					this.move_collider[j].offset = offset;
				}
			}
			yield break;
		}
	}
}
