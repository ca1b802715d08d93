/*
 * Spawns the local player's heroes as networked objects at this object's child transforms, which
 * serve as spawn points. Start waits three frames, then waits until every client has loaded the
 * scene. Online PVE maps this player's place in the room list to a slot and spawns one hero per
 * local controller. Other online modes spawn one hero at the player's list position, and offline
 * play spawns one hero per controller at children 0, 1, 2 and so on. Each hero takes its facing
 * from its spawn point's x scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
public class SpawnPlayer : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(DelaySpawnPlayer());
    }

    System.Collections.IEnumerator DelaySpawnPlayer()
    {

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

        while (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
        {
            yield return new WaitForEndOfFrame();
        }
        SpawnPlayerNormal();

    }

    void SpawnPlayerNormal()
    {
        DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

        // Nothing is spawned when the hero list already has at least as many entries as the room
        // has players, so a repeated call creates no extra heroes.
        if (ddSystem.heros.Count >= PhotonNetwork.room.PlayerCount)
        {
            return;
        }

        List<ControllerType> type_list = GameSettingMgr.singleton.type_list;
        // Input bindings are cleared before any hero is created, so SetInputDevice below binds the
        // controllers afresh.
        ddSystem.inputCtrl.ClearBind(true);
        Transform parent = transform;

        string uniqueId = NetworkMgr.gameLobbyCtrl.UniqueId;
        if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
        {
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                int player_count = PhotonNetwork.playerList.Length;
                int index = 0;
                for (int i = 0; i < player_count; i++)
                {
                    // Each player's TagObject is cast to GameRecordData and matched by
                    // user_unique_id against this client's id.
                    GameRecordData tag_info = (GameRecordData)PhotonNetwork.playerList[i].TagObject;
                    Debug.LogWarning("id : " + uniqueId + " " + tag_info.user_unique_id);

                    if (uniqueId == tag_info.user_unique_id)
                    {
                        // Slot mapping by list position: 0 goes to child 0; 1 to child 2 with four
                        // players, otherwise child 4; 2 to child 6; 3 to child 7. Example: the
                        // second of two players starts at child 4, and a second local controller
                        // uses child 5. If no player matches, index stays 0.
                        if (i == 0)
                        {
                            index = 0;
                        }
                        else if (i == 1)
                        {
                            if (player_count == 4)
                            {
                                index = 2;
                            }
                            else
                            {
                                index = 4;
                            }
                        }
                        else if (i == 2)
                        {
                            index = 6;
                        }
                        else if (i == 3)
                        {
                            index = 7;
                        }
                        break;
                    }
                }

                for (int i = 0; i < type_list.Count; i++)
                {
                    HeroToken token = new HeroToken();
                    token.unique_id = uniqueId;

                    //随机种子
                    Random.InitState(System.DateTime.Now.Millisecond);
                    // sync_seed comes from the room's per-player seed for this client's actor ID;
                    // the reseed of Unity's global Random just above uses only the current
                    // millisecond, 0 to 999.
                    token.sync_seed = PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(PhotonNetwork.player.ID);

                    Debug.LogWarning("Spawn player id : " + uniqueId + " seed " + token.sync_seed);
                    GameObject spawn_player = PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_prefab_name,
                    parent.GetChild(index).position,
                    Quaternion.identity,
                    0,
                    token.data);
                    //调整生成位置的朝向
                    Vector3 pScale = spawn_player.transform.localScale;
                    //根据父节点的scale来修改
                    pScale.x = parent.GetChild(index).localScale.x;
                    // Copying the spawn point's local x scale means a point with negative x scale
                    // spawns the hero mirrored.
                    spawn_player.transform.localScale = pScale;
                    ddSystem.inputCtrl.SetInputDevice(type_list[i], true);

                    // Each additional local controller takes the next child after the mapped slot.
                    index++;
                }
            }
            else
            {
                int player_count = PhotonNetwork.playerList.Length;
                int index = 0;
                // Here the list position itself is the child index, and only the matching entry
                // spawns, using the first controller type.
                for (int i = 0; i < player_count; i++)
                {
                    GameRecordData tag_info = (GameRecordData)PhotonNetwork.playerList[i].TagObject;
                    if (uniqueId == tag_info.user_unique_id)
                    {
                        HeroToken token = new HeroToken();
                        token.unique_id = uniqueId;

                        //随机种子
                        Random.InitState(System.DateTime.Now.Millisecond);
                        token.sync_seed = PunGameLobbyCtrl.GetPlayerInfo_PlayerSeed(PhotonNetwork.player.ID);

                        Debug.LogWarning("Spawn player id : " + uniqueId + " seed " + token.sync_seed);
                        GameObject spawn_player = PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_prefab_name,
                        parent.GetChild(index).position,
                        Quaternion.identity,
                        0,
                        token.data);
                        //调整生成位置的朝向
                        Vector3 pScale = spawn_player.transform.localScale;
                        //根据父节点的scale来修改
                        pScale.x = parent.GetChild(index).localScale.x;
                        spawn_player.transform.localScale = pScale;
                        ddSystem.inputCtrl.SetInputDevice(type_list[0], true);

                    }
                    index++;
                }
            }
        }
        else
        {
            // Offline, controller i spawns at child i with sync_seed from player_seed_list[i];
            // SetInputDevice gets true as its second argument only when a single controller is
            // used.
            for (int i = 0; i < type_list.Count; i++)
            {
                HeroToken token = new HeroToken();
                token.unique_id = uniqueId;

                Random.InitState(System.DateTime.Now.Millisecond);
                token.sync_seed = GameSettingMgr.singleton.player_seed_list[i];

                Debug.LogWarning("Spawn player id : " + uniqueId + " seed " + token.sync_seed);
                GameObject spawn_player = PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_prefab_name,
                parent.GetChild(i).position,
                Quaternion.identity,
                0,
                token.data);
                //调整生成位置的朝向
                Vector3 pScale = spawn_player.transform.localScale;
                //根据父节点的scale来修改
                pScale.x = parent.GetChild(i).localScale.x;
                spawn_player.transform.localScale = pScale;

                if (type_list.Count > 1)
                    ddSystem.inputCtrl.SetInputDevice(type_list[i],false);
                else
                    ddSystem.inputCtrl.SetInputDevice(type_list[i], true);
            }
        }
    }
}
}
