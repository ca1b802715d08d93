/*
 * Marks this NPC as the focus of a hero whose "hero_shadow" collider is in its trigger, as long as
 * that hero has no ground item, scene item or other NPC in focus and is not talking. Enter and
 * Stay both add such heroes to focus_list and call NpcFunction.detectPlayer; Stay also turns the
 * NPC toward the hero it is talking with. Exit releases the hero, ends talk and calls
 * recoverNormal once focus_list is empty. From Awake until OnDestroy it observes StageChanged
 * through StageChangedSub, and on that event it drops every focused hero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex {
	public class NpcCollideDetector : MonoBehaviour, Observer {
	    private NpcFunction npc_func;
		private Npc npc;

		private List<Hero> focus_list;

		private void Awake() {
			// The trigger collider may sit on a child object, so both components are looked up
			// from the attached rigidbody's object and its children.
			npc_func = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<NpcFunction>();
			npc      = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>();

			focus_list = new List<Hero>();
			StageChangedSub.getSingleton().addObserver(this);
		}

		public void ChangeSceneClear () {
			focus_list.Clear();
		}

	    void OnTriggerEnter2D(Collider2D other) {
			if (!npc_func.IsCanDetect()) { return; }
			else if(null==npc && GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>()) {
				npc = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>();
			}
			else if(null==npc) { return; }

			if (other.gameObject.CompareTag("hero_shadow")) {
				Hero hero          = other.attachedRigidbody.GetComponent<Hero>();

				// A hero already focused on a ground item or scene item is never claimed by this
				// NPC.
				if (hero.FocusItemOnGround != null) { return; }
				if (hero.FocusSceneItem != null) { return; }

				//如果没有focus npc并且没有talking
				if (hero.FocusNpc == null && !hero.m_isTalking) {
					npc_func.detectPlayer();
					hero.FocusNpc = npc;
					focus_list.Add(hero);
				}
			}
	    }

		private void OnTriggerStay2D(Collider2D other) {
			if (!npc_func.IsCanDetect()) { return; }
			else if(null==npc && GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>()) {
				npc = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>();
			}
			else if(null==npc) { return; }

			if (other.gameObject.CompareTag("hero_shadow")) {
				Hero hero          = other.attachedRigidbody.GetComponent<Hero>();

				if (hero.FocusItemOnGround != null) { return; }
				if (hero.FocusSceneItem != null) { return; }

				//如果在小时范围内切换了角色，需要stay函数来切换
				if (npc_func.focus_hero == hero) {
					float xOffset = (float)((hero.transform.position.x - npc.transform.position.x));
					//左右转向
					if (xOffset * npc.entity.getDir() < 0) {
						npc.entity.moveHandler.needTurn = true;
					}
				}
				//如果没有focus npc并且没有talking
				else if (hero.FocusNpc == null && !hero.m_isTalking) {
					npc_func.detectPlayer();
					hero.FocusNpc = npc;
					focus_list.Add(hero);
				}
			}
		}

	    void OnTriggerExit2D(Collider2D other) {
			if(null==npc && GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>()) {
				npc = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>();
			}
			else if(null==npc) { return; }

			if (other.gameObject.CompareTag("hero_shadow")) {
				Hero hero = other.attachedRigidbody.GetComponent<Hero>();

				if (hero.FocusNpc == npc) {
					focus_list.Remove(hero);
					hero.FocusNpc = null;
					// The NPC returns to normal only when the last hero in focus_list has left.
					if (focus_list.Count == 0) {
						npc_func.recoverNormal();
					}
					hero.EndTalk2NPC();
					hero.FocusNpc = null;
				}
				//hasn't finished 
				if (npc_func.focus_hero == hero) {
					npc_func.EndTalking();
				}
			}
	    }

		void OnDestroy() {
			//signoff the subject
			ClearSelfFromSub();
		}

		public void ClearSelfFromSub() {
			StageChangedSub.getSingleton().removeObserver(this);
		}

		/// <summary>
		/// Does nothing when not connected to Photon or when NpcFunction is missing; otherwise it
		/// interrupts the talking hero and every held hero, empties focus_list and restores the
		/// NPC.
		/// </summary>
		private void SceneChange() {
			if (!PhotonNetwork.connected) { return; }
			if (null == npc_func) { return; }

			if (null != npc_func.focus_hero) {
				npc_func.focus_hero.InterruptTalking();
				if (null != npc_func.focus_hero && null != npc_func.focus_hero.FocusNpc) {
					npc_func.focus_hero.FocusNpc = null;
				}
			}
			foreach (Hero hero in focus_list) {
				hero.FocusNpc = null;
				hero.InterruptTalking();
			}
			focus_list.Clear();
			npc_func.recoverNormal();
		}

		public void onNotify(ObEvent obEvent) {
			switch (obEvent.type) {
			case ObEventType.StageChanged:
				SceneChange();
				break;
			}
		}
	}
}
