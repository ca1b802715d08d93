/*
 * Drops damaging rocks near monsters around the item's owner, driven only from the Photon master
 * client. After pickup the master client starts a quake when the X key is pressed or, by chance,
 * on each StageChanged event. StartEarthquake keeps a single EarthquakeProcess coroutine running,
 * which picks targets and sends each rock through an RPC so every client spawns it in
 * RpcFallingRock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class HeartOfRockReal : PropTreasure, Observer
    {
        public Vector2 rock_count_range;
        public Vector2 rock_interval_range;
        public Vector2 rock_offset;
        public float max_rock_dis;
        /// <summary>
        /// Compared against UnityEngine.Random.value in [0, 1]; 0.3 makes roughly three in ten
        /// stage changes start a quake.
        /// </summary>
        public float cast_quake_percent;
        public GameObject rock_prefab;

        /// <summary>
        /// Handle to the running quake, so a new quake can stop it first.
        /// </summary>
        System.Collections.IEnumerator curQuakeProcess;
        protected override void PickUp()
        {
            base.PickUp();
            StageChangedSub.getSingleton().addObserver(this);
        }

        void OnDisable()
        {
            ClearSelfFromSub();
        }

        void Update()
        {
            if (PhotonNetwork.isMasterClient && props.isPickup && Input.GetKeyDown(KeyCode.X))
            {
                StartEarthquake();
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            if (!PhotonNetwork.isMasterClient || !props.isPickup)
            {
                return;
            }
            switch (obEvent.type)
            {
                case ObEventType.StageChanged:

                    if (UnityEngine.Random.value > cast_quake_percent)
                        break;
                    StartEarthquake();
                    break;
                default:
                    break;
            }
        }

        public void ClearSelfFromSub()
        {
            StageChangedSub.getSingleton().removeObserver(this);
        }

        void StartEarthquake()
        {
            // Stopping the previous coroutine means a second trigger restarts the rock sequence
            // instead of running two at once.
            if (curQuakeProcess != null)
            {
                StopCoroutine(curQuakeProcess);
            }
            curQuakeProcess = EarthquakeProcess();
            StartCoroutine(curQuakeProcess);

        }
        System.Collections.IEnumerator EarthquakeProcess()
        {
            yield return new WaitForSeconds(0.3f);
            // Monsters are collected once, after the 0.3-second delay; monsters added to the layer
            // later are not targeted by this quake.
            List<Monster> allMonsters = new List<Monster>();
            foreach (Transform t in ddSystem.stageCtrl.cur_stage.monster_layer)
            {
                allMonsters.Add(t.GetComponent<Monster>());
            }

            float rockCount = UnityEngine.Random.Range(rock_count_range.x, rock_count_range.y);
            // rockCount is a float, so i < rockCount rounds the count up: 2.4 gives three
            // iterations (0, 1, 2).
            for (int i = 0; i < rockCount; i++)
            {

                // Candidates are rebuilt for every rock, so monsters that died or moved beyond
                // max_rock_dis since the last rock are dropped.
                List<Vector3> posList = new List<Vector3>();
                foreach (Monster m in allMonsters)
                {
                    if (!m.IsAlive || !m.isBorn)
                        continue;
                    float dis = MyMath.DistanceYHalf(props.owner.transform.position, m.transform.position);
                    if (dis < max_rock_dis)
                    {
                        posList.Add(m.transform.position);
                    }
                }
                if (posList.Count > 0)
                {
                     Vector3 rockPos = posList[UnityEngine.Random.Range(0, posList.Count)];
                    // Offsets are drawn from 0 up to rock_offset, so the rock only shifts in the
                    // positive x and y direction from the chosen monster.
                    rockPos.x = rockPos.x + UnityEngine.Random.Range(0f,rock_offset.x);
                    rockPos.y = rockPos.y + UnityEngine.Random.Range(0f, rock_offset.y);
                    ddSystem.CallRpcByViewID(PhotonTargets.All, new DDSystem.FuncRpcVector3(RpcFallingRock), photonView.viewID, new object[] { rockPos });
                }
                // This wait happens even when no rock was sent.
                yield return new WaitForSeconds(UnityEngine.Random.Range(rock_interval_range.x,rock_interval_range.y));
            }
        }

        private void RpcFallingRock(Vector3 pos)
        {
            // Runs on every client through the RPC; the damage takes the owner's attack and team
            // at the moment the rock spawns.
            GameObject rockObj = Instantiate(rock_prefab);
            rockObj.transform.position = pos;
            rockObj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            DamageInfo damageinfo = rockObj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damageinfo.tag = "mDamage_collider";
            damageinfo.damage = this.props.owner.propertiesInspector.attack;
            damageinfo.attacker_team_type = props.owner.MyTeamType;
            rockObj.GetComponent<HugeAxeTrap>().triggerTrap();
        }
    }

}
