/*
 * Spawns one item from itemList onto a networked pedestal, picked with the seed that GetSyncSeed
 * returns for the pedestal's name. Start parents and renames the object, fetches the seed, then
 * calls Init. Init runs at most once per object, and only the master client creates the item.
 * RpcFallToGround lets the master make every client play the fall animation and then move the
 * pedestal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class PedestalForBoss:SceneItem {
        //可选的物品列表
        [SerializeField] private List<string> itemList;

        private bool isInit;
        protected override void Awake() {
            base.Awake();
        }

        protected override void Start() {
            base.Start();
            if (null == transform.parent) {
                transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
            }
            // The name becomes the key for GetSyncSeed and for the saved chest state, so the
            // sibling index, level and stage index are appended to tell apart pedestals that share
            // a base name; this has to happen before the seed is fetched.
            name = name + "_" + transform.GetSiblingIndex() + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;

            random_seed = ddSystem.GetSyncSeed(transform.name);
            Debug.Log("random_seed " + random_seed);
            // When a profile is loading and its chest state for this name is false, isInit is set
            // so that Init returns without spawning anything.
            if (GameSettingMgr.singleton.isLoadProfile && !ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name)) {
                isInit = true;
            }
            Init();
        }

        private void Init() {
            if (isInit) {
                return;
            }
            isInit = true;
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            // The global Random state is saved and restored around the seeded draw so that other
            // code's random sequence carries on unchanged.
            UnityEngine.Random.State state = UnityEngine.Random.state;

            UnityEngine.Random.InitState(random_seed);

            // itemList needs at least one entry; Range with int bounds returns 0 to Count-1, so
            // three entries give 0, 1 or 2.
            int ran = UnityEngine.Random.Range(0, itemList.Count);

            Item item = ddSystem.equipMgr.getEquipmentCloneAndInit(itemList[ran]);
            item.Sync_Seed = random_seed;
            item.gameObject.SetActive(true);
            // The item sits at the origin of the child named noumenon and is marked not for sale,
            // with ParentId pointing back at this pedestal's view.
            item.transform.parent = transform.Find("noumenon");
            item.transform.localPosition = Vector3.zero;
            item.IsForSale = false;
            item.ParentId = photonView.viewID;

            UnityEngine.Random.state = state;
        }


        public void RpcFallToGround(Vector3 pos) {
            if (PhotonNetwork.isMasterClient) {
                // Targets All, so the master runs the handler as well.
                photonView.RPC("OnEventFallToGround", PhotonTargets.All, pos);
            }
        }

        [PunRPC]
        protected void OnEventFallToGround(Vector3 pos) {
            GetComponent<Animator>().Play("fall");
            StartCoroutine(DelayShow(pos));
        }

        private IEnumerator DelayShow(Vector3 pos) {
            // The position is set only after two end-of-frame waits, once the fall animation has
            // already been started.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            transform.position = pos;
        }
    }
}
