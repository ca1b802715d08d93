/*
 * Runs the Goblin King chase stage as four recycled ground tiles. The heroes move toward negative
 * x with the boss behind them. Once every client has loaded, the boss owner moves the rightmost
 * tile past the leftmost one when the heroes pull ahead, then has the other clients repeat the
 * move by RPC. Each new tile gets an obstacle layout chosen with a shared seed. Each frame Update
 * clears objects near the boss, keeps heroes and summons away from it, and hides dead heroes. When
 * the tank breaks, the win path replaces the leftmost tile and the hidden heroes return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using MiniJSON;
using LitJson;
using Spine;
using Newtonsoft.Json;

namespace Solvenex
{
	public class GoblinKing_TileLooping : Photon.MonoBehaviour
	{
		public Transform Goblin_King;

		public Transform tile0;
		public Transform tile1;
		public Transform tile2;
		public Transform tile3;
		public Transform WinWay;
		
		public List<Transform> things_prefab_list;
		public List<GameObject> sceneItem_prefab_list;
		
		private DDSystem ddSystem;
		private GoblinKing_AI boss_ai;
		/// <summary>
		/// How far the boss may be ahead of an owned hero in x before that hero is blocked from
		/// moving further left.
		/// </summary>
		public float maxHeroDis = 14.5f;
		private List<Hero> confirmNotMoveLeft;
		/// <summary>
		/// False when the loaded profile already records the kill; Update then does nothing for the
		/// life of this object.
		/// </summary>
		private bool isNeedUpdate;
		private bool isStartUpdate;
		/// <summary>
		/// Starts from the system's sync seed for this object's name and goes up by one per spawned
		/// layout, so clients that spawn in the same order draw the same layouts.
		/// </summary>
		private int random_seed;
		private bool isInstantiateWinWay;
		private List<Hero> hasDiedHero_list;
		
		void Start ()
		{
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> () ;
			boss_ai = Goblin_King.GetComponent<GoblinKing_AI> ();
			confirmNotMoveLeft = new List<Hero>();
			hasDiedHero_list = new List<Hero>();
			random_seed = ddSystem.GetSyncSeed(name);
			// With a saved kill, the win path is set up directly only outside online and LAN
			// multiplayer; in those modes nothing is placed here.
			if(GameSettingMgr.singleton.isLoadProfile && ddSystem.profileMgr.IsKillMonster)
			{
				if(GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer || GameSettingMgr.singleton.gameType == GameType.LanMutilPlayer)
				{
				}
				else
				{
					StartCoroutine(InitWinWay());
				}
				isNeedUpdate = false;
			}
			else
			{
				StartCoroutine(CheckStartProcess());
				isNeedUpdate = true;
			}
			
			// Lowers the allowed minimum x so heroes can keep running left across recycled tiles;
			// OnDestroy sets it back to -60.
			ddSystem.PositionMinXValue = -2000;
		}
		
		void OnDestroy()
		{
			if(null != ddSystem)
			{
				ddSystem.PositionMinXValue = -60;
			}
		}

		IEnumerator InitWinWayDelay()
		{
			yield return new WaitForSeconds(2f);
			StartCoroutine(InitWinWay());
		}

		/// <summary>
		/// Polls once a second until every client has loaded the scene, waits one more second, then
		/// enables Update and spawns the first layout at tile3.
		/// </summary>
		IEnumerator CheckStartProcess()
		{
			yield return new WaitForSeconds(1f);
			while(true)
			{
				if(ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
				{
					break;
				}
				yield return new WaitForSeconds(1f);
			}
			yield return new WaitForSeconds(1f);
			isStartUpdate = true;
			instantiateThings(tile3.localPosition);
		}

		IEnumerator InitWinWay()
		{
			yield return new WaitForSeconds(2.5f);
			if(tile3 != null)
			{
				Vector3 t3_pos = tile3.localPosition;

				WinWay.transform.localPosition = t3_pos;

				// Destroy is deferred to the end of the frame, so child indices stay valid in this
				// loop; objects more than 10 units left of the leftmost hero are removed.
				for(int i = 0 ; i < ddSystem.stageCtrl.cur_stage.temp_objs_layer.childCount ; i ++)
				{
					Transform t = ddSystem.stageCtrl.cur_stage.temp_objs_layer.GetChild( i );
					if(ddSystem.GetLeftHeroPos().x > t.localPosition.x + 10f)
					{
						Destroy( t.gameObject );
					}
				}

				Vector3 gold_chest_pos = WinWay.transform.Find("gold_chest_pos").position;
				Chest chest = ddSystem.stageCtrl.cur_stage.other_layer.GetComponentInChildren<Chest>();
				if(chest != null)
				{
					Vector3 chest_pos = chest.transform.position;

						
					// The chest moves onto the marker, and every item moves by the same offset;
					// e.g. chest at x 20 and marker at x 5 give an offset of 15, so an item at x
					// 22 ends at x 7.
					Vector3 gap_pos = chest_pos - gold_chest_pos;
					chest.transform.position = gold_chest_pos;

					Item[] items = ddSystem.stageCtrl.cur_stage.item_layer.GetComponentsInChildren<Item>();
					foreach(Item i in items)
					{
						Vector3 item_pos = i.transform.position;
						Vector3 item_res_pos = item_pos - gap_pos;
						i.transform.position = item_res_pos;
					}
				}

				DestroyImmediate(tile3.gameObject);
			}
		}
		
		IEnumerator InstantiateWinWayAfterTankBroken()
		{
			yield return new WaitForSeconds(2f);

			Vector3 t3_pos = tile3.localPosition;

			WinWay.transform.localPosition = t3_pos;

			for(int i = 0 ; i < ddSystem.stageCtrl.cur_stage.temp_objs_layer.childCount ; i ++)
			{
				Transform t = ddSystem.stageCtrl.cur_stage.temp_objs_layer.GetChild( i );
				if(ddSystem.GetLeftHeroPos().x > t.localPosition.x + 10f)
				{
					Destroy( t.gameObject );
				}
			}

			// Hidden heroes are placed one unit apart from 4 units right of WinWay; with WinWay at
			// x 50 they land at 54, 55 and 56. Each waits a frame after the move before being
			// shown and given the revive tip.
			for(int i = 0 ; i < hasDiedHero_list.Count ; i++)
			{
				Vector3 pos = WinWay.transform.position;
				pos.x += (4 + i);
				if(hasDiedHero_list[i] != null)
				{
					hasDiedHero_list[i].transform.position = pos;
					yield return new WaitForEndOfFrame();
					EntityHide entity_hide = hasDiedHero_list[i].GetComponent<EntityHide>();
					if(entity_hide != null)
					{
						entity_hide.ReShow();
					}
					GameObject.Find("UI_Root").GetComponent<UIMgr>().reviveUIMgr.GetReviveUI(hasDiedHero_list[i].name).ShowTips(hasDiedHero_list[i]);
				}
			}
			// Disappear RPCs that arrive later do not refill the list, because isInstantiateWinWay
			// is already set and OnEventOnePlayerDisappear returns early.
			hasDiedHero_list.Clear();

			for(int i = 0 ; i < ddSystem.heros.Count ; i++)
			{
				Vector3 pos = WinWay.transform.position;
				pos.x += 4f;
				
				Hero h = ddSystem.heros[i];
				// Dead heroes that were never hidden but lie within 4 units of the boss are also
				// moved onto the win path.
				if(h != null && !h.IsAlive)
				{
					if(Mathf.Abs(h.transform.position.x - Goblin_King.transform.position.x) < 4f)
					{
						h.transform.position = pos;
					}
				}
			}
			
			DestroyImmediate(tile3.gameObject);

		}

		void Update ()
		{
			if(!isNeedUpdate)
			{
				return;
			}
			if(!isStartUpdate)
			{
				return;
			}

			// Once the tank is broken, the win path is started only once, and none of the chase
			// handling below runs again.
			if(boss_ai.isTankBroken())
			{
				if(!isInstantiateWinWay)
				{
					isInstantiateWinWay = true;
					StartCoroutine(InstantiateWinWayAfterTankBroken());
				}

				return;
			}

			if(photonView.isActived && photonView.isMine)
			{
				// Tile order runs from tile0 on the right to tile3 on the left. When even the
				// rightmost hero is more than 3 units left of tile2, tile0 goes one tile width
				// (15.36) beyond tile3 and becomes the new tile3.
				if(ddSystem.GetRightHeroPos().x + 3f < tile2.localPosition.x)
				{
					Vector3 tilePos = tile3.localPosition;
					tilePos.x -= 15.36f;
					tile0.localPosition = tilePos;
					
					Transform temp = tile0;
					tile0 = tile1;
					tile1 = tile2;
					tile2 = tile3;
					tile3 = temp;
					
					instantiateThings(tilePos);
					
					ChangeTiles();
				}
			}
			
			if(null == Goblin_King){
				return;
			}
			
			// Temporary objects right of 3.8 units before the boss are destroyed, except those
			// whose names contain Bomb or skill.
			for(int i = 0 ; i < ddSystem.stageCtrl.cur_stage.temp_objs_layer.childCount ; i ++)
			{
				Transform t = ddSystem.stageCtrl.cur_stage.temp_objs_layer.GetChild( i );
				if(t.name.Contains("Bomb") || t.name.Contains("skill"))
				{
					continue;
				}
				if(t.localPosition.x > Goblin_King.localPosition.x - 3.8f)
				{
					Destroy( t.gameObject );
				}
			}
			
			for(int i = 0 ; i < ddSystem.stageCtrl.cur_stage.item_layer.childCount ; i ++)
			{
				Transform t = ddSystem.stageCtrl.cur_stage.item_layer.GetChild( i );
				// Items are moved away at once. Networked ones are destroyed only by their owner,
				// so on other clients they are just moved aside; items without a PhotonView are
				// destroyed locally.
				if(t.localPosition.x > Goblin_King.localPosition.x - 3.2f)
				{
					t.transform.position = new Vector3(0, 100, 0);
					PhotonView t_net = t.GetComponent<PhotonView>();
					if(null != t_net)
					{
						if(t_net.isActived && t_net.isMine)
						{
							PhotonNetwork.Destroy( t_net );
						}
					}
					else
					{
						Destroy( t.gameObject );
					}					
				}
			}
			
			// Example: boss at x 100 and an owned hero at x 85 gives 15, at least 14.5, so the
			// hero is listed. At x 86 it gives 14, so the hero is removed and may move left again.
			foreach(Hero h in ddSystem.heros)
			{
				if(!h.IsOwner)
				{
					continue;
				}
				
				float dis_with_boss = Goblin_King.transform.localPosition.x - h.transform.localPosition.x;
				
				if(dis_with_boss >= maxHeroDis)
				{
					if(!confirmNotMoveLeft.Contains(h))
					{
						confirmNotMoveLeft.Add(h);
					}
				}
				else
				{
					if(confirmNotMoveLeft.Contains(h))
					{
						confirmNotMoveLeft.Remove(h);
						h.moveHandler.canLeft = true;
					}
				}
			}
			
			// Applied again every frame, so listed heroes stay blocked even if canLeft is set true
			// elsewhere.
			for(int i = 0 ; i < confirmNotMoveLeft.Count ; i++)
			{
				if(confirmNotMoveLeft[i] != null)
				{
					confirmNotMoveLeft[i].moveHandler.canLeft = false;
				}
			}

			for(int i = 0 ; i < ddSystem.heros.Count ; i++)
			{
				Hero t = ddSystem.heros[i];

				if(t.IsAlive)
				{
					// Below x 1990, a living hero may not come within 5 units of the boss; with
					// the boss at 100, a hero at 97 is put back to 95.
					if(t.transform.position.x < 1990f && Goblin_King.transform.position.x < 1990f)
					{
						if(t.transform.position.x >= Goblin_King.transform.position.x - 5f)
						{
							Vector3 t_pos = t.transform.position;
							t_pos.x = Goblin_King.transform.position.x - 5f;
							t.transform.position = t_pos;
						}
					}					
				}
			}
			
			for(int i = 0 ; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount ; i ++)
			{
				Transform t = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild( i );
				if(null == t)
				{
					continue;
				}
				
				AI_CharacterSummon_Monster sum = t.GetComponent<AI_CharacterSummon_Monster>();
				
				if(null == sum)
				{
					continue;
				}
				
				// Summoned monsters within 3.5 units of the boss are moved far out of the play
				// area.
				if( Mathf.Abs(t.position.x - Goblin_King.transform.position.x) < 3.5f)
				{
					t.position = new Vector3(1000f, 1000f, 0f);
				}
			}
			
			checkPlayerDieAndDisappear();
		}
		
		private void instantiateThings(Vector3 to_pos)
		{
			// Reseeding Unity's shared generator makes this draw depend only on random_seed; a
			// seed of 7 picks the first layout, and the next tile uses 8.
			UnityEngine.Random.InitState(random_seed);
			random_seed ++;
			
			int n = UnityEngine.Random.Range(0, things_prefab_list.Count);
			Transform random_things_tf = things_prefab_list[n];
			
			for(int i = 0 ; i < random_things_tf.childCount ; i ++)
			{
				Transform t = random_things_tf.GetChild( i );
				
				GameObject findGo = null;
				// A child of the chosen layout is spawned only if a scene item prefab has exactly
				// its name; other children are skipped. Each is placed at the child's local offset
				// added to the tile position.
				foreach(GameObject prefab in sceneItem_prefab_list)
				{
					if(prefab.name.Equals(t.name))
					{
						findGo = prefab;
						break;
					}
				}
				
				if(null == findGo)
				{
					continue;
				}
				
				GameObject random_things = Instantiate(findGo);
				random_things.transform.position = t.transform.localPosition + to_pos;
				random_things.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				random_things.name = random_things.name.Replace("(Clone)", string.Empty);	
			}
		}
		
		private void checkPlayerDieAndDisappear()
		{
			// Runs only while some hero is alive; alive_hero is the first living hero in the list.
			if(!ddSystem.isHerosDie())
			{
				Hero alive_hero = null;
				for(int i = 0 ; i < ddSystem.heros.Count ; i++)
				{
					Hero t = ddSystem.heros[i];
					if(t != null && t.IsAlive)
					{
						alive_hero = t;
						break;
					}
				}

				for(int i = 0 ; i < ddSystem.heros.Count ; i ++)
				{
					Hero t = ddSystem.heros[i];
					if(t != null && !t.IsAlive)
					{
						if(Mathf.Abs(t.transform.position.x - Goblin_King.transform.position.x) < 5f && !hasDiedHero_list.Contains(t))
						{
							hasDiedHero_list.Add(t);
							t.gameObject.AddComponent<EntityHide>();
							GameObject.Find("UI_Root").GetComponent<UIMgr>().reviveUIMgr.GetReviveUI(t.name).ReviveSucceed();

							// The RPC also reaches this client, where the Contains check in the
							// handler stops a second add.
							photonView.RPC("OnEventOnePlayerDisappear", PhotonTargets.All, t.photonView.viewID);
						}
					}
				}
				
				// Every frame, hidden heroes are carried to the alive hero's position.
				for(int i = 0 ; i < hasDiedHero_list.Count ; i++)
				{
					Hero t = hasDiedHero_list[i];
					if(t != null)
					{
						t.transform.position = alive_hero.transform.position;
					}
				}
			}
		}
		
		private void ChangeTiles()
		{
			photonView.RPC("OnEventChangeTiles", PhotonTargets.All);
		}
		
		[PunRPC]
		protected void OnEventChangeTiles()
		{
			// The owner has already moved the tiles in Update before sending this, so it skips the
			// move here to avoid doing it twice.
			if(photonView.isMine)
			{
				return;
			}
			
			Vector3 tilePos = tile3.localPosition;
			tilePos.x -= 15.36f;
			tile0.localPosition = tilePos;
			
			Transform temp = tile0;
			tile0 = tile1;
			tile1 = tile2;
			tile2 = tile3;
			tile3 = temp;
			
			instantiateThings(tilePos);
		}

		[PunRPC]
		protected void OnEventOnePlayerDisappear(int netId)
		{
			if(isInstantiateWinWay) return;
			
			PhotonView pv = PhotonView.Find(netId);
			if(null != pv)
			{
				Hero h = pv.GetComponent<Hero>();
				if(!hasDiedHero_list.Contains(h))
				{
					hasDiedHero_list.Add(h);
					h.gameObject.AddComponent<EntityHide>();
					GameObject.Find("UI_Root").GetComponent<UIMgr>().reviveUIMgr.GetReviveUI(h.name).ReviveSucceed();
				}
			}
		}
	}
}
