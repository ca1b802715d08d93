/*
 * Keeps an NPC captive inside a breakable cage. On Start it hides the NPC's "detection" child,
 * disables its movement AI, fright AI and interaction, and remembers whether the move AI was
 * enabled. Update polls the BreakableEntity and, once it reports broken, asks the NPC's PhotonView
 * to run the release RPC on all clients. Break breaks the cage locally and restores the NPC
 * through ReleaseNpc. Disabling an unbroken cage hides the NPC, and enabling the cage shows it
 * again.
 */
using UnityEngine;

namespace Solvenex
{
	public class CageCanBeAtk : MonoBehaviour
	{
		public Npc npc;

		//NPC初始的是否会移动
		private bool npc_move_ai_origin = false;

		BreakableEntity m_ent;
		bool isBroken;

		private bool isReleaseNpc;

		void Start()
		{
			if (npc == null) {
				// When no NPC is assigned, falls back to the first Npc found under the cage's
				// parent, so the cage and its NPC are expected to share a parent.
				npc = this.transform.parent.GetComponentInChildren<Npc> ();
			}
			if (npc != null) {
				//防止被鸟类抓走
				Transform t = npc.transform.Find ("detection");
				if (t != null) {
					t.gameObject.SetActive (false);
				}

				//暂停怪物追击、害怕的AI
				NpcMoveAI npcAI = npc.GetComponent<NpcMoveAI>();
				if (npcAI != null) { 
					npc_move_ai_origin = npcAI.enabled;
					npcAI.enabled = false; 
				}
				NpcFrightenedMove npcFrightenedAI = npc.GetComponent<NpcFrightenedMove> ();
				if (npcFrightenedAI != null) {
					npcFrightenedAI.enabled = false;
				}

				// 关闭可交互性
				NpcFunction npcFunction = npc.GetComponent<NpcFunction> ();
				if (npcFunction != null) {
					npcFunction.SetIsCanInteraction (false);
				}
			}
			m_ent = GetComponent<BreakableEntity> ();
		}

		void Update()
		{
			// isBroken latches, so the release RPC is requested only once even though IsBreak
			// stays true on every later frame.
			if (!isBroken && m_ent != null && m_ent.IsBreak) {
				isBroken = true;
				RpcReleaseNpc ();
			}
		}

		void OnDisable()
		{
			BreakableEntity m_ent = GetComponent<BreakableEntity> ();
			if (m_ent != null && !m_ent.IsBreak && npc != null) {
				npc.gameObject.SetActive (false);
			}
		}

		void OnEnable()
		{
			if (npc != null) {
				npc.gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// 恢复NPC的追踪AI
		/// </summary>
		void ReleaseNpc()
		{
			if (npc != null) {
				Transform t = npc.transform.Find ("detection");
				if (t != null) {
					t.gameObject.SetActive (true);
				}
				NpcMoveAI npcAI = npc.GetComponent<NpcMoveAI>();
				if (npcAI != null) { 
					// The move AI is turned back on only if it was enabled before capture, while
					// the frightened AI is re-enabled unconditionally.
					if (npc_move_ai_origin) {
						npcAI.enabled = true; 
					}
				}
				NpcFrightenedMove npcFrightenedAI = npc.GetComponent<NpcFrightenedMove> ();
				if (npcFrightenedAI != null) {
					npcFrightenedAI.enabled = true;
				}

				// 恢复可交互性
				NpcFunction npcFunction = npc.GetComponent<NpcFunction> ();
				if (npcFunction != null) {
					if (npcFunction.gameObject.activeInHierarchy)
						npcFunction.SetIsCanInteraction (true);
				}
			}
		}

		void OnApplicationQuit()
		{
			npc = null;
		}


		void RpcReleaseNpc() 
		{
			if (isReleaseNpc)
				return;
			
			if (npc != null) {
				npc.photonView.RPC ("RpcReleaseNpc",PhotonTargets.All);
			} else {
				Debug.LogError (this.name + " npc is null");
			}
		}

		public void Break() 
		{
			if (isReleaseNpc)
				return;
			
			isBroken = true;
			isReleaseNpc = true;
			if (m_ent != null) {
				m_ent.Break(1, 4);
			}
			ReleaseNpc ();
		}


	}
}
