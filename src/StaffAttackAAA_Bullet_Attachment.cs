/*
 * Arcs the bullet's particles up and down while FlyingObj moves the bullet itself. Start takes
 * particle systems directly under noumenon, lifts them to start_height, sets the fly distance to
 * 10, and slows the bullet by its flight angle. Update applies gravity to y_speed and moves each
 * particle's height. When one descends to hitGround_height, the animator goes from flying to hit.
 * The damage collider can follow the first particle. collideWall and attackCollided only set
 * isHit, which freezes the particles.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{

public class StaffAttackAAA_Bullet_Attachment : MonoBehaviour
{
	public float start_height;//发射时粒子发射点高度
	public float hitGround_height;//英雄脚底高度
	public float y_speed;//发射时粒子Y方向速度
	public float gravity;//粒子下落重力加速度
	public bool  is_DamageCollider_follow;//碰撞盒是否跟随粒子
	private List<Transform> particles_transform_list;//粒子列表

	private FlyingObj flyObj;

	private bool isHit;
	private Animator animator;
	private Transform damage_t;
	
	void Start()
	{
		flyObj = GetComponent<FlyingObj>();
		flyObj.fly_Dist = 10;
		animator = GetComponent<Animator>();
		damage_t = transform.Find("noumenon/damageObject");
		//获得每一个粒子的transform
		particles_transform_list = new List<Transform>();
		ParticleSystem[] ps_list = GetComponentsInChildren<ParticleSystem>();
		for(int i = 0 ; i < ps_list.Length; i++)
		{
			// Nested particle systems are left out because they move with their parents.
			if(ps_list[i].transform.parent.name.Equals("noumenon"))
				particles_transform_list.Add(ps_list[i].transform);
		}
		//设置每一个粒子的初始位置
		for(int i = 0; i < particles_transform_list.Count;  i++)
		{
			Transform t = particles_transform_list[i];
			Vector3 pos_diff = t.transform.position - transform.position;
			// Keeps each particle's horizontal offset from the bullet but sets its height to
			// start_height.
			pos_diff.y = start_height;
			t.transform.position = pos_diff + this.transform.position;
		}
		//初始化碰撞盒位置
		if(is_DamageCollider_follow && particles_transform_list.Count > 0 && damage_t != null)
			damage_t.transform.position = particles_transform_list[0].position;

		//根据飞行角度减少子弹速度
		float fly_angle_to_level = Mathf.Abs(Mathf.Atan2(Mathf.Abs(flyObj.getFlyDir().y), Mathf.Abs(flyObj.getFlyDir().x)) * 57.29578f);
		// The angle from horizontal is in degrees from 0 to 90; 0 keeps full speed and 20 halves
		// it.
		flyObj.speed *= (1 - fly_angle_to_level / 40f);
	}
	
	void Update()
	{
		if(isHit)
			return;
		//实时改变Y速度
		y_speed -= Time.deltaTime * gravity;
		//每帧更新粒子的位置
		for(int i = 0; i < particles_transform_list.Count; i ++)
		{
			Transform t = particles_transform_list[i];
			Vector3 pos_diff = t.transform.position - transform.position;
			pos_diff.y += y_speed * Time.deltaTime;
			t.transform.position = pos_diff + this.transform.position;
			//如果某个粒子低于英雄脚底，并且Y方向反向运动，执行撞地动画
			if(pos_diff.y <= hitGround_height && y_speed < 0)
			{
				isHit = true;
				// hit plays only from the flying state outside a transition, so it is never
				// restarted.
				if(!animator.IsInTransition(0))
				{
					if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.flying"))
					{
						animator.Play("hit");
					}
				}
			}
		}

		//每帧更新damage_t的位置
		if(is_DamageCollider_follow && particles_transform_list.Count > 0 && damage_t != null)
			damage_t.transform.position = particles_transform_list[0].position;
	}

	private void collideWall(DIR collide_dir)
	{
		isHit = true;
	}

	private void attackCollided()
	{
		isHit = true;
	}
}

}
