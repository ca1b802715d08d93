/*
 * Bait that is lobbed forward. Its noumenon arcs under gravity_a while the root moves along
 * move_dir at speed. After over_timer seconds it instantiates shark_obj_prefab at its position,
 * gives the shark damage_factor times its own damage, and links the shark to this entity. Side
 * walls send it back and cut its speed to 70%.
 */
using System;
using UnityEngine;

using Attribute = OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// 鲨鱼饵料的脚本
	/// </summary>
	public class Anim_SharkBait : FlyingObj
	{
		// public
		[System.NonSerialized]
		public Vector2 move_dir = Vector2.zero;

		public GameObject shark_obj_prefab;
		public float init_height = 1;
		public float y_speed_factor = 0.5f;
		public float gravity_a = 10.0f;
		public float damage_factor;
		public float over_timer = 0.3f;

		//private
		private float y_speed;
		private bool isOver;



		// Use this for initialization
		protected override void Start()
		{
			base.Start ();

			// The upward speed is proportional to the ground speed, e.g. speed 4 and factor 0.5
			// give 2.
			y_speed = y_speed_factor * Mathf.Abs(speed);

			Vector3 pos = noumenon.localPosition;
			pos.y = init_height;
			noumenon.localPosition = pos;

			// A zero move_dir means none was set before Start, so it falls back to straight ahead
			// along the facing.
			if( this.move_dir == Vector2.zero )
			{
				this.move_dir = new Vector2((float)m_ent.getDir(), 0);
			}
		}

		// Update is called once per frame
		protected override void Update()
		{
			base.Update ();

			// 竖直方向移动
			y_speed -= gravity_a * Time.deltaTime;
			Vector3 pos = noumenon.localPosition;
			pos.y += y_speed * Time.deltaTime;
			noumenon.localPosition = pos;

			// 往前进
			pos = this.transform.position;
			pos.x += this.move_dir.x * speed * Time.deltaTime;
			pos.y += this.move_dir.y * speed * Time.deltaTime;
			this.transform.position = pos;

			if( isOver )
				return;

			// The countdown uses the public field itself, so its value is used up.
			over_timer -= Time.deltaTime;
			if( over_timer < 0 )
			{
				isOver = true;
				FlyOver();
			}
		}
		
		/// <summary>
		/// 飞行停止时候的脚本
		/// </summary>
		private void FlyOver()
		{
			GameObject shark_obj = GameObject.Instantiate(shark_obj_prefab) as GameObject;
			shark_obj.transform.position = this.transform.position;
			// The shark is parented to the current stage's temporary object layer.
			shark_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

			DamageInfo shark_damage = shark_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			DamageInfo magic_damage = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			shark_damage.damage = (int)(magic_damage.damage * damage_factor);
			SharkBiteObj script = shark_obj.GetComponent<SharkBiteObj>();
			script.bait_obj = this.m_ent;
		}
		
		protected override void collideWall(DIR collide_dir)
		{
			base.collideWall (collide_dir);

			// The left wall reverses only when moving left. The right wall forces leftward
			// whatever the direction. Both cut speed to 70% each time they hit.
			if( collide_dir == DIR.LEFT && this.move_dir.x < 0 )
			{
				this.move_dir.x = Mathf.Abs( this.move_dir.x );
				speed = speed * 0.7f;
			}
			else if( collide_dir == DIR.RIGHT )
			{
				this.move_dir.x = -Mathf.Abs( this.move_dir.x );
				speed = speed * 0.7f;
			}

		}
	}
}
