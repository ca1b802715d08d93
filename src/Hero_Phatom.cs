using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// The shadow of a hero the cloak of shadows raises: it remembers where its hero went and
	/// follows the same way delay_time later, facing as the hero faced. ClearMemory forgets the
	/// way (a new stage), so it does not walk from the old one.
	/// </summary>
	public class Hero_Phatom : MonoBehaviour
	{
		public float delay_time = 0.5f;

		[System.NonSerialized]
		public Transform hero_transform;
		[System.NonSerialized]
		public int hero_net_id;

		private struct Step
		{
			public float time;
			public Vector3 position;
			public int dir;
		}

		private Queue<Step> memory = new Queue<Step>();
		private float clock;
		private Entity entity;

		void Start()
		{
			entity = GetComponent<Entity>();
		}

		void Update()
		{
			clock += Time.deltaTime;
			if (hero_transform == null)
			{
				return;
			}
			Step step = new Step();
			step.time = clock;
			step.position = hero_transform.position;
			step.dir = hero_transform.localScale.x >= 0 ? 1 : -1;
			memory.Enqueue(step);
			while (memory.Count > 0 && clock - memory.Peek().time >= delay_time)
			{
				Step past = memory.Dequeue();
				Vector3 pos = past.position;
				pos.z = transform.position.z;
				transform.position = pos;
				if (entity != null)
				{
					entity.changeDir(past.dir);
				}
			}
		}

		public void ClearMemory()
		{
			memory.Clear();
		}
	}
}
