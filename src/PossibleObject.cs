/*
 * Keeps or drops its own object by a seeded roll against possible, a percentage. Start gathers
 * every PhotonView underneath, inactive ones included, and stops their serialization. DelayInit
 * waits until each client has loaded the scene, seeds UnityEngine.Random from the level, stage
 * index and hierarchy name, and calls InitResult. A kept object gets serialization back. A dropped
 * one is parked far off under the current stage with its views queued; Update keeps reparenting
 * them, and ClearObjsProcess later unregisters and destroys them.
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
    public class PossibleObject : PossibleObjectBase
    {
        private int random_seed;
        /// <summary>
        /// The chance out of 100 to keep the object. The roll is 0 to 99, so 80 keeps it on 80 of
        /// the 100 values, 0 or less always drops it, and 100 or more always keeps it.
        /// </summary>
        public int possible = 80;

        private bool isComplete = false;

        private DDSystem ddSystem;

        private List<PhotonView> wait_detach_list;

        private List<PhotonView> objs_pv_list;
        private string sign_name = null;
        void Awake()
        {
            wait_detach_list = new List<PhotonView>();
            objs_pv_list = new List<PhotonView>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

        }
        /// <summary>
        /// Deactivates the whole object without rolling. A parent PossibleChoiceObject calls this
        /// when parking it.
        /// </summary>
        public override void DisableAllObject()
        {
            base.DisableAllObject();
            this.gameObject.SetActive(false);
        }

        private void InitResult()
        {
            //设置状态
            UnityEngine.Random.State oldRandom = UnityEngine.Random.state;
            // Seeded so that clients getting the same seed roll the same p. The saved state is
            // restored afterwards, so other random users continue unaffected.
            UnityEngine.Random.InitState(random_seed);

            int p = UnityEngine.Random.Range(0, 100);

            if (p < possible)
            {
                foreach (PhotonView pv in objs_pv_list)
                {
                    if (pv != null)
                    {
                        pv.IsCanSerializeView = true;
                    }
                }

            }
            else
            {
                // DisableObj runs while the seeded state is active, so its position draw also
                // matches across those clients.
                DisableObj();
            }

            UnityEngine.Random.state = oldRandom;
            isComplete = true;
        }



        private void DisableObj()
        {
            this.transform.parent = ddSystem.stageCtrl.cur_stage.transform;

            //将没用的物体所有的位置给他放到CreateCells的外面，免得产生了一堆viewer,
            this.transform.position = new Vector3(UnityEngine.Random.Range(200, 400), UnityEngine.Random.Range(200, 400), 0);

            foreach (PhotonView pv in objs_pv_list)
            {
                if (pv != null)
                {
                    pv.IsCanSerializeView = false;
                    wait_detach_list.Add(pv);
                }
            }

            // With no PhotonView there is nothing to destroy later, so the object is deactivated.
            // Otherwise it stays active far away, with entity position sync off.
            if (objs_pv_list.Count == 0)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                Entity[] ents = this.GetComponentsInChildren<Entity>(true);
                foreach (Entity ent in ents)
                {
                    if (ent != null)
                    {
                        ent.IsSyncPos = false;
                    }
                }
            }
        }

        void Start()
        {
            if (this.transform.parent != null)
            {
                sign_name = this.transform.parent.name + "-" + this.transform.name;
            }
            else
            {
                sign_name = this.transform.name;
            }

            // Collected once here, so views added to children later are not covered.
            PhotonView[] pvs = this.GetComponentsInChildren<PhotonView>(true);
            foreach (PhotonView pv in pvs)
            {
                if (pv != null)
                {
                    objs_pv_list.Add(pv);
                    pv.IsCanSerializeView = false;
                }
            }
            this.StartCoroutine(DelayInit());
        }

        private IEnumerator DelayInit()
        {
            while (true)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            random_seed = ddSystem.GetSyncSeed(
                 ddSystem.stageCtrl.level + "-" +
                 ddSystem.stageCtrl.stageIndex + "-" +
                 sign_name);
            InitResult();

            // Unity cannot start a coroutine on an inactive object, and a deactivated object has
            // no views to destroy anyway.
            if (this.gameObject.activeSelf)
                this.StartCoroutine(ClearObjsProcess());
        }

        private IEnumerator ClearObjsProcess()
        {
            // Waits two seconds and rechecks the load flag. It then waits 2 to 3 more unseeded
            // seconds before destroying queued views that still report isActived.
            yield return new WaitForSeconds(2f);

            while (true)
            {
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3f));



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

        /// <summary>
        /// Unlike PossibleChoiceObject, this only reparents the queued views each frame and does
        /// not deactivate them.
        /// </summary>
        private void UpdateDettachObj()
        {
            for (int i = 0; i < wait_detach_list.Count; i++)
            {
                if (wait_detach_list[i] != null)
                {
                    if (wait_detach_list[i].transform != null)
                        wait_detach_list[i].transform.parent = ddSystem.stageCtrl.cur_stage.transform;
                }
            }
        }

    }
}
