/*
 * Runs a networked cutscene after round two. On Start each client locks input, hides the game UI,
 * clears bags, records the round and saves, then starts one coroutine per hero that walks it to a
 * random spot near (2, 0.3). Owning clients report arrivals to the master, which broadcasts
 * OnEventControlAnim once every hero has reported. Every client then runs AnimTimer: portal,
 * surprise bubbles, dialogue, weapon drop and the death animation. At the end each client
 * broadcasts OnEventAnimEnd, and the scene changes once enough of those have arrived. The counters
 * arrive_num and anim_end_num are shared between these RPC handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
	//chapter6 和勇者交流1 过场
	public class ChapterFinal_DukeSecretRoom_SecondRound : Photon.MonoBehaviour
	{
		public ChapterFinal_DeathNpc npc_death;
		public GameObject portal;
		public GameObject astonish_tip_prefab;


		public List< DictionaryOfGameLanguageAndString > death_dialog;
		public List< DictionaryOfGameLanguageAndString > hero_dialog;
		

		private DDSystem ddSystem;
		private UIMgr uiMgr;
		public AnimationClip becontrol_anim_clip;
		void Start ()
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			uiMgr = GameObject.Find( "UI_Root" ).GetComponent<UIMgr>();

			// The IGNORE layer is set again on every frame of herosToPotar, so it stays in force
			// for the whole walk.
			ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				ddSystem.heros[i].IsChapterEntity = true;
				// Each hero gets its own target: x lies in [1, 3] and y lies in [-0.2, 0.8] after
				// the random offsets below.
				Vector3 targetPos = new Vector3( 2 , 0.3f  ,0 );
				targetPos.x += Random.Range(-1f,1f);
				targetPos.y += Random.Range(-0.5f,0.5f);
				// Only the NetId is passed, and the coroutine looks the hero up with
				// PhotonView.Find after all clients have finished loading.
				StartCoroutine( herosToPotar( ddSystem.heros[i].NetId , targetPos ) );
			}
			uiMgr.gameUI.Hide();
			uiMgr.bloodEdg.Hide();
			uiMgr.tipBoxMgr.HideAll();
			ddSystem.bagMgr.ClearAllBag(); 
			GameRoundUpSub.GetInstance().GameRoundUp( 2 );
			// Reads the DNA of heros[0] only, so at least one hero must exist. The saves that
			// follow come after this seed is set.
			ddSystem.gameDataMgr.SetEvilHunterAppearanceSeed( ddSystem.heros[0].GetComponent<HumanAppearance>().DNA );
			ddSystem.profileMgr.SaveProfile();
			ddSystem.gameDataMgr.SaveData();
		 	GameDataPersistance.SaveData();
			// Keeps the stage alive across scene loads. AnimTimer later moves it to y = 200 once
			// the cutscene ends.
			DontDestroyOnLoad(GameObject.Find( "stage" ));
		}

		/// <summary>
		/// Returns true only when a daily task is active and the golden armor is still locked. In
		/// that case it plays the unlock animation and unlocks and saves both Challenger armors.
		/// Any exception is logged and treated as false, so the cutscene goes on. The caller waits
		/// an extra 2 seconds only on true.
		/// </summary>
		bool UnlockChallengeEquip()
		{
			try
			{
				if(! DailyTaskMgr.Instance.IsDailyTask )
				{
					return false;
				}
				if( ! ddSystem.equipMgr.IsUnLock( "Challenger Golden Armor" ) )
				{
					GameObject providedResources = Resources.Load<GameObject>("UnlockAnim");
					GameObject unlockAnim = Instantiate( providedResources ) as GameObject;
					// The animation is placed at the camera's local position plus 10 on z.
					Vector3 unlockAnimPos = DDSystem.MainCamera.transform.localPosition;
					unlockAnimPos.z+=10;
					unlockAnim.transform.localPosition = unlockAnimPos;
					List<Equipment> unLockEquips = new List<Equipment>();
					unLockEquips.Add( ddSystem.equipMgr.getEquipmentCloneAndInit( "Challenger Armor" ) );
					unLockEquips.Add( ddSystem.equipMgr.getEquipmentCloneAndInit( "Challenger Golden Armor" ) );
					
					unlockAnim.GetComponent<UnLockItemEvent>().Show( null,unLockEquips );
					unlockAnim.GetComponent< Animator >().Play("unlock");
					ddSystem.equipMgr.UnLockEquipAndSave(unLockEquips);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch( System.Exception ex )
			{
				Debug.LogError( ex );
				return false;
			}
		}

		int anim_end_num = 0;

		[PunRPC]
		protected void OnEventAnimEnd()
		{
			// In networked games every client sends this RPC to All, so each client counts one
			// call per player. For example, with 3 players the third call starts the scene change.
			// In local multiplayer every call starts it directly.
			anim_end_num ++;
			if( GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer )
			{
				StartCoroutine ( DelaySceneChange() );
				
			}
			else
			{
				if( anim_end_num >= GameSettingMgr.singleton.player_num )
				{
					StartCoroutine ( DelaySceneChange() );
				}
			}
		}

		int arrive_num = 0;

		[PunRPC]
		protected void OnEventHeroArrived()
		{
			// Each owning client sends one report per hero it owns, and only the master counts
			// them. With 2 heroes the first report returns early and the second broadcasts the
			// shared sequence.
			if( PhotonNetwork.isMasterClient )
			{
				arrive_num++;
				if( arrive_num < ddSystem.heros.Count )
					return;

				photonView.RPC("OnEventControlAnim", PhotonTargets.All);
			}
		}

		[PunRPC]
		protected void OnEventControlAnim()
		{
			StartCoroutine( AnimTimer() );
		}

		


		IEnumerator DelaySceneChange()
		{
			yield return new WaitForSeconds( 1 );
			GameObject demon_power = GameObject.Find( "energyBall" );
			if( demon_power != null )
				GameObject.Destroy( demon_power );

			// Round 3 leads to the statistics screen, and every other round leads to the ending
			// CG.
			if( ddSystem.gameDataMgr.GetGameRound() == 3 )
			{
				uiMgr.sceneChange.ChangeSceneOnServer( SceneChange.LoadScene.StatisticsUI );
			}
			else
			{
				uiMgr.sceneChange.ChangeSceneOnServer( SceneChange.LoadScene.CG_End );
			}
		}

		IEnumerator herosToPotar( int h_netId , Vector3 h_to_pos )
		{
			// Waits two frames, then polls every 0.1 s until every client reports that the scene
			// has loaded.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			uiMgr.gameUI.Hide();
			

			while( true )
			{
				if( ddSystem.stageCtrl.isEveryClientsLoadSceneOver )
					break;
				yield return new WaitForSeconds( 0.1f );
			}

			Hero h = PhotonView.Find( h_netId ).GetComponent< Hero >();
			HeroAnim h_anim = PhotonView.Find( h_netId ).GetComponent<HeroAnim>();
			h.MaxEstimatespeed = 20;

			h.BroadcastMessage( "ToNextStageOver" );
			ddSystem.camCtrl.follow_offset = new Vector3( 5 , 0 , 0 );
			float timer = 0;
			// The walk is capped at 10 seconds of accumulated deltaTime.
			while( timer < 10 )
			{
				
				// For the first 3 seconds this coroutine retriggers the move animation on every
				// hero, not just its own.
				if( timer < 3 )
				{
					for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
					{
						HeroAnim h_a = ddSystem.heros[i].GetComponent< HeroAnim >();
						
						h_a.move();
						
					}
				}
					
				
				
				ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
	
				h_anim.move();
	
				h.changeDir(1);
				// Example: a diff of (1, 0.5) becomes (1, 1) once y is doubled, then about (2.12,
				// 2.12) after normalizing to length 3. That result is fed to the move handler as
				// its offsets.
				Vector3 move_diff = h_to_pos - h.transform.position;
				move_diff.y *= 2;
				move_diff.z = 0;
				move_diff = move_diff.normalized * 3;
		
				h.moveHandler.offset_x = move_diff.x;
				h.moveHandler.offset_y = move_diff.y;
		
				
				float dist = MyMath.Distance( h_to_pos , h.transform.position );
				// A hero that never gets within 0.1 stops after 10 seconds and reports then, so
				// the master still reaches the full arrival count.
				if( dist < 0.1f )
				{
		
					h_anim.animator.CrossFadeInFixedTime("idle", 0.1f);
					// Waits half a second in idle before reporting the arrival.
					yield return new WaitForSeconds(0.5f);
					if( h.IsOwner )
					{
						photonView.RPC("OnEventHeroArrived", PhotonTargets.MasterClient);
					}
					break;
				}
				timer += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			if( timer >= 10 )
			{
				h_anim.animator.CrossFadeInFixedTime("idle", 0.1f);
				if( h.IsOwner )
				{
					photonView.RPC("OnEventHeroArrived", PhotonTargets.MasterClient);
				}
			}

		}

		IEnumerator AnimTimer()
		{
			yield return new WaitForSeconds( 1 );
			

			// Layer 0 and time 0 restart portalAppear from its first frame.
			portal.GetComponent< Animator >().Play( "portalAppear" , 0 , 0 );
			yield return new WaitForSeconds( 0.5f );
			
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				h.ToIdleState();
				GameObject astonish = GameObject.Instantiate( astonish_tip_prefab ) as GameObject;
				GameObjectProcessor.ChangeObjectSortingLayer( astonish , "Effect" , null , -1 );
				
				// Removing "(Clone)" from the name lets the later
				// h.tip.Find(astonish_tip_prefab.name) lookups find the bubble.
				astonish.transform.name = astonish.transform.name.Replace("(Clone)", string.Empty);
				astonish.transform.parent = h.tip;
				astonish.transform.localPosition = Vector3.zero;
				astonish.GetComponent< Animator >().Play( "dialogBox_appear" );
			}
			yield return new WaitForSeconds( 0.5f );

			// The loop runs three passes 0.5 s apart, breaking once turn_timer reaches 3. On each
			// pass every owned hero has an 80% chance (rand 0–79 out of 0–99) to turn.
			int turn_timer = 0;
			while( true )
			{
				for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
				{
					Hero h = ddSystem.heros[i];
					if( h.IsOwner == false )
						continue;
					int rand = UnityEngine.Random.Range(0 , 100 );
					
					if( rand < 80 )
					{
						h.moveHandler.needTurn = true;
					}
				}
				turn_timer++;
				if( turn_timer > 2 )
					break;
				yield return new WaitForSeconds( 0.5f );
			}
		
			yield return new WaitForSeconds( 0.5f );

			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				GameObject astonish = h.tip.Find( astonish_tip_prefab.name ).gameObject;
				astonish.GetComponent< Animator >().CrossFade( "dialogBox_disappear" , 0.1f );

				h.changeDir(1);
				
			}
			yield return new WaitForSeconds( 3.5f );

			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				GameObject astonish = h.tip.Find( astonish_tip_prefab.name ).gameObject;
				astonish.GetComponent< Animator >().Play( "dialogBox_appear" , 0 , 0 );
			}

			yield return new WaitForSeconds( 1f );

			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				HeroAnim h_anim = h.GetComponent< HeroAnim >();
				h_anim.animator.speed = 0.7f;
				h_anim.move();


				
			}
			float moveBack_timer = 0;
			// Slides every hero left at 0.7 units per second for about one second, roughly 0.7
			// units in all whatever the frame rate.
			while( moveBack_timer <= 1 )
			{
				
				moveBack_timer += Time.deltaTime;
				for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
				{
					Hero h = ddSystem.heros[i];
					Vector3 pos = h.transform.localPosition;
					pos.x -= 0.7f * Time.deltaTime;
					h.transform.localPosition = pos;
					
				}
				yield return new WaitForEndOfFrame();
			}

			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				HeroAnim h_anim = h.GetComponent< HeroAnim >();
				h_anim.animator.speed = 1;
				
				GameObject astonish = h.tip.Find( astonish_tip_prefab.name ).gameObject;
				astonish.GetComponent< Animator >().CrossFade( "dialogBox_disappear" , 0.1f );

				h.ToIdleState();
					
			}
			yield return new WaitForSeconds( 0.5f );		


			// The first hero speaks every hero line.
			Hero hero_1 = ddSystem.heros[0];

			int dialog_index = 0;
			// Indices 0 and 1 each play a death line, followed by the hero line if one exists.
			// Index 2 plays a death line before the attack, and the loop below covers the rest.
			// This means death_dialog needs at least 3 entries. Hero lines at indices at or past
			// death_dialog.Count are never spoken.
			while( dialog_index < 2 )
			{

				// Each line is picked from its language map using the current game language.
				npc_death.Talking( death_dialog[dialog_index][GameSettingMgr.singleton.language] , true , false , false  );
				yield return new WaitForSeconds( 3.5f );
				npc_death.EndTalking();

				
				if( hero_dialog.Count > dialog_index )
				{

					hero_1.Talking( hero_dialog[dialog_index][GameSettingMgr.singleton.language] , true , false , false );
					yield return new WaitForSeconds( 3.5f );
					hero_1.EndTalking();

				}

				dialog_index++;
			}

			npc_death.Talking( death_dialog[dialog_index][GameSettingMgr.singleton.language] , true , false , false  );
			yield return new WaitForSeconds( 3.5f );
			npc_death.EndTalking();
			npc_death.GetComponent< Animator >().CrossFade( "attack0" , 0 );

			yield return new WaitForSeconds( 4 );
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				GameObject astonish = h.tip.Find( astonish_tip_prefab.name ).gameObject;
				astonish.GetComponent< Animator >().Play( "dialogBox_appear" , 0 , 0 );
			}

			yield return new WaitForSeconds( 1 );
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				GameObject astonish = h.tip.Find( astonish_tip_prefab.name ).gameObject;
				astonish.GetComponent< Animator >().CrossFade( "dialogBox_disappear" , 0.1f );

				h.ToIdleState();
				
			}
			
			yield return new WaitForSeconds( 0.5f );

			if( hero_dialog.Count > dialog_index )
			{

				hero_1.Talking( hero_dialog[dialog_index][GameSettingMgr.singleton.language] , true , false , false );
				yield return new WaitForSeconds( 3.5f );
				
			}

			dialog_index++;

			while( dialog_index < death_dialog.Count )
			{

				// This also closes the hero line started at index 2 just above.
				hero_1.EndTalking();
				npc_death.Talking( death_dialog[dialog_index][GameSettingMgr.singleton.language] , true , false , false  );
				yield return new WaitForSeconds( 3.5f );
				npc_death.EndTalking();

				
				if( hero_dialog.Count > dialog_index )
				{

					hero_1.Talking( hero_dialog[dialog_index][GameSettingMgr.singleton.language] , true , false , false );
					yield return new WaitForSeconds( 3.5f );
					hero_1.EndTalking();

				}

				dialog_index++;
			}


			
			yield return new WaitForSeconds( 0.5f );


			// Each hero drops its weapon onto the stage and empties its hand. Its die state clip
			// is swapped for becontrol_anim_clip, so the later CrossFade to "die" plays that clip.
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
					Hero h = ddSystem.heros[i];
					DropItem( h.Weapon , h );
					h.EmptyHand();
					h.GetComponent< HeroAnim >().ChangeStateClip( "die" , becontrol_anim_clip );

			}

			yield return new WaitForSeconds( 0.5f );
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
					Hero h = ddSystem.heros[i];
					HeroAnim h_anim = h.GetComponent< HeroAnim >();
					h_anim.animator.speed = 0.5f;
					h_anim.move();
					
			}
			
			float moveForward_timer = 0;
			// Moves every hero right at 0.8 units per second for about 2.5 seconds, roughly 2
			// units.
			while( moveForward_timer <= 2.5f )
			{
				
				moveForward_timer += Time.deltaTime;
				for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
				{
					Hero h = ddSystem.heros[i];
					Vector3 pos = h.transform.localPosition;
					pos.x += 0.8f * Time.deltaTime;
					h.transform.localPosition = pos;
					
				}
				yield return new WaitForEndOfFrame();
			}
			
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				h.ToIdleState();
			}

			yield return new WaitForSeconds( 0.5f );
			for( int i = 0 ; i < ddSystem.heros.Count ; ++i )
			{
				Hero h = ddSystem.heros[i];
				h.GetComponent< HeroAnim >().animator.CrossFade("die" , 0.1f );
			}
			yield return new WaitForSeconds( 2.5f );
			
			ddSystem.camCtrl.GetComponent< CameraEffectCtrl >().blurCamera( true );
			yield return new WaitForSeconds( 1 );

			// Every hero is reparented under the system object before the stage objects are
			// destroyed and the stage is moved away.
			for (int i = 0; i < ddSystem.heros.Count; i++) 
			{
				Hero h = ddSystem.heros[i];
				h.transform.parent = ddSystem.transform;
				

				
			}
			// The 2-second wait happens only when the unlock animation actually played.
			if( UnlockChallengeEquip() )
				yield return new WaitForSeconds(2);

			uiMgr.sceneChange.Cover(SceneChange.LoadScene.Null);
			
			yield return new WaitForSeconds(1);
			ddSystem.stageCtrl.DestroyStageListObj();
			

			// Sent by every client running this sequence, which OnEventAnimEnd counts against
			// player_num.
			photonView.RPC("OnEventAnimEnd" , PhotonTargets.All );
			
			yield return new WaitForSeconds(0.5f);
			GameObject.Find("stage").transform.position = new Vector3( 0 , 200 ,0 );
		}

		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		private void DropItem( Item item , Hero h )
		{
			// Every client moves the item under the current stage's item layer and turns on its
			// item_effect child. Only the master calls Drop, at the hero's local position.
			item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;

			
			if( PhotonNetwork.isMasterClient ){

				DropEntity item_dropit = item.GetComponent< DropEntity >();
				item_dropit.Drop( h.transform.localPosition );
			}
			
			item.transform.Find( "item_effect" ).gameObject.SetActive( true );
		}
		
	}
}
