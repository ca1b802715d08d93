using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Makes a dropped thing (item, coin, soul) spring out and land: it flies for drop_time from
	/// where it drops, moving at the given speed on the floor while its body hops, and can be
	/// picked up only once it has landed.
	/// </summary>
	public class DropEntity : Photon.MonoBehaviour
	{
		public float drop_time = 0.8f;
		public float drop_height = 1f;

		private bool isDropping;
		private float drop_timer;
		private Vector3 from_pos;
		private Vector2 drop_speed;
		private Transform noumenon;
		private float noumenon_y;

		public bool IsDropping
		{
			get { return isDropping; }
		}

		/// <summary>
		/// Hops up and lands where it is.
		/// </summary>
		public void Drop(Vector3 pos)
		{
			Drop(0f, 0f, pos);
		}

		/// <summary>
		/// Springs out from pos with the floor speed (speed_x, speed_y).
		/// </summary>
		public void Drop(float speed_x, float speed_y, Vector3 pos)
		{
			if (noumenon == null)
			{
				noumenon = transform.Find("noumenon");
				if (noumenon != null)
				{
					noumenon_y = noumenon.localPosition.y;
				}
			}
			from_pos = pos;
			from_pos.z = transform.position.z;
			transform.position = from_pos;
			drop_speed = new Vector2(speed_x, speed_y);
			drop_timer = 0f;
			isDropping = true;
		}

		void Update()
		{
			if (!isDropping)
			{
				return;
			}
			drop_timer += Time.deltaTime;
			float t = Mathf.Clamp01(drop_timer / drop_time);
			Vector3 pos = from_pos;
			pos.x += drop_speed.x * drop_time * t;
			pos.y += drop_speed.y * drop_time * t;
			transform.position = pos;
			if (noumenon != null)
			{
				Vector3 local = noumenon.localPosition;
				local.y = noumenon_y + drop_height * 4f * t * (1f - t);
				noumenon.localPosition = local;
			}
			if (t >= 1f)
			{
				isDropping = false;
			}
		}
	}
}
