/*
 * A fire that circles its owner through four points in turn: (x_radius, 0), (0, y_radius),
 * (-x_radius, 0), (0, -y_radius). cur_pos holds the offset from the owner, and the fire is placed
 * at the owner's local position plus that offset every frame. Its damage is refreshed each frame
 * from the owner's Attack.
 */
using UnityEngine;

namespace Solvenex{
	public class Ghost_Fire : MonoBehaviour
	{
		private Props props;
		private DamageInfo damageInfo;
		public int damage;
		public int hard_value;
		public float speed = 2f;
		public float x_radius = 1.5f;
		public float y_radius = 0.35f;
		
		private Vector3 to_pos = new Vector3(0,0);
		private Vector3 cur_pos = new Vector3(0,0);
		private DIR dir = DIR.DOWN;
		void Start()
		{
			props = GetComponent<Props>();
			damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damageInfo.hard_value = hard_value;
			damageInfo.damage_width = 0.3f;
			damageInfo.gameObject.SetActive(false);
		}

		void Update()
		{
			if(!GameStateController.getsSingleton().isPlaying()) return;
			
			if(!props.isPickup) return;
			
			if(props.owner == null) return;
			
			moveFire();

			if (damageInfo != null)
				damageInfo.damage = damage + props.owner.Attribute.Attack;
		}

		private void moveFire()
		{
			Vector3 local_pos = transform.localPosition;
			// Both vectors start at zero, so the first frame picks (x_radius, 0) and sets dir to
			// RIGHT.
			if(MyMath.Distance(to_pos, cur_pos) < 0.03f)
			{
				to_pos = getNextPoint();
			}
			
			Vector3 v = to_pos - cur_pos;
			// The cross-axis component is quartered before normalising, so the fire moves mostly
			// along the main axis while curving in. Each step is always speed * deltaTime long.
			if(dir == DIR.RIGHT || dir == DIR.LEFT)
			{
				v.y /= 4f;
			}else
			{
				v.x /= 4f;
			}
			v = v.normalized*speed*Time.deltaTime;
			cur_pos += v;
			local_pos.x = props.owner.transform.localPosition.x + cur_pos.x;
			local_pos.y = props.owner.transform.localPosition.y + cur_pos.y;
			transform.localPosition = local_pos;
		}
		
		/// <summary>
		/// dir advances DOWN, RIGHT, UP, LEFT and back, each case returning the matching point.
		/// </summary>
		private Vector3 getNextPoint()
		{
			Vector3 next_point = new Vector3(0,0);
			switch(dir)
			{
			case DIR.DOWN:
				next_point.x = x_radius;
				dir = DIR.RIGHT;
				break;
				
			case DIR.RIGHT:
				next_point.y = y_radius;
				dir = DIR.UP;
				break;
				
			case DIR.UP:
				next_point.x = -x_radius;
				dir = DIR.LEFT;
				break;
				
			case DIR.LEFT:
				next_point.y = -y_radius;
				dir = DIR.DOWN;
				break;
			}
			return next_point;
		}
		
		private void PickUp()
		{
			// Damage is set here too, so it is correct from the moment the damage object turns on.
			damageInfo.damage = damage + props.owner.Attribute.Attack;
			damageInfo.gameObject.SetActive(true);
			damageInfo.attacker_team_type = props.owner.MyTeamType;
		}
	}
}
