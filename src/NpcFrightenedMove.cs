/*
 * On the master client only, makes an NPC run away from the nearest monster and later walk back to
 * where it started. Once every client has loaded the scene and a delay has passed, it searches the
 * monster layer within 5 units each frame; a hit starts a flight of 1.5 to 3 seconds with
 * NpcMoveAI disabled. Two seconds after the flight ends the NPC heads back to its start point, and
 * NpcMoveAI is enabled again on arrival.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex {
	public class NpcFrightenedMove : MonoBehaviour {
		DDSystem ddSystem;
		Npc npc;
		Animator m_animator;

		Transform monster_target;
		float delay_check_frightened = 2f;

		bool isFrightened;
		Vector2 frightened_move_dir;
		float frightened_move_timer;

		Vector2 origin_pos;
		bool isMove2Origin;

		void Start () {
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			npc = GetComponent<Npc>();
			m_animator = GetComponent<Animator>();
			origin_pos = transform.position;
		}

		void Update () {
			if (!PhotonNetwork.isMasterClient) { return; }
			// While any client is still loading, the delay is reset to 1 second, so detection
			// starts 1 second after loading ends rather than after the initial 2.
			if (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) { delay_check_frightened=1; return; }

			if (delay_check_frightened>0)   {delay_check_frightened-=Time.deltaTime;    return;}

			//往怪物那里吓
			if (!isFrightened) {
				monster_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.monster_layer, transform, 5f);
				if (monster_target != null) {
					isFrightened = true;
					frightened_move_timer = Random.Range(1.5f, 3f);
					// Points from the monster to the NPC: a monster at (0,0) and an NPC at (3,4)
					// give (0.6,0.8).
					frightened_move_dir = (transform.position - monster_target.position).normalized;

					NpcMoveAI aI = GetComponent<NpcMoveAI>();
					if (aI != null) { aI.enabled = false; }
				}
				// 回原位
				if (isMove2Origin) {
					UpdateMoveToOrigin();
				}
			}
			//吓跑了一会
			else {
				UpdateFrightenedMove();
			}
			
		}

        void UpdateFrightenedMove() {
            // While talking, the flight timer does not count down, so the flight is paused, not
            // shortened.
            if (npc.m_isTalking) { return; }

            if (!m_animator.IsInTransition(0)) {
                m_animator.CrossFade("afraid", 0.1f);
            }
            // Flight runs at 2.5 times the NPC's move speed; the return below uses 1 times.
            npc.entity.moveHandler.offset_x = npc.MoveSpeed * frightened_move_dir.x * 2.5f;
            npc.entity.moveHandler.offset_y = npc.MoveSpeed * frightened_move_dir.y * 2.5f;
            if (npc.entity.moveHandler.offset_x * npc.entity.getDir() < 0) {
                npc.entity.moveHandler.needTurn = true;
            }

			frightened_move_timer -= Time.deltaTime;
			if (frightened_move_timer < 0) {
				isFrightened = false;
				m_animator.CrossFade("idle", 0.1f);
				// 吓跑了一会, 把控制权交还给original ai
				StartCoroutine(delayMove2Origin());
			}
		}

		IEnumerator delayMove2Origin() {
			yield return new WaitForSeconds(2f);
			isMove2Origin = true;
		}

		// 复杂的飞行轨迹很奇怪, simple一点.
		void UpdateMoveToOrigin () {
			if (npc.m_isTalking) { return; }

			if (!m_animator.IsInTransition(0)) {
                m_animator.CrossFade("move", 0.1f);
            }

			Vector2 move_dir = (origin_pos - (Vector2)transform.position).normalized;
			npc.entity.moveHandler.offset_x = npc.MoveSpeed * move_dir.x * 1f;
            npc.entity.moveHandler.offset_y = npc.MoveSpeed * move_dir.y * 1f;
            if (npc.entity.moveHandler.offset_x * npc.entity.getDir() < 0) {
                npc.entity.moveHandler.needTurn = true;
            }

			// Arrival means MyMath.DistanceYHalf below 0.3; until then the NPC keeps moving each
			// frame.
			if (MyMath.DistanceYHalf(origin_pos, transform.position) < 0.3f) {
				isMove2Origin = false;
				m_animator.CrossFade("idle", 0.1f);

				NpcMoveAI aI = GetComponent<NpcMoveAI>();
				if (aI != null) { aI.enabled = true; }
			}
			
		}
	}
}
