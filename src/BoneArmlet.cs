/*
 * Moves a bone armlet lying on the ground in a loop around its parent's origin, and only once Init
 * supplies an owner. Break and ReShow are passed on to the BreakableEntity that Start fetches.
 * Each frame moveFire steps cur_pos toward a target point. On arrival within 0.03 of it,
 * getNextPoint gives the next corner and advances dir.
 */
using UnityEngine;

namespace Solvenex
{
	/*
	 * 地狱装备（洛丽塔）-地面上的骨头镯子-(处理旋转/碎裂)
	 * */
	public class BoneArmlet: MonoBehaviour 
	{
		Hero owner;
		BreakableEntity breakableEntity;

		public int parentID;

		public float speed = 1;
		public float x_radius = 0.6f;
		public float y_radius = 0.2f;
		Vector3 to_pos = Vector3.zero;
		Vector3 cur_pos = Vector3.zero;

		DIR dir = DIR.DOWN;

		void Start() 
		{
			breakableEntity = GetComponent<BreakableEntity>();
		}

		public void Init(Hero owner, DIR dir)
		{
			this.owner = owner;
			this.dir = dir;
		}

		void Update() 
		{
			if(owner == null)
			{
				return;
			}
			moveFire();
		}

		public void ReShow()
		{
			breakableEntity.ReShow();
		}

		public void Break()
		{
			breakableEntity.Break(0,0);
		}

		void moveFire()
		{
			Vector3 _loc_array = transform.localPosition;
			if (MyMath.Distance(to_pos, cur_pos) < 0.03f)
			{
				to_pos = getNextPoint();
			}

			Vector3 v_move = to_pos - cur_pos;
			// Quartering the cross component bends the path. Heading from (0.6, 0) to (0, 0.2)
			// with dir UP, the raw step (-0.6, 0.2) becomes (-0.15, 0.2) before it is normalized,
			// so the armlet rises first and drifts sideways later.
			if (dir == DIR.RIGHT || dir == DIR.LEFT)
			{
				v_move.y = v_move.y / 4;
			}
			else
			{
				v_move.x = v_move.x / 4;
			}
			v_move = v_move.normalized * speed * Time.deltaTime;
			cur_pos += v_move;
			// Only x and y come from cur_pos, so the armlet keeps its z.
			_loc_array.x = cur_pos.x;
			_loc_array.y = cur_pos.y;


			transform.localPosition = _loc_array;
				
		}

		/// <summary>
		/// Cycles DOWN, RIGHT, UP, LEFT, returning (x_radius, 0), (0, y_radius), (-x_radius, 0) and
		/// (0, -y_radius) in turn.
		/// </summary>
		Vector3 getNextPoint()
		{
			Vector3 v_result = Vector3.zero;
			switch (dir)
			{
				case DIR.DOWN:
					v_result.x = x_radius;
					dir = DIR.RIGHT;
					break;
				case DIR.RIGHT:
					v_result.y = y_radius;
					dir = DIR.UP;
					break;
				case DIR.UP:
					v_result.x = -x_radius;
					dir = DIR.LEFT;
					break;
				case DIR.LEFT:
					v_result.y = -y_radius;
					dir = DIR.DOWN;
					break;
			}
			return v_result;
		}
	}
}
