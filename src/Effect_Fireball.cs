using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A mage's fireball: it arcs from its caster to the ground point it is aimed at and bursts
	/// there with the damage and hard value it was given.
	/// </summary>
	public class Effect_Fireball : MonoBehaviour
	{
		public float fly_time = 0.8f;
		public float arc_height = 2f;

		private Transform owner;
		private Vector3 from_pos;
		private Vector3 target_pos;
		private float fly_timer;
		private bool isFlying;

		public void SetFireballInfo(Transform owner, Vector3 targetPos, int damage, int hardValue)
		{
			this.owner = owner;
			from_pos = transform.position;
			target_pos = targetPos;
			target_pos.z = from_pos.z;
			fly_timer = 0f;
			isFlying = true;
			Transform damageObject = transform.Find("noumenon/damageObject");
			if (damageObject != null)
			{
				DamageInfo info = damageObject.GetComponent<DamageInfo>();
				if (info != null)
				{
					info.damage = damage;
					info.hard_value = hardValue;
				}
			}
		}

		void Update()
		{
			if (!isFlying)
			{
				return;
			}
			fly_timer += Time.deltaTime;
			float t = Mathf.Clamp01(fly_timer / fly_time);
			Vector3 pos = Vector3.Lerp(from_pos, target_pos, t);
			pos.y += arc_height * 4f * t * (1f - t);
			transform.position = pos;
			if (t >= 1f)
			{
				isFlying = false;
				Animator animator = GetComponent<Animator>();
				if (animator != null)
				{
					animator.CrossFade("explode", 0.1f);
				}
			}
		}
	}
}
