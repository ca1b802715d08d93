/*
 * Keeps a creature from moving into colliders tagged wall. The creature is the object of the
 * sensor's own rigidbody. Enter and Exit track touching walls, and Update drops walls that were
 * destroyed or deactivated; losing a wall sends needResetDir. On each overlapping physics step,
 * the side of contact is classified with the same angle test as the general move detector and
 * unableMoveDir is sent for it. For side contacts, the creature's x is also clamped so it cannot
 * go deeper into the wall while heading that way.
 */
namespace Solvenex
{
using System.Collections.Generic;
using UnityEngine;

public class MoveWallCollideDetector:MonoBehaviour
{
	private List<Collider2D> touchWallList = new List<Collider2D>();
	private GameObject creature;

	// Use this for initialization
	void Start()
	{
		// Assumes the sensor's collider is attached to a rigidbody; every message goes to that
		// rigidbody's object.
		creature = GetComponent<Collider2D>().attachedRigidbody.gameObject;
	}
	
	// Update is called once per frame
	void Update()
	{
		int loopLength = touchWallList.Count;
		// Walks backwards so removals do not disturb indices still to be visited.
		for (int i = loopLength - 1; i >= 0; --i)
		{
			if (touchWallList[i] == null || touchWallList[i].gameObject.activeSelf == false || (touchWallList[i].attachedRigidbody != null && touchWallList[i].attachedRigidbody.gameObject.activeSelf == false))
			{
				touchWallList.Remove(touchWallList[i]);

				if (creature != null)
				{
					creature.SendMessage("needResetDir", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (enabled == false)
		{
			return;
		}

		if (collision.CompareTag("wall"))
		{
			touchWallList.Add(collision);
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (enabled == false)
		{
			return;
		}

		if (other.gameObject.CompareTag("wall"))
		{
			Vector3 center = GetComponent<Collider2D>().bounds.center;
			Vector3 other_center = other.bounds.center;
			Vector3 other_size = other.bounds.extents;

			float rate = 0.93f;

			float forWardDis = Mathf.Min(other_size.x * rate,0.3f);
			float otherCX = other_size.x - forWardDis;
			Vector3 center1Pos = new Vector2(otherCX, other_size.y);
			// With wall extents (1, 0.5), these bands come out near ±0.62 rad for size1_dir and
			// ±0.46 rad for size2_dir.
			Vector2 size1_dir = new Vector2(Mathf.Atan(other_size.y / center1Pos.x), Mathf.Atan(other_size.y / -center1Pos.x));
			Vector2 size2_dir = new Vector2(Mathf.Atan(center1Pos.y / other_size.x), Mathf.Atan(center1Pos.y / -other_size.x));

			float my_angle = 0;
			if ((center.x - other_center.x) == 0)
			{
				if ((center.y - other_center.y) > 0)
				{
					my_angle = 90;
				}
				else
				{
					my_angle = -90;
				}
			}
			else
			{
				my_angle = Mathf.Atan((center.y - other_center.y) / (center.x - other_center.x));
			}


			DIR dir = DIR.LEFT;

			// Sensor right of the wall: a steep positive angle blocks DOWN, a steep negative one
			// blocks UP, and anything else blocks LEFT. The size1 band then forces LEFT, and both
			// messages may go out in one step.
			if (center.x > other_center.x)
			{
				if (my_angle > size2_dir.x)
				{
					dir = DIR.DOWN;
					creature.SendMessage("unableMoveDir", DIR.DOWN);
				}
				else if (my_angle < size2_dir.y)
				{
					dir = DIR.UP;
					creature.SendMessage("unableMoveDir", DIR.UP);
				}
				else
				{
					dir = DIR.LEFT;
					creature.SendMessage("unableMoveDir", DIR.LEFT);
				}

				if (my_angle <= size1_dir.x && my_angle >= size1_dir.y)
				{
					dir = DIR.LEFT;
					creature.SendMessage("unableMoveDir", DIR.LEFT);
				}
			}
			else if (center.x < other_center.x)
			{
				if (my_angle < size2_dir.y)
				{
					dir = DIR.DOWN;
					creature.SendMessage("unableMoveDir", DIR.DOWN);
				}
				else if (my_angle > size2_dir.x)
				{
					dir = DIR.UP;
					creature.SendMessage("unableMoveDir", DIR.UP);
				}
				else
				{
					dir = DIR.RIGHT;
					creature.SendMessage("unableMoveDir", DIR.RIGHT);
				}

				if (my_angle <= size1_dir.x && my_angle >= size1_dir.y)
				{
					dir = DIR.RIGHT;
					creature.SendMessage("unableMoveDir", DIR.RIGHT);
				}
			}
			else
			{
				if (center.y > other_center.y)
				{
					dir = DIR.DOWN;
					creature.SendMessage("unableMoveDir", DIR.DOWN);
				}
				else
				{
					dir = DIR.UP;
					creature.SendMessage("unableMoveDir", DIR.UP);
				}
			}

			Creature m_creature = creature.GetComponent<Creature>();

			Vector3 pos = creature.transform.position;
			// The sign of getDir gives the heading. Only a creature heading into the wall is
			// clamped, so it can still walk away.
			int m_dir = m_creature.getDir();
			// Only LEFT and RIGHT move the creature; top and bottom contacts rely on the message
			// alone.
			switch (dir)
			{
			case DIR.LEFT:
				if (m_dir < 0)
				{
					float bodyW = m_creature.BodySize.x / 2;
					// The minimum x is the wall's right edge plus half the body width. For
					// example, wall center 0, extents 1 and BodySize.x 0.6 give 1.3, and any
					// smaller x is raised to it.
					float x = other_center.x + other_size.x + bodyW;
					pos.x = pos.x < x ? x : pos.x;
					creature.transform.position = pos;
				}
				break;
			case DIR.RIGHT:
				if (m_dir > 0)
				{
					float bodyW = m_creature.BodySize.x / 2;
					// Mirror case: the maximum x is the wall's left edge minus half the body
					// width, and any larger x is lowered to it.
					float x = other_center.x - other_size.x - bodyW;
					pos.x = pos.x > x ? x : pos.x;
					creature.transform.position = pos;
				}
				break;
			}
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (enabled == false)
		{
			return;
		}

		if (other.gameObject.CompareTag("wall"))
		{
			touchWallList.Remove(other);
			if (creature != null)
			{
				creature.SendMessage("needResetDir", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

}
}
