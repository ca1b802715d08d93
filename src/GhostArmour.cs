/*
 * Summons a networked ghost for the owner whose form follows props.level. On the master client,
 * PickUp and LevelUp start ShowEffect, which waits until the end of the frame and then calls
 * SpawnObj. Levels 1 to 3 spawn prefabs 0 to 2 of ghost_prefab_list, and any other level works on
 * the existing level-3 ghost. MaxLevelPVP only raises props.level in PvP mode and spawns nothing
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Ghost armour 幽灵铠甲
    /// 召唤随等级成长的幽灵。
    /// </summary>
    public class GhostArmour : PropTreasure
    {
        public List<GameObject> ghost_prefab_list;
        /// <summary>
        /// The single live ghost; each spawn from level 2 onward destroys the previous ghost before
        /// replacing it.
        /// </summary>
        private GameObject current_ghost;

        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            Vector3 effect_pos = Vector3.zero;
            effect_pos = props.owner.transform.position;
            StartCoroutine(ShowEffect(effect_pos));
        }

        private void LevelUp()
        {
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            if (props.owner == null) {
                return;
            }
            if (current_ghost == null) {
                Debug.LogError("Current Ghost is null");
                return;
            }
            // The level rises before spawning, so a rise from 2 to 3 spawns prefab index 2. A rise
            // to 1 picks the owner's position. Later rises pick the ghost's position and also
            // raise the passive-trigger event on the owning client.
            props.level++;
            Vector3 effect_pos = Vector3.zero;
            if (props.level == 1) {
                effect_pos = props.owner.transform.position;
            } else {
                effect_pos = current_ghost.transform.position;
                if (props.owner.IsOwner) {
                    PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                }
            }
            StartCoroutine(ShowEffect(effect_pos));
        }

        private void SpawnObj()
        {
            // Facing is copied from the old ghost, or set to 1 when there is none.
            int dir = 1;
            if (current_ghost != null) {
                dir = current_ghost.GetComponent<Entity>().getDir();
            }
            EntityToken token = new EntityToken();
            // Passes the owner's NetId as instantiation data with the spawned ghost.
            token.sync_view_id = props.owner.NetId;
            switch (props.level)
            {
                case 1:
                    {
                        Vector3 pos = props.owner.transform.position;
                        current_ghost = PhotonNetwork.Instantiate(ghost_prefab_list[0].name, pos, Quaternion.identity, 0, token.data).gameObject;
                        current_ghost.transform.parent = ddSystem.stageCtrl.cur_stage.props_layer;
                        current_ghost.transform.position = pos;
                    }
                    break;
                case 2:
                    {
                        Vector3 pos = props.owner.transform.position;
                        // The new ghost takes over the old ghost's position, unless the old ghost
                        // is dead, in which case it appears at the owner.
                        if (null != current_ghost) {
                            pos = current_ghost.transform.position;
                            if (!current_ghost.GetComponent<GhostArmourBase>().IsAlive) {
                                pos = props.owner.transform.position;
                            }
                            current_ghost.GetComponent<Entity>().DestorySelf();
                        }
                        current_ghost = PhotonNetwork.Instantiate(ghost_prefab_list[1].name, pos, Quaternion.identity, 0, token.data).gameObject;
                        // Levels 2 and 3 go on the hero layer, while level 1 goes on the props
                        // layer.
                        current_ghost.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
                        current_ghost.transform.position = pos;
                        current_ghost.GetComponent<Entity>().changeDir(dir);
                    }
                    break;
                case 3:
                    {
                        Vector3 pos = props.owner.transform.position;
                        if (null != current_ghost) {
                            pos = current_ghost.transform.position;
                            if (!current_ghost.GetComponent<GhostArmourBase>().IsAlive) {
                                pos = props.owner.transform.position;
                            }
                            current_ghost.GetComponent<Entity>().DestorySelf();
                        }
                        current_ghost = PhotonNetwork.Instantiate(ghost_prefab_list[2].name, pos, Quaternion.identity, 0, token.data).gameObject;
                        current_ghost.transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
                        current_ghost.transform.position = pos;
                        current_ghost.GetComponent<Entity>().changeDir(dir);
                    }
                    break;
                default:
                    {
                        // Expects current_ghost to hold a GhostArmourLevel3. Each such spawn
                        // revives it if it is dead and adds 10 to hp_percent_of_owner.
                        GhostArmourLevel3 ghostLevel3 = current_ghost.GetComponent<GhostArmourLevel3>();
                        if (!ghostLevel3.IsAlive) {
                            ghostLevel3.Reborn();
                        }
                        ghostLevel3.hp_percent_of_owner += 10;
                    }
                    break;
            }
            // Restarts the born animation from its first frame on layer 0, including for a revived
            // or upgraded ghost.
            current_ghost.GetComponent<Animator>().Play("born", 0, 0f);
        }

        IEnumerator ShowEffect(Vector3 effect_pos)
        {
            yield return new WaitForEndOfFrame();
            SpawnObj();
        }

        public void MaxLevelPVP()
        {
            if (!ddSystem.pvpMgr.getIsPVPMode) {
                return;
            }
            // With three prefabs this sets level 3, which a later SpawnObj then uses.
            props.level = ghost_prefab_list.Count;
        }
    }
}
