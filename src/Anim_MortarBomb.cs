using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A mortar bomb: from where it is born it flies in an arc to the target position it is given
	/// and explodes there.
	/// </summary>
	public class Anim_MortarBomb : FlyingObj
	{
		public float fly_time = 1.2f;
		public float arc_height = 4f;

		private Vector3 target_pos;
		private Vector3 from_pos;
		private float fly_timer;
		private float noumenon_y;
		private bool isExploded;

		public void SetTargetPos(Vector2 pos)
		{
			target_pos = pos;
			fly_timer = 0f;
			isExploded = false;
		}

		protected override void Start()
		{
			base.Start();
			from_pos = transform.position;
			if (noumenon != null)
			{
				noumenon_y = noumenon.localPosition.y;
			}
		}

		protected override void Update()
		{
			base.Update();
			if (isExploded)
			{
				return;
			}
			fly_timer += Time.deltaTime;
			float t = Mathf.Clamp01(fly_timer / fly_time);
			Vector3 pos = Vector3.Lerp(from_pos, target_pos, t);
			pos.z = transform.position.z;
			transform.position = pos;
			if (noumenon != null)
			{
				Vector3 local = noumenon.localPosition;
				local.y = noumenon_y + arc_height * 4f * t * (1f - t);
				noumenon.localPosition = local;
			}
			if (t >= 1f)
			{
				isExploded = true;
				isHit = true;
				if (animator != null)
				{
					animator.CrossFade("hit", 0.1f);
				}
			}
		}
	}
}
