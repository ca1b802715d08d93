/*
 * Skill object that, once initialized, waits 0.1 seconds and then throws a seeded random number of
 * banana fragments from the owner hero's position. After a further 0.5 seconds it calls OnDestroy.
 * The random stream is seeded with m_seed and restored afterwards. As a result, every client using
 * the same seed gets the same count and trajectories, and other uses of UnityEngine.Random keep
 * their sequence.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class Skill_ThrowBanana : ExtraObjInNet
    {
        public GameObject banana_prefab;

        public int banana_num;

        private DDSystem ddsystem;

        /// <summary>
        /// Guards InitExtraObj so repeated calls spawn the bananas only once.
        /// </summary>
        private bool isHadSpawn;

        protected override void Start()
        {
            base.Start();
            // Looked up here because BornBanana needs the hero list held by the DDSystem on the
            // object named system.
            ddsystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        protected override void InitExtraObj()
        {
            if (!isHadSpawn)
            {
                isHadSpawn = true;

                base.InitExtraObj();

                StartCoroutine(BornBananaDelay());
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        private void BornBanana()
        {
            Hero player = null;
            // Picks the hero whose PhotonView is the owner; if several matched, the last one wins,
            // and with no match the throw is skipped.
            for (int i = 0; i < ddsystem.heros.Count; i++)
            {
                if (this.owner_net == ddsystem.heros[i].GetComponent<PhotonView>())
                {
                    player = ddsystem.heros[i];
                }
            }

            if (null == player)
            {
                return;
            }
            

            float _offset_x = 0.1f;

            UnityEngine.Random.State randomState = UnityEngine.Random.state; //先保留随机数前面的状态
            UnityEngine.Random.InitState(this.m_seed);
            // The count lies between 3 and banana_num inclusive because the int max of Range is
            // exclusive; banana_num 5 gives 3, 4 or 5.
            int num = UnityEngine.Random.Range(3, banana_num + 1); //随机生成的香蕉数量

            for (int i = 0; i < num; i++)
            {
                Vector3 pos = player.transform.localPosition;
                pos.x -= player.getDir() * _offset_x;

                Vector3 vel = new Vector3(0f, 0.5f, 0f);
                float rand_z = UnityEngine.Random.Range(-3f, 3f);
                // The first three bananas get fixed depth bands (back, middle and front) so they
                // spread out; later ones use any value from -3 to 3.
                if (i == 0)
                {
                    rand_z = UnityEngine.Random.Range(-3f, -2f);
                }
                else if (i == 1)
                {
                    rand_z = UnityEngine.Random.Range(-1f, 1f);
                }
                else if (i == 2)
                {
                    rand_z = UnityEngine.Random.Range(2f, 3f);
                }
                float distance_rate = Mathf.Abs(player.moveHandler.offset_x);
                // Lerp clamps its t, so offset 0 gives a limit of 3, offset 5 gives 0.5, and
                // offset 10 or more gives -2.
                float test_limit = Mathf.Lerp(3f, -2f, distance_rate / 10f);
                float rand_x = 0f;
                // Multiplying by -getDir() puts positive draws behind the hero. As the movement
                // offset grows the draw range slides toward negative values, which land in front.
                if(test_limit >= 0f)
                {
                    rand_x = -UnityEngine.Random.Range(test_limit, 3f) * player.getDir();
                }
                else
                {
                    rand_x = -UnityEngine.Random.Range(-2f, test_limit) * player.getDir();
                }
                Vector3 impluse = new Vector3(rand_x, 0.8f, rand_z);

                //生成香蕉
                GameObject banana = ddSystem.fragmentMgr.GetFragment(banana_prefab.name).gameObject;
                // The seed and index are concatenated as text, not added, so clients sharing the
                // seed give each banana the same name.
                banana.name = banana.name + "_" + m_seed + i;
                banana.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                banana.transform.localPosition = pos;
                banana.GetComponent<PhysicalSimulate>().Init(vel, impluse, false);
            }

            UnityEngine.Random.state = randomState; //再还原随机数状态
        }


        #region 客户端与服务器交互--成员函数

        /// <summary>
        /// Spawns after 0.1 seconds, then calls OnDestroy 0.5 seconds after spawning.
        /// </summary>
        private System.Collections.IEnumerator BornBananaDelay()
        {
            yield return new WaitForSeconds(0.1f);
            BornBanana();

            yield return new WaitForSeconds(0.5f);
            OnDestroy();
        }

        #endregion
    }
}
