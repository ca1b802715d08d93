using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// A hand the second death lord throws: it flies along throw_dir.
	/// </summary>
	public class AI_Boss_DeathLord_II_OffHand : MonoBehaviour
	{
		public float speed = 6f;
		[System.NonSerialized]
		public Vector2 throw_dir;

		void Update()
		{
			Vector3 pos = transform.position;
			pos.x += throw_dir.x * speed * Time.deltaTime;
			pos.y += throw_dir.y * speed * Time.deltaTime;
			transform.position = pos;
		}
	}
}
