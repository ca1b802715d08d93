/*
 * A slime ball that arcs forward from startHeight, launched upward at 10 with gravity 20. It
 * bursts into hit when it lands, touches a wall or when unableMoveDir runs. EvtBornSlime
 * network-spawns slime_prefab only on the server copy. When isCastSmallBullet is set, EvtBornSlime
 * also fires four Anim_Throwing_Bullet pieces diagonally. isExplode latches and stops the motion.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class Anim_SlimeBall_Character : FlyingObj
	{
		public float startHeight;
		public GameObject slime_prefab;
		public bool isCastSmallBullet;
		public GameObject smallBullet_prefab;

		private bool isExplode;
		/// <summary>
		/// At 10 up and 20 gravity the ball peaks after 0.5 s, 2.5 above its start.
		/// </summary>
		private float y_speed = 10;

		protected override void Start()
		{
			base.Start ();

			Vector3 falling_pos = noumenon.localPosition;
			falling_pos.y = startHeight;
			noumenon.localPosition = falling_pos;
		}
		
		// Update is called once per frame
		protected override void Update()
		{
			base.Update ();

			if (!isExplode)
			{
				y_speed += -20f * Time.deltaTime;
				Vector3 falling_pos = noumenon.localPosition;
				falling_pos.y +=y_speed * Time.deltaTime;
				noumenon.localPosition = falling_pos;

				Vector3 pos = transform.position;
				pos.x += speed * Time.deltaTime * m_ent.getDir();
				transform.position = pos;

				// Requiring downward speed stops a low startHeight from bursting on the way up.
				if (falling_pos.y <= 0.3f && y_speed < 0)
				{
					isExplode = true;
					animator.CrossFade("hit", 0.1f);
				}
			}
		}

		protected override void collideWall(DIR collide_dir)
		{
			base.collideWall (collide_dir);

			Vector3 falling_pos = noumenon.localPosition;
			// Snaps the body to the burst height so a wall hit in midair bursts at ground level.
			falling_pos.y = 0.3f;
			noumenon.localPosition = falling_pos;
			isExplode = true;
			animator.CrossFade("hit", 0.1f);
		}

		protected void unableMoveDir(DIR dir)
		{
			// The guard keeps a blocked direction from restarting hit after the burst.
			if(isExplode)
				return;

			Vector3 falling_pos = noumenon.localPosition;
			falling_pos.y = 0.3f;
			noumenon.localPosition = falling_pos;
			isExplode = true;
			animator.CrossFade("hit", 0.1f);
		}

		[DoNotRenameAttribute]
		void EvtBornSlime()
		{
			// Only the server copy creates the networked slime, so each ball yields one slime. It
			// carries the owner's PhotonView ID in its token data.
			if (this.isServerObj) 
			{
				EntityToken et = new EntityToken ();
				et.sync_view_id = owner.GetComponent<PhotonView> ().viewID;

				Vector3 pos = transform.position;
				pos.y += 0.02f;
				GameObject egg = PhotonNetwork.Instantiate (slime_prefab.name, pos, Quaternion.identity, 0, et.data);
				egg.transform.position = pos;
				egg.GetComponent<Entity> ().changeDir (m_ent.getDir ());
			}

			if (this.isCastSmallBullet)
			{
				castSmallBullet();
			}
		}

		private void castSmallBullet()
		{
			// Pieces 0 and 1 face right and pieces 2 and 3 face left. Each pair splits up and down
			// along (±1, ±0.4), which normalizes to about (±0.93, ±0.37).
			for (int i = 0; i < 4; i++) 
			{
				GameObject bullet = GameObject.Instantiate(this.smallBullet_prefab) as GameObject;
				
				bullet.transform.position = this.transform.position;


				bullet.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				
				if( i < 2 )
				{
					bullet.GetComponent<Entity>().changeDir( 1 );	
				}
				else
				{
					bullet.GetComponent<Entity>().changeDir( -1 );
				}
				
				DamageInfo damage_i = bullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
				damage_i.tag = "mDamage_collider";
				// Damage is 70% of the prefab's own value, e.g. 10 becomes 7.
				damage_i.damage = (int)((float)damage_i.damage * 0.7f);
				
				Anim_Throwing_Bullet script = bullet.GetComponent<Anim_Throwing_Bullet>();
				if( 0 == i )
				{
					script.move_dir = new Vector2(1, 0.4f).normalized;	
				}
				else if( 1 == i )
				{
					script.move_dir = new Vector2(1, -0.4f).normalized;
				}
				else if( 2 == i )
				{
					script.move_dir = new Vector2(-1, 0.4f).normalized;
				}
				else if( 3 == i )
				{
					script.move_dir = new Vector2(-1, -0.4f).normalized;
				}
				
				script.speed = 2f;
				// Each piece inherits the server flag and fades in over 0.3 s.
				script.isServerObj = isServerObj;
				
				bullet.AddComponent<FadeInObj>();
				bullet.GetComponent<FadeInObj>().fade_time = 0.3f;
			}
		}
	}

}
