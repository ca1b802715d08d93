using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A small stone knocked loose by a heavy landing: it flies off in a random direction at the
	/// given speed, arcs down and is gone after its flight.
	/// </summary>
	public class SmallStoneEffect : MonoBehaviour
	{
		public float fly_time = 0.6f;
		public float fly_height = 0.6f;

		private Vector2 velocity;
		private float fly_timer;
		private bool isFlying;
		private Transform body;
		private float body_y;

		public void SetupStone(float stone_speed)
		{
			float angle = Random.Range(0f, Mathf.PI * 2f);
			velocity = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle) * 0.5f) * stone_speed;
			fly_timer = 0f;
			isFlying = true;
			body = transform.Find("noumenon");
			if (body != null)
			{
				body_y = body.localPosition.y;
			}
		}

		void Update()
		{
			if (!isFlying)
			{
				return;
			}
			fly_timer += Time.deltaTime;
			Vector3 pos = transform.localPosition;
			pos.x += velocity.x * Time.deltaTime;
			pos.y += velocity.y * Time.deltaTime;
			transform.localPosition = pos;
			float t = Mathf.Clamp01(fly_timer / fly_time);
			if (body != null)
			{
				Vector3 local = body.localPosition;
				local.y = body_y + fly_height * 4f * t * (1f - t);
				body.localPosition = local;
			}
			if (t >= 1f)
			{
				isFlying = false;
				gameObject.SetActive(false);
			}
		}
	}
}
