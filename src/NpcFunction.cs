/*
 * Base component for an NPC's interaction with heroes: it keeps whom the NPC is talking with as a
 * PhotonView id, where -1 means nobody, and mirrors that id and a price index to other clients by
 * RPC. detectPlayer and recoverNormal switch the move AI's player detection and the tip box on and
 * off; the collide detector calls them as heroes enter and leave. Talking, EndTalking and
 * InterruptTalking forward to Npc, while HandleInput, Interaction and SetIsCanInteraction are
 * empty hooks for subclasses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex {
    public class NpcFunction : Photon.MonoBehaviour {
        protected NpcAnim npcAnim;
        protected NpcMoveAI moveAI;
        protected Npc npc;

        protected DDSystem ddSystem;

        [System.NonSerialized]
        public bool isDetectPlayer;
		///focus
		[System.NonSerialized]
		public Hero focus_hero;

		private int m_priceIndex = 0;

		//tip相关
        public GameObject tipObj;

		#region "NpcSpecial"

		private int m_talkingTargetId = -1;
		public bool isCanTalk() {
			if (m_talkingTargetId == -1) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Setting the id updates focus_hero and npc.m_isTalking locally, then sends the new id to
		/// every other client. If no PhotonView has the id, the id is still stored and sent, but
		/// focus_hero and m_isTalking stay as they were.
		/// </summary>
		public virtual int TalkingTargetId  {
			get { 
				return m_talkingTargetId;
			}
			set {
				m_talkingTargetId = value; 
				if (value != -1) {
					PhotonView targetView = PhotonView.Find(value);
					if (targetView != null) {
						focus_hero = targetView.GetComponent<Hero>();
						npc.m_isTalking = true;
					}
				}
				else {
					focus_hero = null;
					npc.m_isTalking = false;
				}
				photonView.RPC("RpcSetTalkingTargetId", PhotonTargets.Others, m_talkingTargetId);
			}
		}

		[PunRPC]
		protected void RpcSetTalkingTargetId (int target_id) {
			m_talkingTargetId = target_id;
			if (target_id != -1) {
				PhotonView targetView = PhotonView.Find(target_id);
				if (targetView != null) {
					focus_hero = targetView.GetComponent<Hero>();
					npc.m_isTalking = true;
				}
			}
			else {
				focus_hero = null;
				npc.m_isTalking = false;
			}
		}

		/// <summary>
		/// Unlike TalkingTargetId, this sets only focus_hero, is not sent to other clients, and
		/// leaves focus_hero unchanged for -1 or an unknown id.
		/// </summary>
		public void SetFocusHero (int hero_id) {
			if (hero_id != -1) {
				PhotonView targetView = PhotonView.Find(hero_id);
				if (targetView != null) {
					focus_hero = targetView.GetComponent<Hero>();
				}
			}
		}

		public virtual int PriceIndex {
			get {
				return m_priceIndex;
			}
			set {
				m_priceIndex = value;
				// Other clients store the index through RpcSetPriceIndex; the getter only returns
				// the local copy.
				photonView.RPC("RpcSetPriceIndex", PhotonTargets.Others, m_priceIndex);
			}
		}
		[PunRPC]
		protected void RpcSetPriceIndex (int index) {
			m_priceIndex = index;
		}

		#endregion


        public virtual void Awake() {
            npcAnim = GetComponent<NpcAnim>();
            moveAI = GetComponent<NpcMoveAI>();
            npc = GetComponent<Npc>();
        }

        public virtual void Start() {
            // Needs a scene object named "system" with DDSystem; a subclass that overrides Start
            // without calling this leaves ddSystem null.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        protected virtual void Update() {
		}

        public virtual void detectPlayer() {
			//如果不能被detect则不向下面运行（一般被检测到后会运行）
			if (!isCanTalk()) {
				return;
			}
			
            isDetectPlayer = true;
            if (null!=moveAI) {
                moveAI.setDetectPlayer(true);
            }
            ShowTip();
        }

        public bool IsCanDetect() {
            // An NPC without NpcAnim can always be detected; one with it is blocked only while
            // IsAfraid is true.
            if (null == npcAnim) {
                return true;
            }
            if (npcAnim.IsAfraid()) {
                return false;
            }
            return true;
        }

        public virtual void recoverNormal() {
            isDetectPlayer = false;
            if (null != moveAI) {
                moveAI.setDetectPlayer(false);
            }
            HideTips();
        }

        /// <summary>
        /// When started as a coroutine, hides the tip half a second later.
        /// </summary>
        IEnumerator DeleteTip() {
            yield return new WaitForSeconds(0.5f);
            HideTips();
        }

        public virtual bool Talking(bool isNeedTurn = false) {
			// npc is fetched again if missing; false tells the caller that this object has no Npc.
			if (null==npc) {
				npc = GetComponent<Npc>();
				if (null==npc) {
					return false;
				}
			}
            
            npc.Talking(isNeedTurn);
			return true;
        }

        public void ShowTip() {
            if (null!=tipObj) {
				if (null==npc) {
					npc = GetComponent<Npc>();
					if (null==npc) {
						return;
					}
				}
                npc.AddTipObj(tipObj);
                npc.tipBox.GetComponent<Animator>().Play("dialogBox_appear");
            }
        }

        public void HideTips() {
            if (null!=tipObj) {
				if (null==npc) {
					npc = GetComponent<Npc>();
					if (null==npc) {
						return;
					}
				}
                if (npc.tipBox != null) {
                    // Restarts the disappear animation on layer 0 from its beginning, even if it
                    // is already playing.
                    npc.tipBox.GetComponent<Animator>().Play("dialogBox_disappear", 0, 0);
                }
            }
        }

        public virtual void HandleInput(InputController.KeyType key) {
        }


		public virtual void EndTalking() {
			if (null==npc) {
				npc = GetComponent<Npc>();
				if (null==npc) {
					return;
				}
			}
			npc.EndTalking();
		}

		public void ChangeScene () {
			EndTalking();
			HideTips();
			recoverNormal();
			// Lets any component on this same GameObject that has a ChangeSceneClear method reset
			// itself; there is no error if none has one.
			gameObject.SendMessage("ChangeSceneClear", SendMessageOptions.DontRequireReceiver);
		}

		public virtual void InterruptTalking() {
			EndTalking();
		}

		//rpc回应mutiPlayer交互
		public virtual void Interaction (int hero_id) {
			// Only the master client responds; on other clients the call returns at once.
			if (!PhotonNetwork.isMasterClient) { return; }
			
		}

		public virtual void SetIsCanInteraction (bool isCanInteraction = false) {}

    }
}
