/*
 * A thrown container that flies like Anim_Throwing_Bullet and turns into a present on landing or
 * on a hit. The present is either a bomb instance or a random pickup from the drop systems. With
 * isBornDirectly it skips the flight, makes the present in Start and destroys itself. The rolls
 * come from seed, so copies with the same seed draw the same result. _is_generated allows at most
 * one present.
 */
using UnityEngine;
using Attribute = OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class Anim_Throwing_Item : FlyingObj
	{
		// 初始炸弹位置的y轴高度
		public float init_height = 1.0f;
		//炸弹开始下落时初始的Y轴方向的速度
		public float y_speed_factor = 0.5f;
		//炸弹下落的重力加速度
		public float gravity_a = 10.0f;
		//触地高度
		public float fallDown_height = 0.3f;
		[Range(0,100)]
		//生成炸弹的概率
		public int bombRate = 70;
		[Range(0,100)]
		//生成回复物的概率
		public int supplyRate = 50;

		//如果飞到地面就不用移动
		public bool isNeedMove = true;
		
		[System.NonSerialized]
		public Vector2 move_dir = Vector2.zero;

		public bool isNeedBorn;
//落地时隐藏的物体
		public GameObject[] hitGroundHideObj;
		public GameObject bomb;
//是否直接出现（不飞）
		public bool isBornDirectly;
		
		//炸弹Y轴速度
		private float y_speed;
		//炸弹是否触底
		private bool isHitGround;

		/// <summary>
		/// Set once a present is made; GeneratePresent checks it so a landing followed by a hit
		/// still yields one present.
		/// </summary>
		private bool _is_generated;

		// Use this for initialization
		protected override void Start()
		{
			base.Start ();

			_is_generated = false;

			y_speed = y_speed_factor * Mathf.Abs(speed);

			Vector3 pos = noumenon.localPosition;
			pos.y = init_height;
			noumenon.localPosition = pos;

			if (this.isNeedBorn)
			{
				this.animator.Play("born");
			}

			if(isBornDirectly)
			{
				GeneratePresent();
			}
		}
		
		// Update is called once per frame
		protected override void Update()
		{
			base.Update ();

			// Direct mode never flies or lands.
			if(isBornDirectly)
				return;
			
			if(isHitGround)
				return;
			
			
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
			if (info.fullPathHash == Animator.StringToHash ("Base Layer.flying") 
			    || info.fullPathHash == Animator.StringToHash("Base Layer.born")) 
			{
				// 竖直方向移动
				y_speed -= gravity_a * Time.deltaTime;
				Vector3 pos = noumenon.localPosition;
				pos.y += y_speed * Time.deltaTime;
				noumenon.localPosition = pos;
				
				if(pos.y <= fallDown_height 
				   && !animator.IsInTransition(0))
				{
					isHitGround = true;
					animator.CrossFade("hit", 0.1f);
					GeneratePresent();
				}
				
				
				pos = transform.position;
				if( isNeedMove )
				{
				if( move_dir != Vector2.zero )
				{
					pos.x += move_dir.x * speed * Time.deltaTime;
					pos.y += move_dir.y * speed * Time.deltaTime;
				}
				else
				{
					pos.x += flyDir.x * speed * Time.deltaTime;
					pos.y += flyDir.y * speed * Time.deltaTime;
				}
				}
				transform.position = pos;
			}
			
			
		}

		private void GeneratePresent()
		{
			if(_is_generated)
				return;

			// Null entries in hitGroundHideObj are skipped.
			foreach(GameObject obj in hitGroundHideObj)
			{
				if( null != obj)
				{
					obj.SetActive(false);
				}
			}

			// The present goes 0.2 below noumenon's world position.
			Vector3 pos = noumenon.position;
			pos.y = pos.y - 0.2f;

			// Reseeds UnityEngine.Random's shared state, so this roll and the one in BornSomething
			// both follow from seed.
			UnityEngine.Random.InitState(seed);
			int dice = UnityEngine.Random.Range(0,100);

			if( dice < bombRate )
			{
				BornBombing(pos);
			}
			else
			{
				// BornSomething draws the next number from the same seeded sequence.
				BornSomething(pos);
			}

			_is_generated = true;
			if(isBornDirectly)
			{
			// Only direct mode destroys itself; a flown item stays so the hit animation can play.
			GameObject.Destroy(this.gameObject);
	}
		}

		private void BornSomething(Vector3 pos)
		{
			// Bands: 0–24 Boomerang, 25–49 Dagger, 50–74 two apples, then three values each for
			// MagicOrb, PendantTypeA, PendantTypeB, ScareCrowDoll, SlimeBomb and SpellBook, 93–96
			// SummonSkull, and 97–99 WeirdBlood.
			int dice = UnityEngine.Random.Range(0,100);
			if(dice < 25)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.Boomerang);
			}
			else if(dice < 50)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.Dagger);
			}
			else if(dice < 75)
			{
				//随机生成两个苹果
				DDSystem.Instance.itemDropSys.supply_dropSys.GetSupplyApple(pos);
				DDSystem.Instance.itemDropSys.supply_dropSys.GetSupplyApple(pos);
			}
			else if(dice < 78)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.MagicOrb);
			}
			else if(dice < 81)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.MagicPendantTypeA);
			}
			else if(dice < 84)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.MagicPendantTypeB);
			}
			else if(dice < 87)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.ScareCrowDoll);
			}
			else if(dice < 90)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.SlimeBomb);
			}
			else if(dice < 93)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.SpellBook);
			}
			else if(dice < 97)
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.SummonSkull);
			}
			else
			{
				DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.WeirdBlood);
			}
		}
		
		private void BornBombing(Vector3 pos)
		{
			GameObject bombInstance = GameObject.Instantiate(this.bomb) as GameObject;

			bombInstance.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			bombInstance.transform.localPosition = pos;
			// The bomb faces the flight direction; a flyDir.x of zero gives -1.
			bombInstance.GetComponent<Entity>().changeDir(flyDir.x > 0 ? 1 : -1);
		}
		
		protected override void attackCollided()
		{
			base.attackCollided ();
			
			if( null == animator)
				animator = GetComponent<Animator>();
			
			animator.CrossFade("hit", 0.1f);
			// A hit also produces the present; the guard stops a second one on landing.
			GeneratePresent();
		}
		
		protected override void collideWall(DIR collide_dir)
		{
			base.collideWall (collide_dir);
		}
	}
}
