/*
 * Owns the tip panels for all local players. Once the game has at least one hero, it instantiates
 * language-specific TipBox prefabs under itself, parked off-screen, and keeps a parallel list of
 * on-screen positions. ShowTips picks the panel for a hero, fills it through SetTipBox according
 * to the kind of object the hero is near, and then moves it into its slot. HideTips and HideAll
 * forward to every panel, while Hide and Show move the whole manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
	/// <summary> 
	/// 全局的物品的提示框的脚本.
	/// </summary>	
	public class TipBoxMgr : MonoBehaviour {

		/// <summary>
		/// tipBox_list and pos_list are read at the same index. In the four-slot layout, pos_list
		/// always has four entries while tipBox_list has one per player.
		/// </summary>
		List<TipBox> tipBox_list;//角色的提示框列表
		List<Vector3> pos_list;//提示框的位置
		DDSystem ddSystem;

		void Start () {
			tipBox_list = new List<TipBox> ();
			pos_list = new List<Vector3> ();
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();		
			StartCoroutine (DelayInstanceTipBox());
		}
			
		/// <summary>
		/// When a player joins, the box lists are rebuilt for the new player count. Boxes already
		/// created are destroyed here.
		/// </summary>
		public void AddTipsBoxOnJoin(){
			foreach (var item in tipBox_list) {
				Destroy (item.gameObject);
			}
			tipBox_list.Clear ();
			pos_list.Clear ();
			// ShowTips must not run until DelayInstanceTipBox has refilled the lists, because they
			// stay empty until then.
			StartCoroutine (DelayInstanceTipBox());		
		}

		private void AddTipsBox()
		{				
			// Online multiplayer and offline single-player get one centered panel, and two players
			// get a left and a right panel. Any other setup gets one PVP panel per player with
			// four fixed slots; for example, player_num 3 creates three panels and uses the first
			// three slots.
			if(GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer || GameSettingMgr.singleton.gameType == GameType.OfflineSinglePlayer){
				Vector3 pos_1 = new Vector3(0,-391,0);

				// The prefab path ends with the language value, so a prefab must exist for each
				// language.
				GameObject obj = Resources.Load ("UI/Game/TipBox/TipBoxRight_"+GameSettingMgr.singleton.language) as GameObject;

				GameObject go_1 = GameObject.Instantiate(obj);
				go_1.transform.SetParent(this.transform);
				// New panels start off-screen, and ShowTips moves them into place.
				go_1.transform.localPosition = new Vector3(-5000,0,0);
				go_1.transform.localScale = Vector3.one;
				TipBox tipsBox_1 = go_1.GetComponent<TipBox>();
				tipBox_list.Add(tipsBox_1);
				pos_list.Add(pos_1);
			}
			else if(GameSettingMgr.singleton.player_num == 2){
				Vector3 pos_1 = new Vector3(-400,-391,0);
				Vector3 pos_2 = new Vector3(400,-391,0);

				GameObject obj_1 = Resources.Load ("UI/Game/TipBox/TipBoxLeft_"+GameSettingMgr.singleton.language) as GameObject;

				GameObject go_1 = GameObject.Instantiate(obj_1);
				go_1.transform.SetParent(this.transform);
				go_1.transform.localPosition = new Vector3(-5000,0,0);
				go_1.transform.localScale = Vector3.one;
				TipBox tipsBox_1 = go_1.GetComponent<TipBox>();
				tipBox_list.Add(tipsBox_1);
				pos_list.Add(pos_1);

				GameObject obj_2 = Resources.Load ("UI/Game/TipBox/TipBoxRight_"+GameSettingMgr.singleton.language) as GameObject;

				GameObject go_2 = GameObject.Instantiate(obj_2);
				go_2.transform.SetParent(transform);
				go_2.transform.localPosition = new Vector3(-5000,0,0);
				go_2.transform.localScale = Vector3.one;
				TipBox tipsBox_2 = go_2.GetComponent<TipBox>();
				tipBox_list.Add(tipsBox_2);
				pos_list.Add(pos_2);
			}else{
				Vector3 pos_1 = new Vector3(-765,-391,0);
				Vector3 pos_2 = new Vector3(-385,-391,0);
				Vector3 pos_3 = new Vector3(385,-391,0);
				Vector3 pos_4 = new Vector3(765,-391,0);

				for(int i = 0;i < GameSettingMgr.singleton.player_num; i++){
					GameObject obj = Resources.Load("UI/Game/TipBox/TipBox_PVP_"+GameSettingMgr.singleton.language) as GameObject;

					GameObject go = GameObject.Instantiate(obj);
					go.transform.SetParent(this.transform);
					go.transform.localPosition = new Vector3(-5000,0,0);
					go.transform.localScale = Vector3.one;

					TipBox tipsBox = go.GetComponent<TipBox>();
					tipBox_list.Add(tipsBox);
				}				

				pos_list.Add(pos_1);
				pos_list.Add(pos_2);
				pos_list.Add(pos_3);
				pos_list.Add(pos_4);
			}
		}			
			
		IEnumerator DelayInstanceTipBox(){
			// Polls once per frame until the hero list is non-empty, then builds the panels.
			while(ddSystem.heros.Count <= 0){
				yield return new WaitForEndOfFrame();
			}
			AddTipsBox();
		}

		/// <summary>
		/// 显示提示语句.
		/// </summary>
		/// <param name="h">玩家角色</param>
		/// <param name="obj">场景物体</param>
		[DoNotRename]
		public void ShowTips(Hero h, MonoBehaviour obj){
			// Single-panel modes route every hero to panel 0; otherwise the hero's PlayerIndex
			// selects both the panel and the slot. Setting the position after SetTipBox overrides
			// the default position that ShowTip applies.
			if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer || GameSettingMgr.singleton.gameType == GameType.OfflineSinglePlayer) {
				SetTipBox (h, obj, tipBox_list [0]);
				tipBox_list [0].transform.localPosition = pos_list [0];
            } else {				
				SetTipBox (h, obj, tipBox_list [h.PlayerIndex]);
				tipBox_list [h.PlayerIndex].transform.localPosition = pos_list [h.PlayerIndex];
			}
		}

		class TipInfo{
			public Hero hero;
			public MonoBehaviour obj;

			public TipInfo (Hero h, MonoBehaviour mono){
				hero = h;
				obj = mono;
			}
		}

		/// <summary> 
		/// 设置TipBox
		/// </summary>
		/// <param name="h">玩家角色</param>
		/// <param name="obj">场景物体</param>
		private void SetTipBox(Hero h, MonoBehaviour obj, TipBox tipBox)
		{
			// SceneItem is tested before Item. Objects of none of the three kinds get no ShowTip
			// call, though ShowTips still moves the panel.
			if(obj is SceneItem)//若为能开关的
			{
				SceneItem sceneItem = (SceneItem)obj;
				tipBox.ShowTip (sceneItem.GetItemName (), sceneItem.GetItemIntro(h.transform.name), TipBox.TipsType.Use, h);
			}
			else if(obj is Item)
			{
				//找到item
				Item item = (Item)obj;
				
				// Items for sale get the Buy prompt and all others get PickUp; the intro is
				// requested with null.
				tipBox.ShowTip (item.GetItemName(), item.GetIntro(null), item.IsForSale ? TipBox.TipsType.Buy : TipBox.TipsType.PickUp, h);
				
				//如果是武器或者防具，Item还要检查装备状况、
				if (item is Equipment) {
					// Must run after ShowTip, because ShowTip hides the compare box and resets the
					// intro size.
					tipBox.ShowCompareBox(h, (Equipment)item);					
				}
				if (item is Props) {
					PropTreasure pt = item.GetComponent<PropTreasure>();
					if (pt != null) {
						Props p = (Props)item;
						// The owned label applies only to passive props that carry a PropTreasure
						// component and a non-default passive type. The bag lookup uses the hero's
						// NetId.
						if (p.props_type == Props.PropsType.Passive && p.passive_type != default(Props.PassiveType)) {
							tipBox.ShowHad(ddSystem.bagMgr.GetBagSystem(h.NetId).IsHasPassProps(p));	
						}
					}
				}
			}
			else if(obj is Hero)//若为死人
			{
				Hero deadhero = (Hero)obj;
				tipBox.ShowTip (deadhero.GetDyingHeroName(), deadhero.GetDyingHeroIntro(), TipBox.TipsType.Help, h);
			}
		}

		/// <summary>
		/// Each panel decides for itself whether h owns it, so only that hero's panel starts
		/// hiding.
		/// </summary>
		public void HideTips(Hero h){
			foreach (var item in tipBox_list) {
				item.HideTip (h);
			}
		}

		public void HideAll(){
			foreach (var item in tipBox_list) {
				item.HideTipSoon ();
			}
		}
		/// <summary>
		/// Moving the manager rather than deactivating it keeps the panels active, so their pending
		/// hide coroutines keep running.
		/// </summary>
		public void Hide(){
			this.transform.localPosition = new Vector3(-10000,-10000,0);
		}

		public void Show(){
			this.transform.localPosition = Vector3.zero;
		}
	}
}
