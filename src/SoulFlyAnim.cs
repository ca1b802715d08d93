using System.Collections;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A hero's soul in the death spirit's cutscene. Shown, it flies to the boss ("flyToBoss_1");
	/// told to, it flies on ("flyToBoss_2"). Each flight reports its end to the cutscene
	/// (DeathSpiritFinalAnim), which waits for every hero's soul.
	/// </summary>
	public class SoulFlyAnim : MonoBehaviour
	{
		public float fly_1_time = 3f;
		public float fly_2_time = 3f;

		void OnEnable()
		{
			StartCoroutine(fly("flyToBoss_1", fly_1_time, false));
		}

		public void StartFlyToBossAnim_2()
		{
			StartCoroutine(fly("flyToBoss_2", fly_2_time, true));
		}

		IEnumerator fly(string state, float time, bool isSecond)
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.Play(state, 0, 0f);
			}
			yield return new WaitForSeconds(time);
			DeathSpiritFinalAnim cutscene = FindObjectOfType<DeathSpiritFinalAnim>();
			if (cutscene == null)
			{
				yield break;
			}
			if (isSecond)
			{
				cutscene.FlyToBossAnim_2_End();
			}
			else
			{
				cutscene.FlyToBossAnim_1_End();
			}
		}
	}
}
