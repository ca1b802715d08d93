/*
 * Entity that temporarily turns a teammate into a wandering animal. setup must run before Start:
 * it stores the teammate, disables its AI, flags it as an animal and hides its weapon. Start
 * passes the teammate to BecomeAnimalCtrl and randomises the duration by ±20%. On the master
 * client, UpdateMove alternates idle and move phases and steers the teammate's move handler at a
 * random angle. AnimalOver undoes setup.
 */
using UnityEngine;

namespace Solvenex
{
	public class TeammateAnimal : Entity
	{
		//队友
		private Teammate teammate;
		private TeammateAI teammate_ai;

		private Animator animator;
		private BecomeAnimalCtrl animCtrl;

		protected float idle_time;
		protected float move_time;
		protected float move_dir;

		public TeammateAnimal()
		{

		}

		protected override void Start()
		{
			base.Start();
			animCtrl = GetComponent<BecomeAnimalCtrl>();
			animator = GetComponent<Animator>();

			idle_time = Random.Range(1f, 4f);
			move_time = Random.Range(1f, 4f);
			// The angle is in radians from 0 to 3.13, the upper half-circle; later cycles may
			// negate it to reach the lower half.
			move_dir = Random.Range(0, 314) / 100f;

			animCtrl.setup(teammate);
			// For example, a duration of 10 becomes a random value between 8 and 12.
			animCtrl.duration = UnityEngine.Random.Range(animCtrl.duration*0.8f, animCtrl.duration*1.2f);

            teammate.GetComponent<Animator>().Play("idle",0,0);//队友像动物的时候不动笔
		}

		public void setup(Teammate t)
		{
			teammate = t;
			teammate_ai = teammate.GetComponent<TeammateAI>();
			teammate_ai.enabled = false;
			teammate.IsAnimal = true;
            teammate.GetComponent<HumanAppearance>().HideWeapon();
		}

		protected override void Update()
		{
			base.Update();
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
		}

		protected override void UpdateMove()
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);


			// The phases run idle, then move, then one frame that rolls new times and a new angle
			// before idling again.
			if (idle_time > 0)
			{
				idle_time -= Time.deltaTime;
			}
			else if (move_time > 0)
			{

				move_time -= Time.deltaTime;
				// Steering happens only in the idle or move state; other animator states leave the
				// move handler untouched.
				if (asi.fullPathHash == Animator.StringToHash("Base Layer.idle") ||
				    asi.fullPathHash == Animator.StringToHash("Base Layer.move"))
				{
					// The speed is split by the angle, so π/2 moves straight along y and an angle
					// near π moves left.
					teammate.moveHandler.offset_x = animCtrl.animal_move_speed * Mathf.Cos(move_dir);
					teammate.moveHandler.offset_y = animCtrl.animal_move_speed * Mathf.Sin(move_dir);
					// Opposite signs of the x offset and the facing mean the teammate would move
					// backward, so a turn is requested.
					if (teammate.moveHandler.offset_x * teammate.getDir() < 0)
					{
						teammate.moveHandler.needTurn = true;
					}
				}

			}
			else
			{
				idle_time = Random.Range(1f, 4f);
				move_time = Random.Range(1f, 4f);
				move_dir = Random.Range(0,314)/100f;
				if(Random.Range(0,2)==0)
				{
					move_dir*=-1f;
				}
			}
		}

		private void AnimalOver()
		{
            if (PhotonNetwork.isMasterClient)
            {
                // Only the master re-enables the AI, matching where UpdateMove drives movement.
                teammate_ai.enabled = true;
            }
			teammate.IsAnimal = false;
			teammate.BroadcastMessage("MsgAnimalRecover", SendMessageOptions.DontRequireReceiver);
            teammate.GetComponent<HumanAppearance>().ShowWeapon();
		}
	}



}
