/*
 * Keeps one BagSystem per player id and forwards item actions (pick up, check, use, discard,
 * cycle) to that player's bag. A bag is spawned over Photon by AddPlayer(int). Lookups only
 * succeed after the spawned bag is registered through AddPlayer(int, BagSystem). When the stage
 * changes, ElfPropsToNextScenePre parks owned props and non-ScareCrow heroes under the two temp
 * layers, and ElfPropsToNextSceneAfter moves them into the new current stage beside its entry. Pre
 * must run before After, because After reads the lists that Pre fills and never creates them.
 */
using UnityEngine;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
	public class BagMgr : MonoBehaviour {
		[System.NonSerialized]
		public DictionaryOfGameLanguageAndString bagFullDialog;
		[System.NonSerialized]
		public DictionaryOfGameLanguageAndString commonPropFullDialog;
		[System.NonSerialized]
		public DictionaryOfGameLanguageAndString treaturePropHadDialog;

		private Dictionary<int, BagSystem> bag_list;
		private Transform temp_props_layer, temp_teammate_layer;
		public GameObject bagSystem_prefab;
		List<Transform> propsList;
		List<Transform> teammateList;

		/// <summary>
		/// Reads bag_list directly, so it throws if called before Start has created the dictionary.
		/// </summary>
		public int GetBagLsitCount{
			get{
				return bag_list.Count;
			}
		}

		/// <summary>
		/// Caches the two child layers by name (Transform.Find gives null if a child is missing)
		/// and keeps only entry 0 of each NpcDialogCtrl dialog array.
		/// </summary>
		void Start () {
			bag_list = new Dictionary<int, BagSystem> ();

			temp_props_layer = transform.Find("temp_props_layer");
			temp_teammate_layer = transform.Find("temp_teammate_layer");

			bagFullDialog = NpcDialogCtrl.Instance.bag_full_dialog[0];
			commonPropFullDialog = NpcDialogCtrl.Instance.can_take_dialog [0];
			treaturePropHadDialog = NpcDialogCtrl.Instance.had_item_dialog [0];
		}

		//当enterSomewhere创建玩家时，为玩家创建Bag
		public void AddPlayer(int player_id){
			EntityToken token = new EntityToken ();
			token.sync_view_id = player_id;

			Vector3 local_pos = transform.localPosition;
			// The integer overload of Random.Range excludes its maximum, so the bag spawns 0 to 9
			// units above this object; a local y of 5 gives 5 through 14.
			local_pos.y += UnityEngine.Random.Range (0, 10);

			PhotonNetwork.Instantiate (bagSystem_prefab.name, local_pos, Quaternion.identity, 0, token.data);
		}

		//Bag创建成功后在byte[]里记录了player_id，所以可以调用这个方法来把bag和player配对起来
		public void AddPlayer(int player_id, BagSystem bag){
			// Dictionary.Add throws ArgumentException if this player id already has a bag, so each
			// id can be registered only once.
			bag_list.Add (player_id, bag);
		}

		public bool IsHadBag(int player_id){
			return bag_list.ContainsKey (player_id);
		}
		//防止旧局Bag的owner在之前丢失并且destroy所有bag脚本
		public void DeleteEmptyBag(){
			// Cleans ownerless bags in place but leaves their entries in bag_list.
			foreach (var bag in bag_list.Values) {
				if (bag.owner == null) {
					bag.CleanBag (true);
				}
			}			
		}
		public void ClearBagList(){
			Debug.LogWarning ("ClearBagList");
			foreach (var bag in bag_list.Values) {
				if (null == bag) {
					continue;
				}
				// Only the client that owns a bag's photonView destroys it over the network; the
				// other clients just drop the reference when the list is cleared below.
				if (bag.photonView.isMine) {
					PhotonNetwork.Destroy (bag.gameObject);
				}
			}
			bag_list.Clear ();
		}
		public void ClearBagListPartyMode(Hero ownHero){
			foreach (var bag in bag_list.Values) {
				if (bag.owner == ownHero) {
					bag.CleanBagPartyMode();
				}
			}
		}

		/// <summary>
		/// An unknown id does nothing; the bag is torn down before its entry is removed.
		/// </summary>
		public void DeleteBag(int player_id){
			if (bag_list.ContainsKey (player_id)) {
				bag_list [player_id].DestroyBag ();
				bag_list.Remove (player_id);
			}
		}

		//切关卡会将Ghost和teamMember清除，所以应该清掉Bag里对他们的引用
		public void ClearAllBag(bool isClearSoul = true){
			// Guards against calls made before Start has created the dictionary.
			if (null == bag_list) {
				return;
			}
			foreach (var bag in bag_list.Values) {
				if (null != bag) {
					bag.CleanBag (isClearSoul);
				}
			}
		}

		public void ChangeAllBagItemOwnerToNull(){
			if (null == bag_list) {
				return;
			}
			foreach (var bag in bag_list.Values) {
				bag.ChangePassPropsOwnerToNull ();
			}
			// DontRequireReceiver lets children that lack the method be skipped silently. Both
			// temp layers are nulled here, while the reset method below only touches the teammate
			// layer.
			foreach (Transform item in temp_teammate_layer) {
				item.SendMessage ("ChangeOwnerToNull",SendMessageOptions.DontRequireReceiver);
			}
			foreach (Transform item in temp_props_layer) {
				item.SendMessage ("ChangeOwnerToNull",SendMessageOptions.DontRequireReceiver);
			}
		}

		public void ChangeAllBagItemOwnerToBagOwner(){
			if (null == bag_list) {
				return;
			}
			foreach (var bag in bag_list.Values) {
				bag.ChangePassPropsOwnerToBagOwner ();
			}
			foreach (Transform item in temp_teammate_layer) {
				item.SendMessage ("ResetOwner",SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Like the forwarders below, this uses the indexer, which throws KeyNotFoundException for
		/// an unregistered id. GetBagSystem and GetValueForAttrType check the key first.
		/// </summary>
		public void PickUpItem(int player_id,Item item, bool isSetToCur = true){
			BagSystem bag = bag_list [player_id];
			bag.PickupItem (item,isSetToCur);
		}
		public bool PickUpCheck(int player_id,Item item){
			return bag_list [player_id].PickupCheck(item);
		}

		public int UseItem(int player_id, int seed){
			return bag_list[player_id].UseItem (seed);
		}

		[DoNotRename]
		public void UseItem(int player_id, int net_id, int seed){
			bag_list[player_id].UseItem (net_id, seed);
		}

		public int DiscardItem(int player_id){
			return bag_list [player_id].DiscardItem ();
		}

		public void DiscardItem(int player_id, int net_id){
			bag_list [player_id].DiscardItem (net_id);
		}

		public void NextBagItem(int player_id){
			bag_list [player_id].NextItem ();
		}

		public void PreBagItem(int player_id){
			bag_list [player_id].PreItem ();
		}

		/// <summary>
		/// The key looked up is the player id used in AddPlayer. A miss logs an error and returns
		/// null.
		/// </summary>
		public BagSystem GetBagSystem(int net_id){
			if (bag_list.ContainsKey (net_id)) {
				return bag_list [net_id];
			}
			Debug.LogError ("Empty bag");
			return null;
		}
		public void InitSoul(){
			foreach (var bag in bag_list.Values) {
				bag.InitSoul ();
			}
		}

		public int GetValueForAttrType(int player_id, Equipment.EquipAttributeType attrType){
			if (bag_list.ContainsKey (player_id)) {
				return bag_list [player_id].getValueForAttrType(attrType);
			}
			return 0;
		}

		public Item IsHadItemInAllBag(string item_name){			
			Item item = null;
			// Find without a path looks at direct children only. Every bag is scanned, so if
			// several bags hold the name, the last match wins.
			foreach (var bag in bag_list.Values) {				
				if (bag.transform.Find (item_name) != null)
					item = bag.transform.Find (item_name).GetComponent<Item> ();				
			}			
			return item;
		}

		//当局游戏有精灵pose时，把没有owner的在temp layer下的道具和火把放到下一关的pose下
		public void ElfPropsToNextScenePre(){
			if (propsList == null)
				propsList = new List<Transform> ();

			if (teammateList == null)
				teammateList = new List<Transform> ();

			propsList.Clear ();
			teammateList.Clear ();

			DDSystem sys = transform.parent.GetComponent<DDSystem> ();
			if (sys == null)
				return;
			GameStage glstage = sys.stageCtrl.cur_stage;
			if (glstage == null)
				return;
						
			// Reparenting a child removes it from props_layer and shifts later children down, so
			// index only advances past children that stay. For A (owned), B (ownerless), C
			// (owned): step 0 takes index 0 and moves A; step 1 takes index 0, where B stays, so
			// index becomes 1; step 2 takes index 1 and moves C.
			int count = glstage.props_layer.childCount;
			int index = 0;
			for(int i = 0;i < count;i++){
				Transform tempChild = glstage.props_layer.GetChild (index);
				if (tempChild != null) {
					Hero hero = null;
					Item item = tempChild.GetComponent<Item> ();
					if (item == null) {
						GhostArmourBase gab = tempChild.GetComponent<GhostArmourBase> ();
						if (gab != null) {
							hero = gab.owner;
						}
					} else {
						hero = item.owner;
					}
					// Children with neither component, or with no owner, stay in the old stage.
					if (hero == null) {
						index++;
						continue;
					}
					tempChild.parent = temp_props_layer;

					propsList.Add (tempChild);
				}
			}

			count = glstage.hero_layer.childCount;
			index = 0;
			for(int i = 0;i < count;i++){
				Transform tempChild = glstage.hero_layer.GetChild (index);
				// ScareCrows stay behind; every other hero-layer child is moved, using the same
				// index scheme as above.
				if (tempChild != null && tempChild.GetComponent<ScareCrow> () == null) {
					tempChild.parent = temp_teammate_layer;

					teammateList.Add (tempChild);
				} else {
					index++;
				}
			}
		}

		public void ElfPropsToNextSceneAfter(){
			// The system is found by the object name "system" here, not through transform.parent
			// as in Pre.
			DDSystem d = GameObject.Find ("system").GetComponent<DDSystem> ();
			int count = propsList.Count;
			for (int i = 0; i < count; i++) {
				Transform tempChild = propsList [i];

				tempChild.parent = d.stageCtrl.cur_stage.props_layer;
				Hero hero = null;
				Item item = tempChild.GetComponent<Item> ();
				if (item == null) {
					GhostArmourBase gab = tempChild.GetComponent<GhostArmourBase> ();
					if (gab != null) {
						hero = gab.owner;
					}
				} else {
					hero = item.owner;
				}
				// Ownerless entries are reparented but keep their old position.
				if (hero == null)
					continue;
				// With no activated way, the item is placed beside the entry way, on the side
				// opposite its move direction. An entry at (10, 0) with LEFT puts props at (12.5,
				// 0); teammates use 2 and 1.3 instead of 2.5 and 1.5.
				if (d.stageCtrl.cur_stage.lasted_activated_stageWay == null) {
					StageWay way = d.stageCtrl.cur_stage.entry_way;
					Vector3 offset = Vector3.zero;
					switch (way.inputToMove) {
					case DIR.LEFT:
						offset.x += 2.5f;
						break;
					case DIR.RIGHT:
						offset.x -= 2.5f;							
						break;
					case DIR.DOWN:
						offset.y += 1.5f;
						break;
					case DIR.UP:
						offset.y -= 1.5f;
						break;
					}
					tempChild.position = way.transform.position + offset;
				} else {
					tempChild.position = d.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
				}
			}
			count = teammateList.Count;
			for (int i = 0; i < count; i++) {
				Transform tempChild = teammateList [i];
				if (null != tempChild) {					
					tempChild.parent = d.stageCtrl.cur_stage.hero_layer;

					if (d.stageCtrl.cur_stage.lasted_activated_stageWay == null) {
						StageWay way = d.stageCtrl.cur_stage.entry_way;
						Vector3 offset = Vector3.zero;
						switch (way.inputToMove) {
						case DIR.LEFT:
							offset.x += 2f;
							break;
						case DIR.RIGHT:
							offset.x -= 2f;							
							break;
						case DIR.DOWN:
							offset.y += 1.3f;
							break;
						case DIR.UP:
							offset.y -= 1.3f;
							break;
						}
						tempChild.position = way.transform.position + offset;
					} else {
						tempChild.position = d.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
					}
					// Moved teammates face the same way as d.heros[0], so that list must not be
					// empty.
					Entity e = tempChild.GetComponent<Entity> ();					
					if (e != null) {
						e.changeDir (d.heros[0].getDir ());
					}
				}
			}

			// Also brings over heroes still left in the previous stage object, skipping ScareCrows
			// with the same index scheme. Unlike the loop above, children here are not
			// null-checked.
			GameObject go = d.stageCtrl.LastStageObj;
			if (go != null) {
				GameStage gs = go.GetComponent<GameStage> ();
				if (gs != null) {
					count = gs.hero_layer.childCount;
					int index = 0;
					for (int i = 0; i < count; i++) {
						Transform tempChild = gs.hero_layer.GetChild (index);
						if (tempChild.GetComponent<ScareCrow> () != null) {
							index++;
							continue;
						}
						tempChild.parent = d.stageCtrl.cur_stage.hero_layer;

						if (d.stageCtrl.cur_stage.lasted_activated_stageWay == null) {
							StageWay way = d.stageCtrl.cur_stage.entry_way;
							Vector3 offset = Vector3.zero;
							switch (way.inputToMove) {
							case DIR.LEFT:
								offset.x += 2f;
								break;
							case DIR.RIGHT:
								offset.x -= 2f;							
								break;
							case DIR.DOWN:
								offset.y += 1.3f;
								break;
							case DIR.UP:
								offset.y -= 1.3f;
								break;
							}
							tempChild.position = way.transform.position + offset;
						} else {
							tempChild.position = d.stageCtrl.cur_stage.lasted_activated_stageWay.transform.position;
						}
						Entity e = tempChild.GetComponent<Entity> ();					
						if (e != null) {
							e.changeDir (d.heros[0].getDir ());
						}
					}
				}
			}
		}
	}

}
