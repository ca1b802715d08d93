/*
 * Lets extra local players join or leave a running game from their gamepads. Each frame, InControl
 * device i is read as ControllerType i: a device already in the input map leaves when Action1,
 * Action2 and LeftBumper are held together, and one not in it joins on Action3, Action4 and
 * LeftBumper, with only the first match handled per frame. JoinPlayer loads a record, registers
 * the controller in the input map and GameSettingMgr, and spawns a networked hero at the first
 * hero's position with the seed for the new slot; a second later the last record's talents take
 * effect on the last hero. RemovePlayer undoes the registration, destroys the hero and shifts
 * player indices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;

namespace Solvenex
{
    public class TestJoinPlayerForShow : MonoBehaviour
    {
        private DDSystem ddSystem;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        void Update()
        {
            // Nothing happens until inputCtrl exists; the count check only blocks at five or more
            // heroes, so with four heroes a fifth can still join.
            if (!ddSystem.inputCtrl)
                return;
            if (ddSystem.heros.Count > 4)
                return;

            for (int i = 0; i < InputManager.Devices.Count; i++)
            {
                var dev = InputManager.Devices[i];
                // The device index is cast straight to ControllerType, so device order and the
                // enum values must line up.
                if (ddSystem.inputCtrl.input_map.Contains((ControllerType)i))
                {
                    if (dev.Action1.IsPressed && dev.Action2.IsPressed && dev.LeftBumper.IsPressed)
                    {
                        // The slot passed on is the controller's position in input_map, not the
                        // device index.
                        RemovePlayer(ddSystem.inputCtrl.input_map.IndexOf((ControllerType)i) , (ControllerType)i);
                        break;
                    }
                }
                else
                {
                    if (dev.Action3.IsPressed && dev.Action4.IsPressed && dev.LeftBumper.IsPressed)
                    {
                        JoinPlayer((ControllerType)i);
                        break;
                    }
                }
            }
        }

        void JoinPlayer(ControllerType controlType)
        {
            // 加载
            ddSystem.gameDataMgr.LoadRecordForShowJoin();

            // 记录控制器及数量
            ddSystem.inputCtrl.input_map.Add(controlType);
            GameSettingMgr.singleton.player_num++;
            GameSettingMgr.singleton.type_list.Add(controlType);
            GameSettingMgr.singleton.gameType = GameType.LocalMutilPlayer;

            // Read before spawning, so it is the new hero's slot: with two heroes it is 2, which
            // reads player_seed_list[2], so the list must already have that entry.
            int playerIndex = ddSystem.heros.Count;

            // 生成角色
            Vector3 createPosition = ddSystem.heros[0].transform.position;

            string uniqueId = NetworkMgr.gameLobbyCtrl.UniqueId;

            HeroToken heroToken = new HeroToken();
            heroToken.unique_id = uniqueId;

            // Reseeds Unity's shared random generator from the current millisecond; the sync_seed
            // below comes from the seed list, not from this generator.
            UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);
            heroToken.sync_seed = GameSettingMgr.singleton.player_seed_list[playerIndex];
            Debug.LogWarning("Spawn player id : " + uniqueId + " seed " + heroToken.sync_seed);
            // heroToken.data goes out as instantiation data, carrying the unique id and seed with
            // the spawned hero.
            var player = PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_prefab_name, createPosition, Quaternion.identity, 0, heroToken.data);
            Vector3 local_scale = player.transform.localScale;
            player.transform.localScale = local_scale;

            // 记录进inputctrl
            ddSystem.inputCtrl.SetInputDevice(controlType, false);

            StartCoroutine(DelayTriggerGenius());
        }

        IEnumerator DelayTriggerGenius()
        {
            // The one-second wait gives the spawned hero time to appear in heros; record and hero
            // are then paired by being last in their lists, so a join or leave during the wait
            // changes which pair is used.
            yield return new WaitForSeconds(1f);

            int player_count = ddSystem.heros.Count;
            RecordMgr record_Mgr = ddSystem.gameDataMgr.recordMgr_list[player_count - 1];

            // 激活天赋
            record_Mgr.geniusMgr.TakeEffect(ddSystem.heros[player_count - 1]);


            UIMgr.Instance.tipBoxMgr.AddTipsBoxOnJoin();
        }

        // 不要使用了
        void RemovePlayer(int player_index, ControllerType controlType)
        {
            // The input slot, controller type and player count are updated first; the hero at
            // player_index, if there is one, is then removed from the game UI and destroyed
            // immediately.
            ddSystem.inputCtrl.RemoveInputType(player_index);
            GameSettingMgr.singleton.type_list.Remove(controlType);
            GameSettingMgr.singleton.player_num--;

            List<Hero> waitKillHero = new List<Hero>();
            Hero selectHero = null;
            if (ddSystem.heros.Count > player_index)
            {
                selectHero = ddSystem.heros[player_index];
            }
            if (selectHero != null)
            {
                if(UIMgr.Instance.gameUI != null)
                {
                    // remove item
                    UIMgr.Instance.gameUI.RemoveCharacterStatus(selectHero.name);
                }
                DestroyImmediate(selectHero.gameObject);
            }

            // With one player left the game goes back to single-player, voice recording stops and
            // the local hero becomes index 0; otherwise PlayerIndex is lowered by one for every
            // entry in heros from player_index to the end.
            if (GameSettingMgr.singleton.player_num == 1)
            {
                GameSettingMgr.singleton.gameType = GameType.SingelPlayer;
                VoiceChatMgr.Instance.StopVoiceRecord();
                Hero localPlayer = ddSystem.GetLocalPlayer();
                if (localPlayer != null)
                    localPlayer.PlayerIndex = 0;
            }
            else
            {
                for (int index = player_index; index < ddSystem.heros.Count; index++)
                    ddSystem.heros[index].PlayerIndex--;

            }
            // The saved data for the slot is deleted last, after the heroes and indices are
            // updated.
            ddSystem.gameDataMgr.DeletePlayerDataForShow(player_index);
            Debug.LogError("RPCConfirm  player_num " + GameSettingMgr.singleton.player_num);
        }
    }
}
