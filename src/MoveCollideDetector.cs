/*
 * Turns 2D trigger contacts between a movement sensor and colliders tagged move_collider or wall
 * into movement blocks for the parent Entity. Enter and Exit keep a list of touching colliders,
 * and Update prunes entries that were destroyed or deactivated; both pruning and exit send
 * needResetDir to the entity. On each physics step of overlap, OnTriggerStay2D works out the
 * contact side from the angle between the two bounds centers and sends unableMoveDir for that
 * side. Two flags, set by landing logic or by the ResetPos and FocusResetPos messages, make that
 * same step also push the entity's transform out of the collider.
 */
namespace Solvenex
{
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

public class MoveCollideDetector:MonoBehaviour
{
	/// <summary>
	/// Colliders currently overlapping the sensor. Enter adds without a duplicate check, so one
	/// collider can appear more than once.
	/// </summary>
	private List<Collider2D> touchEntityList = new List<Collider2D>();
	private Entity entity;
	/// <summary>
	/// Set while a standing Creature is raised to at least 1.5 on its noumenon's local y over a
	/// narrow move_collider. It is cleared on the first stay step after the creature comes back
	/// below 0.5.
	/// </summary>
	private bool isHadFly = false;
	/// <summary>
	/// When true, a stay step may snap the entity horizontally out of the collider. A move_collider
	/// contact clears it after one use; a wall contact leaves it set.
	/// </summary>
	private bool isResetPos = false;
	/// <summary>
	/// One-shot request from FocusResetPos to push the entity out along the resolved side on the
	/// next stay step.
	/// </summary>
	private bool isFocusReset = false;
	private Vector3 startPos;

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		entity = transform.parent.GetComponent<Entity>();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Walks backwards so removals do not shift entries still to be visited; Remove deletes the
		// first matching entry. Any entry that is now null, inactive, or on an inactive rigidbody
		// is dropped, and the entity is told to recompute its direction.
		int loopLength = touchEntityList.Count;
		for (int i = loopLength - 1; i >= 0; --i)
		{
			if (touchEntityList[i] == null || touchEntityList[i].gameObject.activeSelf == false || (touchEntityList[i].attachedRigidbody != null && touchEntityList[i].attachedRigidbody.gameObject.activeSelf == false))
			{
				touchEntityList.Remove(touchEntityList[i]);

				if (entity != null)
				{
					entity.SendMessage("needResetDir");
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (enabled == false)
		{
			return;
		}

		// Only these two tags take part; everything else is ignored here and in Exit.
		if (other.CompareTag("move_collider") || other.CompareTag("wall"))
		{
			touchEntityList.Add(other);
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (enabled == false)
		{
			return;
		}

		// Retries the parent lookup in case Start found no Entity. Without one, nothing below can
		// run.
		if(null == entity)
		{
			entity = transform.parent.GetComponent<Entity>();
		}

		if(null == entity)
		{
			return;
		}

		if (other.gameObject.CompareTag("move_collider") || other.gameObject.CompareTag("wall"))
		{
			// A movable collider whose parent is named crucible never blocks.
			if (other.gameObject.CompareTag("move_collider") && other.transform.parent.name == "crucible")
			{
				return;
			}

			Vector3 center = GetComponent<Collider2D>().bounds.center;
			Vector3 other_center = other.bounds.center;
			Vector3 other_size = other.bounds.extents;
			bool isCanCommand = true;

			if (entity is Creature)
			{
				Creature creature = (Creature)entity;

				if (!creature.IsFellDown)
				{
					// A narrow move_collider (half-width under 1) does not block while the body is
					// high enough. It only records that the creature passed over it airborne.
					if (other.gameObject.CompareTag("move_collider") && other_size.x < 1.0f)
					{
						if (entity.NoumenonTransform.localPosition.y >= 1.5f)
						{
							isCanCommand = false;
							isHadFly = true;
							entity.SendMessage("needResetDir");
						}
					}

					// On landing after such a pass, a reset is armed only if this sensor's center
					// lies within 30 percent of the other's half-extents around its center, that
					// is, the creature came down inside the obstacle.
					if (entity.NoumenonTransform.localPosition.y < 0.5f && isHadFly)
					{
						isHadFly = false;
						if (IsCanResetPos(center, other_center, other_size * 0.3f))
						{
							isResetPos = true;
						}
					}
				}
			}

			float rate = 0.93f;

			// Builds two angle bands from the other's half-extents. Example: extents (1, 0.5) give
			// forWardDis = min(0.93, 0.3) = 0.3 and otherCX = 0.7. Then size1_dir is
			// (atan(0.5/0.7), its negative) ≈ (0.62, -0.62) and size2_dir is (atan(0.5/1), its
			// negative) ≈ (0.46, -0.46).
			float forWardDis = Mathf.Min(other_size.x * rate,0.3f);
			float otherCX = other_size.x - forWardDis;
			Vector3 center1Pos = new Vector2(otherCX, other_size.y);
			Vector2 size1_dir = new Vector2(Mathf.Atan(other_size.y / center1Pos.x), Mathf.Atan(other_size.y / -center1Pos.x));
			Vector2 size2_dir = new Vector2(Mathf.Atan(center1Pos.y / other_size.x), Mathf.Atan(center1Pos.y / -other_size.x));

			// Slope angle in radians of the line between the two centers. The ±90 fallback covers
			// only equal x, and that case is settled by the last branch below without reading it.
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

			// Sensor right of the obstacle. With the example numbers, an angle above 0.46 means it
			// rests on top, so DOWN is blocked; below -0.46 blocks UP; anything else blocks LEFT.
			if (center.x > other_center.x)
			{
				if (my_angle > size2_dir.x)
				{
					dir = DIR.DOWN;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.DOWN);
					}
				}
				else if (my_angle < size2_dir.y)
				{
					dir = DIR.UP;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.UP);
					}
				}
				else
				{
					dir = DIR.LEFT;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.LEFT);
					}
				}

