/*
 * Keeps or drops one assigned possible_obj by a seeded roll against possible, which is 50 by
 * default. Start stops serialization on the PhotonView of possible_obj itself, not its children.
 * DelayInit waits for every client to load before seeding UnityEngine.Random from level, stage
 * index and hierarchy name. A kept object is activated with serialization restored. A dropped one
 * is parked far off under the current stage, and its view, held in wait_dettach_obj, is reparented
 * each frame and destroyed after a delay.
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

    //PossibleSelectObject的好处是采用强类型的结构，没有采用string，对老器的性能更好。
    
    public class PossibleSelectObject : PossibleObjectBase
    {
        /// <summary>
        /// Must be assigned, because Start reads its PhotonView without a null check.
        /// </summary>
        public GameObject possible_obj;
        private int random_seed;
        public int possible = 50;

        private bool isComplete = false;

        private DDSystem ddSystem;
        /// <summary>
        /// Public, so a value set in the inspector is reparented every frame from the start.
        /// DisableObj sets it to the dropped object's view.
        /// </summary>
        public PhotonView wait_dettach_obj;
        private string sign_name = null;
        private PhotonView obj_pv;
        void Awake()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        private void InitResult()
        {
            // Returns without marking complete when nothing is assigned.
            if (null == possible_obj)
            {
                return;
            }
            //设置状态
            UnityEngine.Random.State oldRandom = UnityEngine.Random.state;
            UnityEngine.Random.InitState(random_seed);

            // A roll of 0 to 99 against 50 keeps the object for values 0 to 49, half the range.
            int p = UnityEngine.Random.Range(0, 100);
            if (p < possible)
            {

                // Activated explicitly here, so an object left inactive in the scene appears only
                // when the roll keeps it.
                possible_obj.SetActive(true);
                if (obj_pv != null)
                {
                    obj_pv.IsCanSerializeView = true;
                }

            }
            else
            {
                DisableObj();
            }

            UnityEngine.Random.state = oldRandom;
            isComplete = true;
        }



        private void DisableObj()
        {
            possible_obj.transform.parent = ddSystem.stageCtrl.cur_stage.transform;

            //将没用的物体所有的位置给他放到CreateCells的外面，免得产生了一堆viewer,
            possible_obj.transform.position = new Vector3(UnityEngine.Random.Range(200, 400), UnityEngine.Random.Range(200, 400), 0);
            // Only the root's Entity stops syncing position; children are not searched.
            Entity ent = possible_obj.GetComponent<Entity>();
            if (ent != null)
            {
                ent.IsSyncPos = false;
            }

            // With a view, the object stays active for ClearObjProcess to destroy. Without one, it
            // is simply deactivated.
            if (obj_pv != null)
            {
                obj_pv.IsCanSerializeView = false;
                wait_dettach_obj = obj_pv;
            }
            else
            {
                possible_obj.SetActive(false);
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

            obj_pv = possible_obj.GetComponent<PhotonView>();
            if (obj_pv != null)
            {
                obj_pv.IsCanSerializeView = false;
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

            // Skipped when this object is inactive, because Unity cannot start a coroutine there.
            if (this.gameObject.activeSelf)
                this.StartCoroutine(ClearObjProcess());
        }

        private IEnumerator ClearObjProcess()
        {
            yield return new WaitForSeconds(1);

            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }

            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3f));

            // Destroys only the one queued view's GameObject, after unregistering it, if it still
            // reports isActived.
            if (wait_dettach_obj != null)
            {
                if (wait_dettach_obj.isActived)
                {
                    PhotonNetwork.networkingPeer.UnRegisterPhotonView(wait_dettach_obj);
                    GameObject.Destroy(wait_dettach_obj.gameObject);
                }
            }
        }

        void Update()
        {
            UpdateDettachObj();
        }

        private void UpdateDettachObj()
        {
            if (wait_dettach_obj == null)
            {
                return;
            }
            wait_dettach_obj.transform.parent = ddSystem.stageCtrl.cur_stage.transform;
        }

        /// <summary>
        /// Deactivates possible_obj without rolling, for a parent PossibleChoiceObject that is
        /// parking this one.
        /// </summary>
        public override void DisableAllObject()
        {
            base.DisableAllObject();
            possible_obj.SetActive(false);
        }
    }
}
