/*
 * Base for interactable scene objects. It holds localized name and intro text, a seed and a save
 * flag for subclasses, and two values kept in step across the network. For playerId and
 * isCanInteraction, the setter stores the value and, on the master client only, sends it to the
 * other clients by RPC; the RPC handlers ignore calls that arrive on the master. Subclasses
 * override Interaction, IsCanInteraction and the IsCanInteractionChange hook.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class SceneItem:Entity {
        //出现条件
        public ConditionLevel appear_condition;


        //语言本地化
        public DictionaryOfGameLanguageAndString itemName;
        public DictionaryOfGameLanguageAndString itemIntro;

        //是否重置物品名称
        [System.NonSerialized] public bool isNeedResetName = true;


        [System.NonSerialized]
        public int random_seed;

        [HideInInspector]
        public bool IsNeedSave;



        #region Instance Functions

        public virtual string GetItemName() {
            // Returns the entry for the language currently set in GameSettingMgr.
            return itemName[GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// Uses the same language lookup as the name; the base version ignores player_name.
        /// </summary>
        public virtual string GetItemIntro(string player_name) {
            return itemIntro[GameSettingMgr.singleton.language];
        }


        protected override void Awake() {
            base.Awake();
        }

        protected override void Start() {
            base.Start();
        }

        /// <summary>
        /// Must be started as a coroutine: after one end-of-frame wait plus 0.1 seconds it moves
        /// the object under the current stage's other layer.
        /// </summary>
        protected IEnumerator toOtherLayerDelay() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(0.1f);
            transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
        }

        public virtual void Interaction(int playerId) {

        }

        public virtual bool IsCanInteraction() {
            return isCanInteraction;
        }

        #endregion



        #region Get/Set


        /// <summary>
        /// Stays -1 until it is set.
        /// </summary>
        private int m_player_id=-1;
        public int playerId {
            get {
                return m_player_id;
            }
            set {
                // On a non-master client this changes only the local copy; only the master's value
                // is broadcast.
                m_player_id = value;
                if (PhotonNetwork.isMasterClient) {
                    photonView.RPC("RpcSetPlayerId", PhotonTargets.Others,m_player_id);
                }
            }
        }

        [PunRPC]
        protected void RpcSetPlayerId(int player_id) {
            // The master holds the value and never takes one from this RPC.
            if (PhotonNetwork.isMasterClient) {
                return;
            }
            m_player_id = player_id;
        }

        private bool m_isCanInteraction = true;
        public bool isCanInteraction {
            get {
                return m_isCanInteraction;
            }

            set {
                // The hook fires before the new value is stored, so an override that reads
                // isCanInteraction still sees the old value.
                if (m_isCanInteraction!=value) {
                    IsCanInteractionChange();
                }
                m_isCanInteraction = value;
                if (PhotonNetwork.isMasterClient) {
                    photonView.RPC("RpcSetIsCanInteraction", PhotonTargets.Others, m_isCanInteraction);
                }
            }
        }

        [PunRPC]
        protected void RpcSetIsCanInteraction(bool isCan) {
            if (PhotonNetwork.isMasterClient) {
                return;
            }
            // Clients run the change hook the same way when the received value differs from their
            // own.
            if (m_isCanInteraction != isCan) {
                IsCanInteractionChange();
            }
            m_isCanInteraction = isCan;
        }


        protected virtual void IsCanInteractionChange() {

        }
        #endregion

    }
}