				// Inside the wider ±0.62 band the side wins. An angle of 0.5 therefore sends DOWN
				// and then LEFT in the same step, and dir ends as LEFT.
				if (my_angle <= size1_dir.x && my_angle >= size1_dir.y)
				{
					dir = DIR.LEFT;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.LEFT);
					}
				}
			}
			else if (center.x < other_center.x)
			{
				// Sensor left of the obstacle. The atan sign flips because dx is negative, so the
				// up and down tests swap and the side is RIGHT.
				if (my_angle < size2_dir.y)
				{
					dir = DIR.DOWN;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.DOWN);
					}
				}
				else if (my_angle > size2_dir.x)
				{
					dir = DIR.UP;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.UP);
					}
				}
				else
				{
					dir = DIR.RIGHT;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.RIGHT);
					}
				}

				if (my_angle <= size1_dir.x && my_angle >= size1_dir.y)
				{
					dir = DIR.RIGHT;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.RIGHT);
					}
				}
			}
			else
			{
				// Centers share exactly the same x, so only vertical blocking is possible.
				if (center.y > other_center.y)
				{
					dir = DIR.DOWN;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.DOWN);
					}
				}
				else
				{
					dir = DIR.UP;
					if (isCanCommand)
					{
						entity.SendMessage("unableMoveDir", DIR.UP);
					}
				}
			}

			// The snap applies for a move_collider, or for a wall resolved as LEFT or RIGHT. It
			// applies only when the sensor center is within the other's half-width on one side.
			// The new x is the other's edge plus a quarter of BodySize.x.
			if (isResetPos)
			{
				if (other.gameObject.CompareTag("move_collider"))
				{
					isResetPos = false;
				}

				Vector3 pos = entity.transform.position;
				if (other.gameObject.CompareTag("move_collider") || dir == DIR.LEFT || dir == DIR.RIGHT)
				{
					if (center.x > other_center.x && center.x < other_center.x + other_size.x)
					{
						pos.x = other_center.x + other_size.x + entity.BodySize.x / 4;
						entity.transform.position = pos;
					}
					else if (center.x < other_center.x && center.x > other_center.x - other_size.x)
					{
						pos.x = other_center.x - other_size.x - entity.BodySize.x / 4;
						entity.transform.position = pos;
					}
				}
			}

			// Runs for a FocusResetPos request, or on every stay step for a Hero touching a wall.
			// It moves the entity only if the sensor is closer than edge plus a quarter body size:
			// along x for side contacts, or along y using BodySize.z for top and bottom contacts.
			if (isFocusReset || entity is Hero && other.gameObject.CompareTag("wall"))
			{
				isFocusReset = false;
				Vector3 pos = entity.transform.position;
				if (dir == DIR.LEFT || dir == DIR.RIGHT)
				{
					if (center.x > other_center.x)
					{
						if (center.x < other_center.x + other_size.x + entity.BodySize.x / 4)
						{
							pos.x = other_center.x + other_size.x + entity.BodySize.x / 4;
							entity.transform.position = pos;
						}
					}
					else if (center.x < other_center.x)
					{
						if (center.x > other_center.x - other_size.x - entity.BodySize.x / 4)
						{
							pos.x = other_center.x - other_size.x - entity.BodySize.x / 4;
							entity.transform.position = pos;
						}
					}
				}
				else if (dir == DIR.UP || dir == DIR.DOWN)
				{
					if (center.y > other_center.y)
					{
						if (center.y < other_center.y + other_size.y + entity.BodySize.z / 4)
						{
							pos.y = other_center.y + other_size.y + entity.BodySize.z / 4;
							entity.transform.position = pos;
						}
					}
					else if (center.y < other_center.y)
					{
						if (center.y > other_center.y - other_size.y - entity.BodySize.z / 4)
						{
							pos.y = other_center.y - other_size.y - entity.BodySize.z / 4;
							entity.transform.position = pos;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true when self_pos lies strictly inside the box other_pos ± other_halfSize in x and
	/// y; z is ignored. The local named center holds the box's minimum corner.
	/// </summary>
	bool IsCanResetPos(Vector3 self_pos, Vector3 other_pos, Vector3 other_halfSize)
	{
		Vector3 center = other_pos - other_halfSize;
		Vector3 max = other_pos + other_halfSize;
		if (self_pos.x > center.x && self_pos.x < max.x && self_pos.y > center.y && self_pos.y < max.y)
		{
			return true;
		}

		return false;
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (enabled == false)
		{
			return;
		}

		if (other.gameObject.CompareTag("move_collider") || other.gameObject.CompareTag("wall"))
		{
			// Leaving a tracked collider frees the entity's direction, but only while the entity
			// object is active. DontRequireReceiver stops SendMessage from raising an error when
			// no handler exists.
			touchEntityList.Remove(other);

			if (entity != null && entity.gameObject.activeSelf)
			{
				entity.SendMessage("needResetDir", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Public entry for arming or cancelling the horizontal snap from outside; the attribute keeps
	/// its name.
	/// </summary>
	[DoNotRename]
	public void ResetPos(bool isReset)
	{
		isResetPos = isReset;
	}

	/// <summary>
	/// Arms a single push-out on the next stay step with a tracked collider, and records start_pos
	/// in startPos.
	/// </summary>
	void FocusResetPos(Vector3 start_pos)
	{
		isFocusReset = true;
		startPos = start_pos;
	}
}
}
