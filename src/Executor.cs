/*
 * Runs queued actions inside Update. EnqueueAction adds to a static queue shared by all instances,
 * and each Update drains part of it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 主线程中执行 action
	/// </summary>
	public class Executor : MonoBehaviour
	{

		private static Queue<System.Action> actionQueue = new Queue<System.Action>();
		private const int MaxExecuteActionCount = 30;

		public Executor()
		{
		}

		public static void EnqueueAction(System.Action action)
		{
			Debug.Log("EnqueueAction");
			actionQueue.Enqueue(action);
		}

		void Update()
		{
			// At most 30 actions run per frame. With 45 queued, 30 run now and an error is logged,
			// and the other 15 wait for the next frame.
			int run_count = actionQueue.Count > MaxExecuteActionCount ? MaxExecuteActionCount : actionQueue.Count;
			if (run_count >= MaxExecuteActionCount)
			{
				Debug.LogError("Execute Action Too Much : " + run_count);
			}

			while (run_count-- > 0)
			{
				var action = actionQueue.Dequeue();
				if (action != null)
					action();
			}
		}
	}
}
