/*
 * Plays the final boss intro cutscene in two phases. Phase one locks input, waits until every
 * client has loaded the scene, pops up the astonish tip over each hero, activates one soul-fly
 * object per hero and pans the camera. Each call to FlyToBossAnim_1_End counts one finished
 * flight. When the count reaches the hero count, phase two fixes the camera view and starts each
 * soul's second flight, whose ends FlyToBossAnim_2_End counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class DeathSpiritFinalAnim : MonoBehaviour
    {
        public List<GameObject> soulFly_list;

        public GameObject astonish_tip_prefab;

        private DDSystem ddSystem;

        void Start()
        {
            this.ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            this.StartCoroutine(FlyToBossAnim_1());
        }

        IEnumerator FlyToBossAnim_1()
        {
            //防止快速转屏时摄像机跑回以前的位置
            ddSystem.inputCtrl.IgnoreInput(true);
            yield return new WaitForSeconds(0.5f);
            // Input is disabled again after each wait, keeping it off through the first second.
            ddSystem.inputCtrl.IgnoreInput(true);
            yield return new WaitForSeconds(0.5f);
            ddSystem.inputCtrl.IgnoreInput(true);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            UIMgr.Instance.gameUI.Hide();

            while (true)
            {
                // Polls every 0.1 seconds until every client has loaded the scene, so the cutscene
                // goes on together.
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            //感叹号魂示表情弹出
            foreach (Hero hero in ddSystem.heros)
            {
                hero.ResetSyncPosTimer = 30f;
                hero.ToIdleState();

                GameObject tip = Object.Instantiate<GameObject>(this.astonish_tip_prefab);
                GameObjectProcessor.ChangeObjectSortingLayer(tip, "Effect");
                tip.transform.name = tip.transform.name.Replace("(Clone)", string.Empty);
                tip.transform.parent = hero.tip;
                tip.transform.localPosition = Vector3.zero;

                tip.GetComponent<Animator>().Play("dialogBox_appear");
            }

            ddSystem.bagMgr.ChangeAllBagItemOwnerToNull();

            //魂回到身体
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                // soulFly_list is indexed by hero index, so it needs at least as many entries as
                // there are heroes.
                soulFly_list[i].SetActive(true);
            }
            //摄像机滑动
            ddSystem.camCtrl.beginCamAct(DIR.RIGHT, 0.0f, 3f);

            yield return new WaitForSeconds(5f);

            ddSystem.camCtrl.beginCamAct(DIR.RIGHT, 2.0f, 15f);
        }

        int flyAnim1_over_num;
        /// <summary>
        /// Each call counts one finished first flight; phase two starts once the count reaches the
        /// number of heroes.
        /// </summary>
        public void FlyToBossAnim_1_End()
        {
            this.flyAnim1_over_num++;
            if (flyAnim1_over_num >= ddSystem.heros.Count)
            {
                this.StartCoroutine(FlyToBossAnim_2());
            }
        }

        IEnumerator FlyToBossAnim_2()
        {
            yield return new WaitForEndOfFrame();
            ddSystem.camCtrl.beginCamAct(DIR.RIGHT, 15.0f, 3f);
            yield return new WaitForSeconds(1f);

            //摄像机视野固定
            Camera.main.transform.position = new Vector3(3.0f, 1.9f, -10f);
            ddSystem.camCtrl.beginCamAct(DIR.RIGHT, 15.0f, 2f);
            yield return new WaitForSeconds(2);

            ddSystem.camCtrl.StopCamFollow();
            for(int i = 0; i < ddSystem.heros.Count; i++)
            {
                soulFly_list[i].GetComponent<SoulFlyAnim>().StartFlyToBossAnim_2();
            }
        }

        int flyAnim2_over_num;
        /// <summary>
        /// Counts finished second flights and only logs once the count reaches the number of
        /// heroes.
        /// </summary>
        public void FlyToBossAnim_2_End()
        {
            this.flyAnim2_over_num++;
            if (flyAnim2_over_num >= ddSystem.heros.Count)
            {
                Debug.LogWarning("FlyToBossAnim_2_End");
            }
        }
    }
}
