/*
 * Chooses one group of scene objects to keep from several candidates, keeps one random member of
 * that group's possible_obj_list, and parks everything else. Once every client has loaded the
 * scene, DelayInit seeds UnityEngine.Random from GetSyncSeed for a level, stage-index and
 * hierarchy-name key, so clients that get the same seed make the same choice. InitResult drops
 * groups whose game_round is above the current round and activates one survivor through
 * PossibleList.setActive. Parked views stop serializing and are queued in wait_detach_list; Update
 * reparents and deactivates them each frame, and ClearObjsProcess later unregisters and destroys
 * them. StopInit or DestroySelf set isComplete, so the delayed choice is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    //是为了解决共享内存不同步的问题，所以设定一次随机可能性的结果值不变。
    //解决方案为：所有的obj都返回到一个随机把控的地方，然后在最前来确定最后的座位位置，
    //接着把确定的物体从集合中返回，然后删除所有剩下的物体
    //由于物体随着场景的分割出生，所以需要所有物体先预生成，预删除，所以为了将所有物体归类整理
    //加入该父类，在场景大小区块运行完最后一个物体产生位置后 ，
    //才运行该类来归类物体，归类结束后，才运行选择一个物体产生，返回位置，删除多余的敌人运算
    //1为总开关，所以物体出来前，即使是owner还是不是owner，都不会产生物体。等1完成后，
    //2，多一个delaycoroutine coroutine延时1秒删除，这样就不会覆盖掉其他延时过程
    public class PossibleChoiceObject : PossibleObjectBase
    {
        /// <summary>
        /// A candidate group. Every object in obj_list is kept or parked together, while
        /// possible_obj_list keeps only one randomly picked member when the group is kept. The
        /// class is Serializable so groups can be filled in the inspector.
        /// </summary>
        [Serializable]
        public class PossibleList
        {
            public List<GameObject> obj_list = null;
            public List<GameObject> possible_obj_list = null;            
            /// <summary>
            /// InitResult drops the group while the current game round is below this value. For
            /// example, 3 keeps the group out in rounds 1 and 2.
            /// </summary>
            public int game_round = 1;//发生该场景效果的轮次

            public PossibleList()
            {
                obj_list = new List<GameObject>();
                possible_obj_list = new List<GameObject>();
                //默认为第一回合出现
                if(game_round == 0)
                {
                    game_round = 1;
                }
            }


            /// <summary>
            /// Only deactivates objects. Unlike setActive(false), it leaves parents, positions and
            /// PhotonView flags untouched and queues nothing for destruction.
            /// </summary>
            public void Disable(PossibleChoiceObject pco)
            {
                //分有连接序列的物体
                for (int i = 0; i < possible_obj_list.Count; i++)
                {
                    GameObject obj = possible_obj_list[i];
                    if (obj != null)
                    {
                        obj.SetActive(false);
                    }
                }

                //非连接序列的物体
                for (int i = 0; i < obj_list.Count; i++)
                {
                    GameObject obj = obj_list[i];
                    if (obj != null)
                    {
                        obj.SetActive(false);
                    }
                }
            }

            /// <summary>
            /// Keeps or parks the group. Its Random calls draw from whatever state is current: one
            /// draw for the member pick, and two coordinates for each parked object. Inside
            /// InitResult that state is the seeded one, so the count and order of these calls must
            /// match on each client for later picks to match.
            /// </summary>
            public void setActive(bool isActive, PossibleChoiceObject pco)
            {
                int index = 0;
                if (possible_obj_list.Count > 0)
                {
                    // Integer Range excludes the upper bound, so 3 members give 0, 1 or 2. An
                    // empty list leaves index at 0, and the loop below never runs. The draw still
                    // happens when isActive is false.
                    index = UnityEngine.Random.Range(0, possible_obj_list.Count);
                }

                for (int i = 0; i < possible_obj_list.Count; i++)
                {
                    GameObject obj = possible_obj_list[i];
                    if (obj != null)
                    {
                        // A member is parked when the whole group is rejected or when it is not
                        // the picked one.
                        if (isActive == false || i != index)
                        {
                            // Moved under this component first. UpdateDettachObj later reparents
                            // the queued views under the current stage.
                            obj.transform.parent = pco.transform;

                            //将没用的物体所有的位置给他放到CreateCells的外面，免得产生了一堆viewer,
                            obj.transform.position = new Vector3(UnityEngine.Random.Range(200, 400), UnityEngine.Random.Range(200, 400), 0);
                            // Passing true includes inactive children, so disabled sub-objects are
                            // also stopped and queued.
                            PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                            foreach (PhotonView pv in pvs)
                            {
                                if (pv != null)
                                {
                                    pv.IsCanSerializeView = false;
                                    // AddWaitDettachObj is private but reachable, because
                                    // PossibleList is nested in PossibleChoiceObject.
                                    pco.AddWaitDettachObj(pv);
                                }
                            }
                            // Without a PhotonView there is nothing to destroy later, so the
                            // object is simply deactivated. With a view, its entities stop syncing
                            // position, and the queued views are left to UpdateDettachObj and
                            // ClearObjsProcess.
                            if (pvs.Length == 0)
                            {
                                obj.SetActive(false);
                            }
                            else
                            {
                                Entity[] ents = obj.GetComponentsInChildren<Entity>(true);
                                foreach (Entity ent in ents)
                                {
                                    if (ent != null)
                                    {
                                        ent.IsSyncPos = false;
                                    }
                                }
                            }

                            // Nested possible-object components inside a parked object are told to
                            // disable their own candidates as well.
                            PossibleObjectBase[] pos = obj.GetComponentsInChildren<PossibleObjectBase>();
                            foreach (PossibleObjectBase po in pos)
                            {
                                if (po != null)
                                {
                                    po.DisableAllObject();
                                }
                            }
                        }
                        else
                        {
                            // The picked member is shown, and its views may serialize again,
                            // undoing the DisableSerialize done at Start.
                            obj.SetActive(true);

                            PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                            foreach (PhotonView pv in pvs)
                            {
                                if (pv != null)
                                {
                                    pv.IsCanSerializeView = true;
                                }
                            }
                        }
                    }

                }

                //not linked objs
                for (int i = 0; i < obj_list.Count; i++)
                {
                    GameObject obj = obj_list[i];
                    if (obj != null)
                    {
                        if (isActive == false)
                        {
                            obj.transform.parent = pco.transform;

                            //将没用的物体所有的位置给他放到CreateCells的外面，免得产生了一堆viewer,
                            obj.transform.position = new Vector3(UnityEngine.Random.Range(200, 400), UnityEngine.Random.Range(200, 400), 0);
                            PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                            foreach (PhotonView pv in pvs)
                            {
                                if (pv != null)
                                {
                                    pv.IsCanSerializeView = false;
                                    pco.AddWaitDettachObj(pv);
                                }
                            }
                            if (pvs.Length == 0)
                            {
                                obj.SetActive(false);
                            }
                            else
                            {
                                Entity[] ents = obj.GetComponentsInChildren<Entity>(true);
                                foreach (Entity ent in ents)
                                {
                                    if (ent != null)
                                    {
                                        ent.IsSyncPos = false;
                                    }
                                }
                            }

                            PossibleObjectBase[] pos = obj.GetComponentsInChildren<PossibleObjectBase>();
                            foreach (PossibleObjectBase po in pos)
                            {
                                if (po != null)
                                {
                                    po.DisableAllObject();
                                }
                            }
                        }
                        else
                        {
                            obj.SetActive(true);

                            PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                            foreach (PhotonView pv in pvs)
                            {
                                if (pv != null)
                                {
                                    pv.IsCanSerializeView = true;
                                }
                            }
                        }
                    }

                }
            }

            /// <summary>
            /// Stops every PhotonView in both lists from serializing, inactive children included.
            /// Start runs this before any choice exists.
            /// </summary>
            public void DisableSerialize()
            {
                for (int i = 0; i < possible_obj_list.Count; i++)
                {
                    GameObject obj = possible_obj_list[i];
                    if (obj != null)
                    {
                        PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                        foreach (PhotonView pv in pvs)
                        {
                            pv.IsCanSerializeView = false;
                        }
                    }
                }

                for (int i = 0; i < obj_list.Count; i++)
                {
                    GameObject obj = obj_list[i];
                    if (obj != null)
                    {
                        PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                        foreach (PhotonView pv in pvs)
                        {
                            pv.IsCanSerializeView = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Unregisters each PhotonView from the networking peer, then destroys the GameObject
            /// carrying it. List objects without a view are not destroyed here.
            /// </summary>
            public void DestroySelf()
            {
                for (int i = 0; i < possible_obj_list.Count; i++)
                {
                    GameObject obj = possible_obj_list[i];
                    if (obj != null)
                    {
                        PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                        foreach (PhotonView pv in pvs)
                        {
                            PhotonNetwork.networkingPeer.UnRegisterPhotonView(pv);
                            GameObject.Destroy(pv.gameObject);
                        }
                    }
                }

                for (int i = 0; i < obj_list.Count; i++)
                {
                    GameObject obj = obj_list[i];
                    if (obj != null)
                    {
                        PhotonView[] pvs = obj.GetComponentsInChildren<PhotonView>(true);
                        foreach (PhotonView pv in pvs)
                        {
                            PhotonNetwork.networkingPeer.UnRegisterPhotonView(pv);
                            GameObject.Destroy(pv.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: the seeded pick is an index, so every client must hold the groups in the
        /// same order.
        /// </summary>
        public List<PossibleList> possibleObjs_list;
        private int random_seed;
        private PhotonView punEnt;
        /// <summary>
        /// Set by InitResult, StopInit or DestroySelf. DelayInit skips the choice when this is
        /// already true after the load wait.
        /// </summary>
        private bool isComplete = false;
        public bool IsComplete
        {
            get { return isComplete; }
        }

        private DDSystem ddSystem;
        /// <summary>
        /// PhotonViews of parked objects, waiting for reparenting each frame and for later
        /// destruction by ClearObjsProcess.
        /// </summary>
        private List<PhotonView> wait_detach_list;
        /// <summary>
        /// Hierarchy name used in the seed key. Siblings with equal names under parents with equal
        /// names get the same seed.
        /// </summary>
        private string sign_name = null;

        void Awake()
        {
            punEnt = GetComponent<PhotonView>();
            wait_detach_list = new List<PhotonView>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        /// <summary>
        /// Deactivates every group without choosing, parking or queueing. A parent's setActive
        /// calls this on nested instances.
        /// </summary>
        public override void DisableAllObject()
        {
            base.DisableAllObject();

            for (int i = 0; i < possibleObjs_list.Count; i++)
            {
                if (possibleObjs_list[i] != null)
                {
                    possibleObjs_list[i].Disable(this);
                }
            }
        }

        /// <summary>
        /// Marks the choice as done, so DelayInit returns without seeding or choosing.
        /// </summary>
        public void StopInit()
        {
            isComplete = true;
        }

        /// <summary>
        /// Also marks the choice as done, then destroys every networked object in all groups.
        /// </summary>
        public void DestroySelf()
        {
            isComplete = true;

            foreach (PossibleList po in possibleObjs_list)
            {
                po.DestroySelf();
            }
        }

        private int m_selected_index = 0;
        /// <summary>
        /// An index into possibleObjs_list after InitResult has removed the too-early groups, so it
        /// names the kept group only once InitResult has run. With no groups left, the list is
        /// empty and this throws.
        /// </summary>
        public PossibleList SelectedObject
        {
            get
            {
                return possibleObjs_list[m_selected_index];
            }
        }

        /// <summary>
        /// Saves the global Random state, seeds it, filters the groups by game round and picks one
        /// survivor. It then restores the saved state, so random draws elsewhere continue where
        /// they left off.
        /// </summary>
        private void InitResult()
        {
            //设置状态
            UnityEngine.Random.State oldRandom = UnityEngine.Random.state;
            UnityEngine.Random.InitState(random_seed);


            //在这里要先筛选游戏回合数是否满足条件，不满足的直接删除，满足的就直接设为两个随机中的一个。
            int round = ddSystem.gameDataMgr.GetGameRound();

            // Walks backwards so RemoveAt does not shift items that are still unvisited. Example:
            // in round 2 with game_round values 1, 3 and 2, the middle group is parked and
            // removed, leaving two.
            for (int i = possibleObjs_list.Count - 1; i >= 0; i--)
            {
                if (possibleObjs_list[i].game_round > round)
                {
                    // Parked before removal, so its objects are still queued for cleanup rather
                    // than left in place.
                    possibleObjs_list[i].setActive(false, this);
                    possibleObjs_list.RemoveAt(i);
                }
            }

            // Two survivors give index 0 or 1, and the same seed with the same group order gives
            // the same index.
            int index = UnityEngine.Random.Range(0, possibleObjs_list.Count);

            m_selected_index = index;
            for (int i = 0; i < possibleObjs_list.Count; i++)
            {
                if ( i != index )
                {
                    possibleObjs_list[i].setActive(false, this);
                }
                else
                {
                    possibleObjs_list[i].setActive(true, this);
                }
            }

            UnityEngine.Random.state = oldRandom;
            isComplete = true;
        }

        private void DisableSerialize()
        {
            foreach (PossibleList i_o in possibleObjs_list)
            {
                i_o.DisableSerialize();
            }
        }

        // Use this for initialization
        void Start()
        {

            // Serialization stays off for every candidate until InitResult decides what survives.
            DisableSerialize();
            if (this.transform.parent != null)
            {
                sign_name = this.transform.parent.name + "-" + this.transform.name;
            }
            else
            {
                sign_name = this.transform.name;
            }
            this.StartCoroutine(DelayInit());

        }

        private IEnumerator DelayInit()
        {
            // Polls at the end of every frame until DDSystem reports that every client has
            // finished loading the scene.
            while (true)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            if (isComplete)//如果已经在网络过程中初始化好了，则本机去掉一直等待的协程
            {
                yield break;
            }
            // The key joins level, stage index and sign_name with dashes. For example, stage
            // level_hidden, index 3, parent Room and object Chest give level_hidden-3-Room-Chest.
            random_seed = ddSystem.GetSyncSeed(
                ddSystem.stageCtrl.level + "-" +
                ddSystem.stageCtrl.stageIndex + "-" +
                sign_name);
            InitResult();
            this.StartCoroutine(ClearObjsProcess());
        }

        IEnumerator ClearObjsProcess()
        {
            // Waits at least one second, rechecks the all-loaded flag, then adds a 2 to 3 second
            // delay. That Range runs after InitResult has restored the state, so the delay differs
            // per client.
            yield return new WaitForSeconds(1);
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)//如果全部人都生成了，才清空所有
                {
                    break;
                }
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3f));

            // Walks backwards over the queued views. Each one still reporting isActived is
            // unregistered from the networking peer, then its GameObject is destroyed.
            for (int i = wait_detach_list.Count - 1; i >= 0; i--)
            {
                PhotonView pv = wait_detach_list[i];
                if (pv != null)
                {
                    if (pv.isActived)
                    {
                        PhotonNetwork.networkingPeer.UnRegisterPhotonView(pv);
                        GameObject.Destroy(pv.gameObject);
                    }
                }
            }
        }
        void Update()
        {
            UpdateDettachObj();
        }

        private void AddWaitDettachObj(PhotonView be)
        {
            wait_detach_list.Add(be);
        }

        /// <summary>
        /// Parks every group. Its Random calls use whatever global state is current, not the seed.
        /// </summary>
        public void DettachAllObj()
        {
            for (int i = 0; i < possibleObjs_list.Count; i++)
            {
                possibleObjs_list[i].setActive(false, this);
            }
        }

        private void UpdateDettachObj()
        {
            for (int i = 0; i < wait_detach_list.Count; i++)
            {
                if (wait_detach_list[i] != null)
                {
                    if (wait_detach_list[i].transform != null)
                    {
                        // On every frame, each queued view still in the list is moved under the
                        // current stage object and deactivated.
                        wait_detach_list[i].transform.parent = ddSystem.stageCtrl.cur_stage.transform;
                        if (wait_detach_list[i])
                            wait_detach_list[i].gameObject.SetActive(false);
                    }
                }
            }

            wait_detach_list.Remove(null);
        }
    }
}
