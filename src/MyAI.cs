using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Target search and steering helpers shared by the AIs. A layer's children are the candidates;
	/// a candidate counts only while it is active and, when it is a creature, alive and findable by
	/// monsters. Distances are measured in world space.
	/// </summary>
	public static class MyAI
	{
		/// <summary>
		/// The move type of a monster that has no routine running.
		/// </summary>
		public const MonsterAI.MonsterMoveType MoveNothing = MonsterAI.MonsterMoveType.None;

		static bool isCandidate(Transform child)
		{
			if (child == null || !child.gameObject.activeInHierarchy)
			{
				return false;
			}
			Creature creature = child.GetComponent<Creature>();
			if (creature != null)
			{
				return creature.IsAlive && creature.CanFindByMonsterAI;
			}
			return true;
		}

		static bool isOtherTeam(Transform child, Creature.TeamType team_type)
		{
			Creature creature = child.GetComponent<Creature>();
			return creature != null && creature.MyTeamType != team_type;
		}

		static List<Transform> candidates(Transform layer, Transform self, float max_dist)
		{
			List<Transform> list = new List<Transform>();
			if (layer == null || self == null)
			{
				return list;
			}
			for (int i = 0; i < layer.childCount; i++)
			{
				Transform child = layer.GetChild(i);
				if (child == self || !isCandidate(child))
				{
					continue;
				}
				if (Vector2.Distance(child.position, self.position) <= max_dist)
				{
					list.Add(child);
				}
			}
			return list;
		}

		public static Transform getNearestTransform(Transform layer, Transform self, float max_dist = float.MaxValue)
		{
			Transform result = null;
			float best = float.MaxValue;
			foreach (Transform t in candidates(layer, self, max_dist))
			{
				float dist = Vector2.Distance(t.position, self.position);
				if (dist < best)
				{
					best = dist;
					result = t;
				}
			}
			return result;
		}

		public static Transform getNearestTransformWtihOtherTeam(Transform layer, Transform self, float max_dist, Creature.TeamType team_type)
		{
			Transform result = null;
			float best = float.MaxValue;
			foreach (Transform t in candidates(layer, self, max_dist))
			{
				if (!isOtherTeam(t, team_type))
				{
					continue;
				}
				float dist = Vector2.Distance(t.position, self.position);
				if (dist < best)
				{
					best = dist;
					result = t;
				}
			}
			return result;
		}

		public static Transform getFarthestTransform(Transform layer, Transform self, float max_dist)
		{
			Transform result = null;
			float best = -1f;
			foreach (Transform t in candidates(layer, self, max_dist))
			{
				float dist = Vector2.Distance(t.position, self.position);
				if (dist > best)
				{
					best = dist;
					result = t;
				}
			}
			return result;
		}

		/// <summary>
		/// A random candidate within max_dist, or null when there is none.
		/// </summary>
		public static Transform getRandomTransformDiscovered(Transform layer, Transform self, float max_dist)
		{
			List<Transform> list = candidates(layer, self, max_dist);
			if (list.Count == 0)
			{
				return null;
			}
			return list[Random.Range(0, list.Count)];
		}

		public static Transform getRandomTransformDiscoveredWithOtherTeam(Transform layer, Transform self, float max_dist, Creature.TeamType team_type)
		{
			List<Transform> list = candidates(layer, self, max_dist).FindAll(t => isOtherTeam(t, team_type));
			if (list.Count == 0)
			{
				return null;
			}
			return list[Random.Range(0, list.Count)];
		}

		public static List<Transform> getAllInAreaTransform(Transform layer, Transform self, float max_dist)
		{
			return candidates(layer, self, max_dist);
		}

		public static List<Transform> getAllInAreaTransformWithOtherTeam(Transform layer, Transform self, float max_dist, Creature.TeamType team_type)
		{
			return candidates(layer, self, max_dist).FindAll(t => isOtherTeam(t, team_type));
		}

		/// <summary>
		/// The candidate within max_dist whose height is closest to self's.
		/// </summary>
		public static Transform getLeastYDiffTransform(Transform layer, Transform self, float max_dist)
		{
			Transform result = null;
			float best = float.MaxValue;
			foreach (Transform t in candidates(layer, self, max_dist))
			{
				float diff_y = Mathf.Abs(t.position.y - self.position.y);
				if (diff_y < best)
				{
					best = diff_y;
					result = t;
				}
			}
			return result;
		}

		public static Transform getY_NearestTransform(Transform layer, Transform self)
		{
			return getLeastYDiffTransform(layer, self, float.MaxValue);
		}

		/// <summary>
		/// The nearest candidate within max_dist whose height differs from self's by less than
		/// max_y.
		/// </summary>
		public static Transform getNearesTransformLimitY(Transform layer, Transform self, float max_dist, float max_y)
		{
			return getNearesTransformLimitYOneSide(layer, self, max_dist, max_y, 0);
		}

		/// <summary>
		/// As getNearesTransformLimitY, only on the side dir points to (0 takes both sides).
		/// </summary>
		public static Transform getNearesTransformLimitYOneSide(Transform layer, Transform self, float max_dist, float max_y, int dir)
		{
			Transform result = null;
			float best = float.MaxValue;
			foreach (Transform t in candidates(layer, self, max_dist))
			{
				if (Mathf.Abs(t.position.y - self.position.y) >= max_y)
				{
					continue;
				}
				if (dir != 0 && (t.position.x - self.position.x) * dir < 0)
				{
					continue;
				}
				float dist = Vector2.Distance(t.position, self.position);
				if (dist < best)
				{
					best = dist;
					result = t;
				}
			}
			return result;
		}

		/// <summary>
		/// The step toward to_pos at speed, with the vertical part weighted by y_factor before
		/// normalising, so that the mover lines up in height first.
		/// </summary>
		public static Vector2 moveToTargetYPreferred(Vector3 to_pos, Vector3 self_pos, float speed, int y_factor = 3)
		{
			Vector2 diff = to_pos - self_pos;
			diff.y *= y_factor;
			return diff.normalized * speed;
		}

		public static Vector2 moveToTargetYPreferred(Transform target, Transform self, float speed, int y_factor = 3)
		{
			return moveToTargetYPreferred(target.position, self.position, speed, y_factor);
		}

		/// <summary>
		/// The step straight away from the target at speed.
		/// </summary>
		public static Vector2 moveAwayTarget(Transform target, Transform self, float speed)
		{
			Vector2 diff = self.position - target.position;
			if (diff == Vector2.zero)
			{
				diff.x = -1;
			}
			return diff.normalized * speed;
		}

		/// <summary>
		/// A point away_dist from the target on the given side (1 right, -1 left), raised or
		/// lowered by an angle of up to angle * 180 degrees; y_sign 0 picks the height at random.
		/// </summary>
		static Vector3 pointAround(Transform target, int side, float away_dist, float angle, int y_sign)
		{
			float a = Random.Range(0f, angle) * Mathf.PI;
			if (y_sign == 0)
			{
				y_sign = Random.Range(0, 2) == 0 ? -1 : 1;
			}
			Vector3 pos = target.position;
			pos.x += side * away_dist * Mathf.Cos(a);
			pos.y += y_sign * away_dist * Mathf.Sin(a);
			return pos;
		}

		static int sideOf(Transform target, Transform self)
		{
			return self.position.x >= target.position.x ? 1 : -1;
		}

		public static Vector3 getAroundForTarget(Transform target, Transform self, float away_dist, float angle)
		{
			return pointAround(target, Random.Range(0, 2) == 0 ? -1 : 1, away_dist, angle, 0);
		}

		/// <summary>
		/// A point on self's side of the target.
		/// </summary>
		public static Vector3 getAroundForTargetOneSide(Transform target, Transform self, float away_dist, float angle)
		{
			return pointAround(target, sideOf(target, self), away_dist, angle, 0);
		}

		/// <summary>
		/// A point on the far side of the target from self.
		/// </summary>
		public static Vector3 getAroundForTargetAnotherSide(Transform target, Transform self, float away_dist, float angle)
		{
			return pointAround(target, -sideOf(target, self), away_dist, angle, 0);
		}

		/// <summary>
		/// A point on self's side of the target, at the other height: above it when self is below
		/// the target, below it when self is above.
		/// </summary>
		public static Vector3 getAroundForTargetOneSideAnotherWay(Transform target, Transform self, float away_dist, float angle)
		{
			int y_sign = self.position.y >= target.position.y ? -1 : 1;
			return pointAround(target, sideOf(target, self), away_dist, angle, y_sign);
		}

		/// <summary>
		/// Speed of a dash along x at time t (0 to 1) of it: it swells and dies away as sin(t pi).
		/// </summary>
		public static Vector3 dashX_sin_0_pi(int dir, float speed, float t)
		{
			return new Vector3(dir * speed * Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI), 0f, 0f);
		}

		/// <summary>
		/// Speed of a dash along dir at time t (0 to 1) of it, swelling and dying away as sin(t pi).
		/// </summary>
		public static Vector3 dashDir_sin_0_pi(Vector2 dir, float speed, float t)
		{
			return (Vector3)(dir.normalized * speed * Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI));
		}

		/// <summary>
		/// Speed of a lunge along x at time t (0 to 1) of it: full at once, dying away as
		/// cos(t pi / 2).
		/// </summary>
		public static Vector3 dashX_cos_0_0x5pi(int dir, float speed, float t)
		{
			return new Vector3(dir * speed * Mathf.Cos(Mathf.Clamp01(t) * Mathf.PI * 0.5f), 0f, 0f);
		}
	}
}
