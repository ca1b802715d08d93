/*
 * Holds one hero's networked inventory. It tracks a carousel of usable items, a count per item
 * name for stackable kinds, passive props with a count per common category, and money and soul
 * totals. The bag finds its hero through the Photon instantiation data, registers itself with the
 * bag manager, and then loads soul from that hero's record. Pickup sends each item kind through
 * its own rules (daily tasks, stack caps, swapping equipment) and either parents the item under
 * the bag or drops it back onto the stage item layer. Using or discarding works on the current
 * index and returns the affected item's net id; the overloads that take a net id replay that
 * change on other clients. Money and soul change only where photonView.isMine, and an RPC sends
 * the new total to every client to refresh the character status UI.
 */
using UnityEngine;
using Photon;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Solvenex
{
	/// <summary>
	/// A Photon view component placed under the bag manager. Items the bag owns are its transform
	/// children; item_list holds only one entry per stacked name, while the extra copies stay as
	/// children found by name.
	/// </summary>
	public class BagSystem : Photon.MonoBehaviour
	{
		/// <summary>
		/// A common passive prop is kept here only for its first copy per category. Later copies
		/// are destroyed and counted in common_stack, so getValueForAttrType multiplies that single
		/// entry by the count.
		/// </summary>
		[HideInInspector]
		public List<Props> 									passive_props;//这里存被动道具（在道具破坏时，要删除其在里面的记录）
		/// <summary>
		/// One entry is added for each common category when its first copy is picked up. Pickup
		/// keeps the count at or below common_prop_max_num.
		/// </summary>
		[HideInInspector]
		public Dictionary<Props.CommonCategory, ObscuredInt> 	common_stack;//这里存普通道具种类的叠加数
		/// <summary>
		/// Entries can become destroyed Unity objects that compare equal to null. AddItem strips
		/// those, and UseItem has a branch that repairs the list around a null current entry.
		/// </summary>
		[HideInInspector]
		public List<Item>									item_list;//每个英雄，都有其背包装着待使用的道具
		/// <summary>
		/// Counts copies for Supply, Potion and active Props, keyed by itemName. An entry is
		/// removed once its count drops to zero on use, discard or delete.
		/// </summary>
		[HideInInspector]
		public Dictionary<string, ObscuredInt> 					item_stack;//相同名字的Item叠加道具数，防止技能书等物品放到item_list里导致当前index取到不是自己使用的道具，会出现null使用的情况
		/// <summary>
		/// Read and written only through CurIndex, which normalizes it against item_list.
		/// </summary>
		private int 										current_index;//目前给hero要使用的道具是哪一个
		[NonSerialized]
		public int 											bag_size = 6;//背包道具容量
		/// <summary>
		/// The cap for potions. It also caps supplies and active props unless a daily task raises
		/// it to 99.
		/// </summary>
		private const int 									item_stack_max_num = 9;//叠加物品最大数量
		private const int 									common_prop_max_num = 10;//叠加普通道具的最大数量
		/// <summary>
		/// Looked up in Awake from the GameObject named "system".
		/// </summary>
		private DDSystem 									ddSystem;//引用该houser的ddsystem

		[NonSerialized]
		public Hero 										owner;//道具持有者
		/// <summary>
		/// Set once in Update, after the view is active and the bag has been reparented.
		/// </summary>
		private bool 										isSetupParent = false;//这里是包出生时还没有拥有者，根据拥有者初始化后，再同步其身份的变量
		private int CurIndex {
			// Normalizes on every read. A negative value becomes 0, then the value wraps by the
			// list count, so a stored 7 on a 5-entry list reads as 2. An empty list always reads
			// as 0.
			get{ 
				if (current_index < 0)
					current_index = 0;
				if (item_list.Count > 0)
					current_index = current_index % item_list.Count;
				if (current_index < 0 || current_index >= item_list.Count)
					current_index = 0;
				return current_index;
			}
			set{ 
				// Zero is always accepted; other values only if they fall inside the list.
				// Anything else is ignored and the old index is kept, so setting 7 on a 5-entry
				// list changes nothing.
				if (value == 0)
					current_index = 0;
				else if (value >= 0 && value < item_list.Count)
					current_index = value;
			}
		}
		
		public int CurrentIndexAndShowUI{
			get{ return CurIndex;}
			set{
				// An out-of-range value neither moves the selection nor refreshes the UI.
				if (value >= 0 && value < item_list.Count) {
					CurIndex = value;
					UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).UpdateBagItem (GetShowItemList (), item_stack);
				}
			}
		}

		private void Awake(){
			// All four collections are created here, before Start, so the lookups and pickups that
			// follow can rely on them not being null.
			passive_props		= new List<Props> ();
			common_stack 		= new Dictionary<Props.CommonCategory, ObscuredInt> ();
			item_list			= new List<Item> ();
			item_stack			= new Dictionary<string, ObscuredInt> ();
			ddSystem			= GameObject.Find ("system").GetComponent<DDSystem> ();
			// Strips the "(Clone)" suffix from the instantiated object's name.
			transform.name 		= transform.name.Replace ("(Clone)", string.Empty);
		}
		private void Start(){
			// The owning hero is identified by sync_view_id in the instantiation data. If that
			// view does not exist on this client yet, WaitOwnerInit polls for it each frame
			// instead.
			EntityToken 	attachToken = new EntityToken (photonView.instantiationData);
			PhotonView 		hero_obj = PhotonView.Find (attachToken.sync_view_id);
			if (hero_obj != null) {
				owner = hero_obj.GetComponent<Hero> ();
				// Registers the bag with bagMgr, keyed by the hero's NetId, before soul is loaded.
				ddSystem.bagMgr.AddPlayer (owner.NetId, this);
				InitSoul ();
			} else {
				StartCoroutine (WaitOwnerInit());
			}
		}
		
		/// <summary>
		/// Reparenting waits until the Photon view reports isActived, and runs only once because of
		/// isSetupParent.
		/// </summary>
		private void Update(){
			//对象刚创建出来时是没有父节点的，同步激活后才设置父节点
			if (!isSetupParent && photonView.isActived && ddSystem != null) {
				isSetupParent = true;
				transform.parent = ddSystem.bagMgr.transform;
			}
		}

		private bool isHadInitSoul = false;
		/// <summary>
		/// Money and soul are stored as ObscuredInt; m_money and m_soul wrap them as plain ints.
		/// </summary>
		ObscuredInt m_money_secret;
		ObscuredInt m_soul_secret;
		private int m_money{
			get{ return m_money_secret;}
			set{ m_money_secret = value;}
		}
		private int m_soul{
			get{ return m_soul_secret;}
			set{ m_soul_secret = value;}
		}
		/// <summary>
		/// 初始化魂
		/// </summary>
		public void InitSoul(){
			//这里只初始化一次魂的数量
			if (isHadInitSoul)
				return;
			// Set before the coroutine starts, so a second call from Start or WaitOwnerInit does
			// nothing.
			isHadInitSoul = true;
			//设置包内魂计数
			StartCoroutine (InitSoulTimer());
		}
		private IEnumerator InitSoulTimer(){
			// Waits until the record manager for the owner's UserUniqueID exists, then waits one
			// more frame before reading SoulNum.
			while (ddSystem.gameDataMgr.GetRecordMgr(owner.UserUniqueID) == null) {
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForEndOfFrame ();
			// Local multiplayer reads the record by PlayerIndex from recordMgr_list instead of by
			// user id. Either way the stored soul is added to m_soul through AddSoul, not assigned
			// to it.
			if (GameSettingMgr.singleton.gameType != GameType.LocalMutilPlayer) {
				AddSoul (ddSystem.gameDataMgr.GetRecordMgr(owner.UserUniqueID).geniusMgr.SoulNum);
			} else {
				AddSoul (ddSystem.gameDataMgr.recordMgr_list [owner.PlayerIndex].geniusMgr.SoulNum);
			}
		}

		private IEnumerator WaitOwnerInit(){
			// Repeats Start's lookup at the end of each frame until the hero's view is found. It
			// then performs the same registration and soul load and leaves the loop.
			while (true) {
				EntityToken 	attachToken = new EntityToken (photonView.instantiationData);
				PhotonView 		hero_obj = PhotonView.Find (attachToken.sync_view_id);
				if (hero_obj != null) {
					owner = hero_obj.GetComponent<Hero> ();
					ddSystem.bagMgr.AddPlayer (owner.NetId, this);
					InitSoul ();
					break;
				}
				yield return new WaitForEndOfFrame ();
			}
		}
		[PunRPC]
		protected void RpcUpdateSoul(int soul){
			// Receives the already clamped total sent by AddSoul and overwrites m_soul on every
			// client, including the sender.
			m_soul = soul;
			//这里同步会客户端上魂的显示刷新
			UpdateSoul (m_soul);
		}

		[PunRPC]
		protected void RpcAddMoney(int add_value, int money_value, bool isOnwerUpdateUI){
			// When owner.IsOwner is true and isOnwerUpdateUI is false, the money UI refresh is
			// skipped.
			if (!owner.IsOwner||isOnwerUpdateUI) {//房主单机视角客户端已经计算过了就不用了
				UpdateMoney (money_value);
			}
			// The view's owner already holds the new total from AddMoneyOnServer; other clients
			// copy it here.
			if (!photonView.isMine) {
				m_money = money_value;
			}

			if (add_value <= 0) {//如果为非正值，弹出数值提示
				GameObject 	moneyvalue_obj;
				// The popup is created only for zero or negative changes, and it is given the
				// owner's direction and transform.
				moneyvalue_obj = UIMgr.Instance.moneyValueMgr.GetMoneyValue ();
				moneyvalue_obj.GetComponentInChildren<MoneyValue> ().Init (add_value, owner.getDir(),owner.transform);//注意要把持有者的transform传过去
			}
		}
		public void AddMoneyOnServer(int add_value, bool isOwnerUpdateUI = true){
			// Only the view's owner changes the total. It clamps to 0 through 999 and broadcasts
			// both the change and the total; for example 990 plus 20 is stored and sent as 999
			// with add_value 20.
			if (photonView.isMine) {
				m_money += add_value;
				if (m_money <= 0)
					m_money = 0;
				if (m_money > 999)
					m_money = 999;
				photonView.RPC ("RpcAddMoney", PhotonTargets.All, add_value, m_money,isOwnerUpdateUI);
			}
		}

		public void AddMoneyOnClient(int add_value){
			// Updates the UI only; m_money itself is not changed here.
			if (owner != null) {
				UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).AddMoney (add_value, GetMoney ());
			}
		}

		public void UpdateMoney(){
			// Refreshes the UI from the stored total; the overload below shows whatever value it
			// is given.
			if (owner != null && UIMgr.Instance.gameUI != null)
				UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).UpdateMoney (m_money);
		}
		public void UpdateMoney(int money){
			if (owner != null && UIMgr.Instance.gameUI != null)
				UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).UpdateMoney (money);
		}
		public int GetMoney(){
			return m_money;
		}
		
		/// <summary>
		/// 加基因碎片魂
		/// </summary>
		/// <param name="value">Value.</param>
		public void AddSoul(int value){
			//如果owner不是MyHero，亦需要更新视觉魂，哪怕不存到本地包
			UpdateSoul (m_soul+value);
			// The UI has already shown the unclamped sum on every client that calls this. The
			// owner then clamps to 0 through 1023 and broadcasts the total, so 1000 plus 50 first
			// shows 1050, then 1023 once RpcUpdateSoul arrives.
			if (photonView.isMine) {
				m_soul += value;
				if (m_soul <= 0)
					m_soul = 0;
				if (m_soul > 1023)
					m_soul = 1023;
				photonView.RPC("RpcUpdateSoul",PhotonTargets.All, m_soul);
			}		
		}
		private void UpdateSoul(int soul){
			// Does nothing until an owner and the game UI exist.
			if (owner != null && UIMgr.Instance.gameUI != null)
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateSoul(soul);
		}
		public int GetSoul(){
			return m_soul;
		}
		
		/// <summary>
		/// 得到道具列表当前索引的道具
		/// </summary>
		/// <returns>The current item.</returns>
		public Item GetCurrentItem(){
			// Returns null only for an empty list; otherwise the entry at the normalized index,
			// which may be a destroyed object.
			if (item_list.Count <= 0)
				return null;
			return item_list[CurIndex];
		}
		
		/// <summary>
		/// 使用当前索引的道具
		/// </summary>
		public int UseItem(int seed){
			// Uses the current item and returns the net id of the instance actually used, or -1.
			// For a stacked kind the count drops by one. At zero, the list entry itself is used
			// and removed. Otherwise the oldest unused child with that name is used and the list
			// entry stays. For example, three potions go to a count of 2 and the first unused
			// potion child is consumed.
			int 	use_net_id = -1;//使用后返回使用了的net id
			if (item_list.Count <= 0)
				return use_net_id;
			Item item = GetCurrentItem ();
			if(item != null){
				if ((item is Supply) || (item is Props) || (item is Potion)) {//叠加计数道具不能直接删，因为除了使用，还可能因为重叠计数问题保留剩余的叠加计数用于总计数，getCurrentItem返回的道具，不一定是背包里的用于计数的道具对象
					if (item_stack.ContainsKey (item.itemName)) {
						if (--item_stack [item.itemName] <= 0) {
							item.UseItem (seed);
							item_stack.Remove (item.itemName);//叠加计数为0的清楚叠加信息
							item_list.Remove (item);
							// After removing the last entry the selection goes back to the start.
							if (CurIndex == item_list.Count)
								CurIndex = 0;
						} else {
							item = getItemInBagByName (item.itemName);
							if (item != null)
								item.UseItem (seed);
						}
					} else {
						// A stackable kind with no count entry is used from the bag's children
						// without changing item_list.
						item = getItemInBagByName (item.itemName);
						if (item != null)
							item.UseItem (seed);
					}
				} else {//不可叠加计数道具，装备，场景道具，主动道具
					// Equipment, scene and active non-stacked items are used and removed from the
					// list outright.
					item.UseItem (seed);
					item_list.Remove (item);
					if (CurIndex == item_list.Count)
						CurIndex = 0;
				}				
				if (owner != null) {
					if (UIMgr.Instance.gameUI.GetCharacterStatus (owner.name)) {						
						UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).UpdateBagItem (GetShowItemList (), item_stack);
						// Shows the intro of whatever is now current. Unity's implicit bool check
						// skips a destroyed entry.
						if (item_list.Count != 0 && item_list[CurIndex]) {
							UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).ShowItemIntro (item_list [CurIndex].GetItemName (), item_list [CurIndex].GetIntro ());
						}
						UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).ResetItemInspector ();//重置显示效果
					}
					if (owner != null && owner.IsOwner) {
						// The achievement is counted once per use, only when owner.IsOwner is
						// true.
						if (item is Potion) {//当使用任意药品后，在数值上触发药品成就
							ddSystem.achievementMgr.SaveAchievementDataInPrefs (AchievementType.Potion_Addict, 1);
						}
					}
				}

				// item may be a bag child rather than the list entry, so its NetId is the id the
				// other clients will look up.
				if (item != null)
					use_net_id = item.NetId;
			}else{
				// The current entry is null. It is removed, and the first name with a positive
				// count but no entry in item_list gets its newest unused child inserted at the
				// current index.
				item_list.Remove (item);
				bool isCurIndexRight = true;
				foreach (string stack_key in item_stack.Keys) {
					//如果背包中没有该道具，则替换进去，所有道具在背包中的索引原本都是唯一的
					bool isHasInItemList = false;
					if(item_stack [stack_key] <= 0)//跳过叠加数为0的道具
						continue;
					for (int i = 0; i < item_list.Count; i++) {
						if (item_list [i] == null)
							continue;
						if (item_list [i].name.Equals (stack_key)) {
							isHasInItemList = true;
						}
					}
					if (!isHasInItemList) {		
						isCurIndexRight = false;
						item = getItemInBagByNameReverse (stack_key);
						item_list.Insert (CurIndex, item);
						break;
					}
				}
				// The index is wrapped only if nothing was inserted, because an insert already
				// fills the current slot.
				if (isCurIndexRight && CurIndex == item_list.Count)
					CurIndex = 0;
				if (owner != null && UIMgr.Instance.gameUI.GetCharacterStatus (owner.name)) {

					UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
					if(item_list.Count != 0 && item_list[CurIndex]){
						UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ShowItemIntro(item_list[CurIndex].GetItemName(), item_list[CurIndex].GetIntro());
					}
					UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ResetItemInspector();//重置显示效果
				}
				Debug.LogError ("use error");
			}
			return use_net_id;
		}

		/// <summary>
		/// 根据网络ID使用道具，同步其他玩家的背包
		/// </summary>
		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		public void UseItem(int use_net_id,int seed){
			// Replays a use that another client reported, by the item's PhotonView id. The same
			// count rules run on that exact instance, and the non-owner UI gets the whole list. An
			// id of -1, or an unknown id, is ignored.
			if (use_net_id == -1)
				return;
			PhotonView 	item_view = PhotonView.Find (use_net_id);
			if (item_view == null)
				return;
			Item item = item_view.GetComponent<Item> ();
			if(item != null){
				if ((item is Supply) || (item is Props) || (item is Potion)) {//叠加计数道具不能直接删，因为除了使用，还可能因为重叠计数问题保留剩余的叠加计数用于总计数
					if (item_stack.ContainsKey (item.itemName)) {
						// When the count reaches zero, the instance named by the id is both used
						// and removed from the list.
						if (--item_stack [item.itemName] <= 0) {
							item.UseItem (seed);
							item_stack.Remove (item.itemName);//叠加计数为0的清楚叠加信息
							item_list.Remove (item);
						} else {
							item.UseItem (seed);
						}
					} else {
						item.UseItem (seed);
					}
				} else {//不可叠加计数道具，装备，场景道具，主动道具
					item.UseItem (seed);
					item_list.Remove (item);
				}				
			}else{
				item_list.Remove (item);
			}
			// The whole list is passed, not the five-slot carousel, because this refreshes another
			// player's bag display.
			UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).UpdateBagItem_Other(item_list, item_stack);
		}

		/// <summary>
		/// 丢弃当前背包索引的道具
		/// </summary>
		public int DiscardItem(){
			// Drops the current item on the ground and returns the dropped instance's net id, or
			// -1 for an empty or null list. Counting follows UseItem: with copies left, the oldest
			// unused child of that name is dropped and the list entry stays.
			int 	discard_net_id = -1;//丢弃后返回丢弃了的net id
			if (item_list == null)
				return discard_net_id;
			if (item_list.Count <= 0)
				return discard_net_id;
			Item item = GetCurrentItem ();
			if(item != null){
				if ((item is Supply) || (item is Props) || (item is Potion)) {//叠加计数道具不能直接删，因为除了使用，还可能因为重叠计数问题保留剩余的叠加计数用于总计数，getCurrentItem返回的道具，不一定是背包里的用于计数的道具对象
					if (item_stack.ContainsKey (item.itemName)) {
						if (--item_stack [item.itemName] <= 0) {
							item_stack.Remove (item.itemName);//叠加计数为0的清楚叠加信息
							item_list.Remove (item);//这里直接移除，不然背包里的另一个也会丢，就和相当于全部丢了，因为这里的item不准确
							if (CurIndex == item_list.Count)
								CurIndex = 0;
						} else {
							item = getItemInBagByName (item.itemName);
						}
					}
				} else {//不可叠加计数道具，装备，场景道具，主动道具
					item_list.Remove (item);
					if (CurIndex == item_list.Count)
						CurIndex = 0;
				}				
				// The chosen instance is marked discarded, then DropItem puts it on the stage item
				// layer and restores its ground state.
				item.Discard();
				DropItem(item, false);
				
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
				//如果当前没有丢完，试图获取下一个物品的显示名称简介
				if(CurIndex < item_list.Count){
					UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ShowItemIntro(item_list[CurIndex].GetItemName(), item_list[CurIndex].GetIntro());
				}
				
				// This may be the id of a child instance rather than the list entry, matching what
				// UseItem returns.
				discard_net_id = item.NetId;
			}else{
				// A null current entry is removed and the UI refreshed, and -1 is returned.
				item_list.Remove (item);
				if (CurIndex == item_list.Count)
					CurIndex = 0;
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
				if(item_list.Count != 0)
					UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ShowItemIntro(item_list[CurIndex].GetItemName(), item_list[CurIndex].GetIntro());
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ResetItemInspector();//重置显示效果
			}
			return discard_net_id;
		}
		/// <summary>
		/// 丢弃背包索引的道具，丢弃的道具是根据网络ID传来的
		/// </summary>
		public void DiscardItem(int use_net_id){
			// Replays a discard reported by the net id. For a stacked kind with copies left, only
			// the count drops and the instance is still dropped.
			if (use_net_id == -1)
				return;
			PhotonView 	item_view = PhotonView.Find (use_net_id);
			if (item_view == null)
				return;
			Item item = item_view.GetComponent<Item> ();
			if(item != null){
				if ((item is Supply) || (item is Props) || (item is Potion)) {//叠加计数道具不能直接删，因为除了使用，还可能因为重叠计数问题保留剩余的叠加计数用于总计数,这里同理，itme不一定是背包中的准确对象
					if (item_stack.ContainsKey (item.itemName)) {
						if (--item_stack [item.itemName] <= 0) {
							item_stack.Remove (item.itemName);//叠加计数为0的清楚叠加信息
							item_list.Remove (item);
						}
					} else {
						// A stackable kind with no count entry is removed from the list directly.
						item_list.Remove (item);
					}
				} else {//不可叠加计数道具，装备，场景道具，主动道具
					item_list.Remove (item);
				}				
				item.Discard();
				DropItem(item, false);
			}else{
				item_list.Remove (item);
				if (CurIndex == item_list.Count)
					CurIndex = 0;
			}
			UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem_Other(item_list, item_stack);
		}
		
		/// <summary>
		/// 包满了
		/// </summary>
		public bool IsFull(){
			// Counts list entries, so stacks are not expanded against bag_size.
			return item_list.Count >= bag_size ? true : false;
		}
		
		public bool IsItemFull(Item item, int delta_num){
			// If an unused child with that name exists and has a count, the check is whether count
			// plus delta_num exceeds 9: 8 plus 1 fits, 8 plus 2 is full. Otherwise the answer is
			// whether the bag is full.
			if (isHasItemInBagByName (item.itemName)) {//只有存在于包中的道具是叠加有限数量的
				if (item_stack.ContainsKey (item.itemName)) {
					if(((int)item_stack[item.itemName] + delta_num) > 9){
						return true;
					}else{
						return false;
					}
				}else if (IsFull ()) {
					return true;
				}else
					return false;
			}else if (IsFull ()) {
				return true;
			}else
				return false;
		}
		/// <summary>
		/// 切换下一个道具
		/// </summary>
		public void NextItem(){
			// With more than two entries, the UI's NextBagItem decides, and the index advances
			// only if it returns true. With one or two entries the index advances directly; two
			// entries at index 1 go to 0.
			if (item_list.Count == 0)
				return;
			bool isGetIndex = false;
			if (item_list.Count > 2) {
				isGetIndex = UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).NextBagItem(GetShowItemList(), item_stack);//只有页面逻辑成功了，物品的bag切换逻辑才能成功
				if (isGetIndex)
					CurIndex = (CurIndex+1)%item_list.Count;
			}else{
				CurIndex = (CurIndex+1)%item_list.Count;
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
				isGetIndex = true;
			}
			if (isGetIndex){
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ShowItemIntro(item_list[CurIndex].GetItemName(), item_list[CurIndex].GetIntro());
			}
		}
		
		public void PreItem(){
			// Mirrors NextItem with PreBagItem, and also returns early when there is no owner.
			if (owner == null)
				return;
			if (item_list.Count == 0)
				return;
			bool isGetIndex = false;
			if (item_list.Count > 2) {
				isGetIndex = UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).PreBagItem(GetShowItemList(), item_stack);
				if (isGetIndex)
					CurIndex = PreIndex;
			}else{
				CurIndex = PreIndex;
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
				isGetIndex = true;
			}		
			if (isGetIndex && item_list[CurIndex] != null){
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ShowItemIntro(item_list[CurIndex].GetItemName(), item_list[CurIndex].GetIntro());
			}
		}

		private int PreIndex{
			// Steps back one with wrap-around: index 0 on 4 entries gives 3, and index 2 gives 1.
			get{ 
				int PreIndex = CurIndex;
				if (CurIndex == 0)
					PreIndex = item_list.Count-1;
				else
					PreIndex = (CurIndex-1)%item_list.Count;
				return PreIndex;
			}
		}
		
		private List<Item> GetShowItemList(){
			// Always returns five slots: two before the current item, the current item, and two
			// after, all wrapping. On 5 entries at index 1 that is 4, 0, 1, 2, 3. With 3 entries
			// the neighbours repeat: index 0 gives 1, 2, 0, 1, 2.
			List<Item> show_item_list = new List<Item>();
			if (item_list.Count >= 3) {
				//往前两个
				int pre_index = 0;
				int pre_pre_index = 0;
				if (CurIndex == 0) {
					pre_index = item_list.Count - 1;
					pre_pre_index = item_list.Count - 2;
				} else if (CurIndex == 1) {
					pre_index = 0;
					pre_pre_index = item_list.Count - 1;
				} else {
					pre_index = (CurIndex - 1);
					pre_pre_index = (CurIndex - 2);
				}
				int next_index = (CurIndex + 1) % item_list.Count;
				int next_next_index = (CurIndex + 2) % item_list.Count;
				show_item_list.Add (item_list [pre_pre_index]);
				show_item_list.Add (item_list [pre_index]);
				show_item_list.Add (item_list [CurIndex]);
				show_item_list.Add (item_list [next_index]);
				show_item_list.Add (item_list [next_next_index]);
			} else {//小于要求个数的，都要补到足够的显示key
				// Below three entries, nulls pad the result so the current item stays in the
				// middle slot: two entries give null, null, cur, next, null; one gives null, null,
				// cur, null, null; none gives five nulls.
				show_item_list.Add(null);
				show_item_list.Add(null);
				if (item_list.Count == 2) {
					int next_index = (CurIndex + 1) % item_list.Count;
					show_item_list.Add (item_list [CurIndex]);
					show_item_list.Add (item_list [next_index]);
				} else if (item_list.Count == 1) {
					show_item_list.Add (item_list [CurIndex]);
					show_item_list.Add(null);
				}else{
					show_item_list.Add(null);
					show_item_list.Add(null);
				}
				show_item_list.Add(null);
			}
			return show_item_list;
		}
		
		/// <summary>
		/// 把道具加入背包
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="isSetToCur">If set to <c>true</c> is_set_to_cur.</param>
		private bool AddItem(Item item, bool isSetToCur){//为true时，加入到了当前位置
			// Drops null entries first. The reverse loop keeps RemoveAt from shifting entries not
			// yet checked.
			for(int i=item_list.Count-1; i>=0; i--){
				if(item_list[i] == null){
					item_list.RemoveAt(i);
				}
			}
			if(CurIndex >= item_list.Count){
				CurIndex = 0;
			}
			// Fullness is judged on list entries. When full, the item is not parented and false is
			// returned, so the caller drops it.
			if (item_list.Count >= bag_size) {
				//包满了，无法拾取
				if(owner.IsOwner)
					owner.Talking(ddSystem.bagMgr.bagFullDialog[GameSettingMgr.singleton.language], true);
				return false;
			} else {
				// With isSetToCur, one existing entry of the same name (the last one) is removed.
				// The new item is then inserted at the current index, pushing the old current item
				// right, so the new item becomes the selection.
				if (isSetToCur) {
					if(IsInItemList(item)){//在item_list中的时候，才需要重新设定CurIndex
						for(int i=item_list.Count-1; i>=0; i--){//去除原本背包中重叠的道具
							if(item_list[i].itemName == item.itemName){
								item_list.RemoveAt(i);
								break;
							}
						}
					}
					// Removing the same-name entry can leave the index past the end.
					if(CurIndex >= item_list.Count){//容错处理，保证index不超过bag中的索引
						CurIndex = 0;
					}
					if(item_list.Count == 0){
						CurIndex = 0;
						item_list.Add(item);
					}else{
						item_list.Insert(CurIndex, item);
					}
				} else if (!IsInItemList (item))//如果已在列表，不重复加入
					item_list.Add (item);			
				// Parented at the bag origin; PickupItem later spreads children along x by sibling
				// index.
				item.transform.parent = transform;
				item.transform.localPosition = Vector3.zero;
				// The owner's UI gets the carousel and the intro; any other client gets the full
				// list through UpdateBagItem_Other.
				if(owner.IsOwner){
					UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
					if(item_list.Count != 0){
						//显示一下游戏文本
						UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).ShowItemIntro(item_list[CurIndex].GetItemName(), item_list[CurIndex].GetIntro());
					}
				}else
					UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem_Other(item_list, item_stack);
			} 
			return true;
		}

		public void UpdateBagUI(){
			// Refreshes bag, soul and money together, only when owner.IsOwner is true.
			if(owner.IsOwner){
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateSoul(GetSoul());
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateMoney(GetMoney());
			}	
		}

		/// <summary>
		/// 由输入物品名，试图删除背包内对应名称的物品，这个不一定当前索引的物品，由外部决定
		/// </summary>
		public void DeleteItem(string item_name){				
			// Targets the oldest unused child with that name, which may differ from the current
			// item. It returns without changes if none exists.
			Item item = getItemInBagByName(item_name);
			if (item == null)
				return;
			Item cur_item = GetCurrentItem ();
			string cur_name = string.Empty;
			if (cur_item != null)
				cur_name = cur_item.itemName;
			// Supplies, potions and active props are stack-counted here; a stacked item with copies
			// left only loses a count, yet its instance is still destroyed below.
			if(item is Supply || item is Potion || (item is Props && ((Props)item).props_type == Props.PropsType.Active)){
				if (item_stack.ContainsKey (item.itemName)) {
					if (--item_stack [item.itemName] <= 0) {
						item_stack.Remove (item.itemName);//叠加计数为0的清楚叠加信息
						item_list.Remove (item);
						// The index is reset only when the deleted name was the current one and
						// the removed entry was last.
						if (cur_name == item_name && CurIndex == item_list.Count)
							CurIndex = 0;
					}
				}
			}else{
				item_list.Remove (item);
				if (cur_name == item_name && CurIndex == item_list.Count)
					CurIndex = 0;
			}
			// The found instance is destroyed in every branch, after the list and counts are
			// updated.
			item.DestorySelf ();
			if (owner.IsOwner) {
				UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).UpdateBagItem (GetShowItemList (), item_stack);
				if (CurIndex < item_list.Count) {
					UIMgr.Instance.gameUI.GetCharacterStatus (owner.name).ShowItemIntro (item_list [CurIndex].GetItemName (), item_list [CurIndex].GetIntro ());
				}
			}
		}

		/// <summary>
		/// 当关卡改变时调用，把旧关卡道具层的道具移到当前关卡
		/// </summary>
		public void propsToNextStage(GameStage oldStage){
			// Children are copied to a list first, because reparenting while iterating a Transform
			// changes the set being iterated.
			List<Transform> list = new List<Transform> ();
			foreach (Transform t in oldStage.props_layer) {
				list.Add (t);
			}
			foreach (Transform t in list) {
				t.parent = ddSystem.stageCtrl.cur_stage.props_layer;
				// Every moved prop is placed at the owner's local position in the new stage.
				t.localPosition = owner.transform.localPosition;
			}	
		}

		/// <summary>
		/// 属性加成
		/// </summary>
		public int getValueForAttrType(Equipment.EquipAttributeType attrType){
			// Sums value times category count over common passive props of the given type. A prop
			// with value 5 and a stack of 3 adds 15. Each common prop must have a common_stack
			// entry, which PickupItem adds together with it.
			int value = 0;
			foreach (Props props in passive_props) {
				if(props != null && props.passive_type == Props.PassiveType.Common){
					PropsCommon 	p = props.GetComponent<PropsCommon> ();
					if (attrType == p.attr.type) {
						value += p.attr.value * common_stack [props.common_category];	
					}	
				}
			}
			return value;
		}
		
		/// <summary>
		/// 这个道具是英雄自己拾取的
		/// </summary>
		public void PickupItem(Item item, bool isSetToCur = true){
			// A null item or a bag without an owner is ignored. Otherwise the item goes through
			// the branch for its kind, and each early return leaves it dropped or destroyed. Only
			// accepted items reach the positioning code at the end.
			if (item == null)
				return;
			if (owner == null)
				return;
			if (item is Props) {
				Props props = (Props)item;
				//灵魂宝石比较特殊，不受任务限制
				if(props.props_type == Props.PropsType.Passive&&props.passive_type == Props.PassiveType.Treasure&&props.treasure_category == Props.TreasureCategory.SoulsGem){
					Debug.LogWarning("Pickup SoulsGem on DinosaurMaster");
				}else{
					// Under this task the only passive prop kept is the BigEgg treasure; other
					// passives are dropped. Active props are not affected.
					if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DinosaurMaster)){
						if(props.props_type == Props.PropsType.Passive&&props.passive_type == Props.PassiveType.Treasure&&props.treasure_category == Props.TreasureCategory.BigEgg){
							Debug.LogWarning("Pickup BigEgg on DinosaurMaster");
						}else if(props.props_type == Props.PropsType.Passive){
							//恐龙大师丢弃大蛋以外的被动道具
							DropItem(props,false);	
							return;
						}
					}
					// Under this task, passive props are kept only if they are elves whose
					// elf_category name contains "Elf".
					if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ElfsKing)){
						if(props.props_type == Props.PropsType.Passive&&props.passive_type == Props.PassiveType.Elf&& props.elf_category.ToString().Contains("Elf")){
							Debug.LogWarning("Pickup Elf on ElfsKing");
						}else if(props.props_type == Props.PropsType.Passive){
							//精灵王丢弃精灵以外的被动道具
							DropItem(props,false);	
							return;
						}
					}
				}
				//增加计数逻辑，只有主动道具才有叠加机制
				if (props.props_type == Props.PropsType.Active) {
					// Active props stack by name. If a count survives with no entry in the list,
					// the newest unused child is put back, or the count is zeroed when none
					// exists.
					if (item_stack.ContainsKey (props.itemName)) {
						if(item_stack [props.itemName] > 0 && !IsInItemList(props)){//数据没清理完，导致不为0，而且不在背包中，主动清理下角色死后遗留下的数据
							Item temp_item_in_bag = getItemInBagByNameReverse (props.itemName);
							if(temp_item_in_bag != null){
								item_list.Add (temp_item_in_bag);
							}else{
								item_stack [props.itemName] = 0;//否则根本没找到（道具并不在背包里时的情况），清理记录
							}
						}
						// The KnivesParty task raises the dagger cap from 9 to 99.
						int prop_item_stack_max_num = item_stack_max_num;
						if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.KnivesParty)&&props.active_category == Props.ActiveCategory.Dagger){
							prop_item_stack_max_num = 99;
						}
						if (item_stack [props.itemName] >= prop_item_stack_max_num) {							
							DropItem(props, false);//道具应该静置不动
							if (owner.IsOwner) {
								string temp = string.Format(ddSystem.bagMgr.commonPropFullDialog[GameSettingMgr.singleton.language], props.GetPluralItemName());
								owner.Talking(temp, true);
							}
							return;
						} else {
							// The count grows, and the newest same-name child is removed from the
							// list so the new instance can take its place. If the current entry
							// had this name, isSetToCur is forced so the selection stays on the
							// stack. For example, a stack of 2 at the current index becomes 3 and
							// is still current.
							item_stack [props.itemName]++;
							item = getItemInBagByNameReverse (props.itemName);
							if (item != null) {
								if (CurIndex < item_list.Count && item_list [CurIndex].itemName.Equals (item.itemName))//防止溢出，下标必须小于当前列表数量
									isSetToCur = true;
								item_list.Remove (item);//这里名字相同的这些道具的前置保存引用都移除了，加到末尾就直接到下一个了
								item.transform.parent = transform;
								item.transform.localPosition = Vector3.zero;
							}
							AddItem(props, isSetToCur);
							item = props;
						}
					} else {//非重复道具，创建待用数据，否则如果达到上限，则创建失败
						// The first copy gets a count of 1 only if AddItem accepted it; a full bag
						// drops it.
						if (AddItem(props, isSetToCur)) {
							item_stack.Add (props.itemName, 1);
						} else {						
							DropItem(props, false);//道具应该静置不动
							return;
						}
					}
				} else {
					if(props.passive_type == Props.PassiveType.Common){
						// The first copy of a category is kept with its ground collider disabled.
						// Later copies raise the count and are destroyed, up to 10; an eleventh
						// copy is dropped with a dialog.
						if (common_stack.ContainsKey(props.common_category)) {
							if(common_stack [props.common_category] < common_prop_max_num){
								common_stack [props.common_category]++;
								props.DestorySelf ();//释放不需要的道具
							} else {
								DropItem(props, false);	
								string temp = string.Format(ddSystem.bagMgr.commonPropFullDialog[GameSettingMgr.singleton.language], props.GetPluralItemName());
								owner.Talking(temp,true);
								return;//达到上限的道具，不加入道具
							}
						} else {
							common_stack.Add (props.common_category, 1);
							passive_props.Add (props);
							props.transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = false;
						}
						// Runs after any accepted common pickup, including the first.
						owner.PickUpRectfyProper ();
					}else if (props.passive_type == Props.PassiveType.Treasure ) {
						// A treasure already held under the rules of IsHasPassProps is dropped
						// rather than added twice.
						if (IsHasPassProps (props)) {
							DropItem(props, false);
							if (owner.IsOwner) {
								string temp = string.Format(ddSystem.bagMgr.treaturePropHadDialog[GameSettingMgr.singleton.language], props.GetItemName());
								owner.Talking(temp,true);
							}
							return;
						}
						passive_props.Add (props);
						props.transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = false;
					}else if(props.passive_type == Props.PassiveType.Elf){
						if (IsHasPassProps (props)) {
							DropItem(props, false);
							return;
						}
						if (props.itemName.Contains ("Spirit") && owner.IsOwner && !DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ElfsKing)) {
							// Counts Spirit props already held before this one is added, so two
							// held means the achievement comes with the third.
							int temp_Spirit_count = 0;
							for (int i = 0; i < passive_props.Count; i++) {
								if(passive_props[i]!=null &&passive_props[i].itemName.Contains ("Spirit")){
									temp_Spirit_count++;
								}
							}
							if(temp_Spirit_count>=2){
								ddSystem.achievementMgr.GainAchievement (AchievementType.Master_of_spirits);
							}
						}
						passive_props.Add (props);
						props.transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = false;
					}
				}

				// Elves live on the stage props layer instead of under the bag, so they are not
				// positioned at the bag origin.
				if (props.passive_type == Props.PassiveType.Elf) {//精灵是关卡跟随道具
					props.transform.parent = ddSystem.stageCtrl.cur_stage.props_layer;
				} else {
					props.transform.parent = transform;
					props.transform.localPosition = Vector3.zero;
				}
				if (props.props_type == Props.PropsType.Passive) {
					ddSystem.propsMgr.DropPassProp (props.itemName);
				}
			} else if (item is Potion) {
				Potion potion = (Potion)item;
				// Potions follow the same stacking as active props, with the fixed cap of 9 and
				// the same repair of leftover counts.
				if (item_stack.ContainsKey (potion.itemName)) {
					if(item_stack [potion.itemName] > 0 && !IsInItemList(potion)){//数据没清理完，导致不为0，而且不在背包中，主动清理下角色死后遗留下的数据
						Item temp_bag_under_left_item = getItemInBagByNameReverse (potion.itemName);
						if(temp_bag_under_left_item != null){
							item_list.Add (temp_bag_under_left_item);
						}else{
							item_stack [potion.itemName] = 0;//否则根本没找到（道具并不在背包里时的情况），清理记录
						}
					}
					if (item_stack [potion.itemName] >= item_stack_max_num) {
						DropItem(potion, false);	
						if (owner.IsOwner) {
							string temp = string.Format(ddSystem.bagMgr.commonPropFullDialog[GameSettingMgr.singleton.language], potion.GetPluralItemName());
							owner.Talking(temp,true);
						}
						return;
					} else {
						item_stack [potion.itemName]++;
						item = getItemInBagByNameReverse (potion.itemName);
						if (item != null) {
							if (CurIndex < item_list.Count && item_list [CurIndex].itemName.Equals (item.itemName))
								isSetToCur = true;
							item_list.Remove (item);//这里名字相同的这些道具的前置保存引用都移除了，加到末尾就直接到下一个了
							item.transform.parent = transform;
							item.transform.localPosition = Vector3.zero;
						}
						AddItem(potion, isSetToCur);
						item = potion;
					}
				} else {//非重复道具，创建待用数据
					if (AddItem(potion, isSetToCur)) {
						item_stack.Add (potion.itemName, 1);
					} else {						
						DropItem(potion, false);
						return;
					}
				}
			} else if (item is Equipment) {
				//为了任务逻辑简便，不考虑多装备的任务
				Equipment equip = (Equipment)item;
				// The FamilyEquipment rule applies only once the owner has both a weapon and
				// armor. The first item of the task's type is accepted and sets isEquip; later
				// ones of that type are dropped.
				if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.FamilyEquipment)&& owner.Weapon != null && owner.Armor != null ){
					if(DailyTaskMgr.Instance.equip_type == equip.type ){
						if(DailyTaskMgr.Instance.isEquip){
							DropItem(equip, false);
							return;
						}else{
							DailyTaskMgr.Instance.isEquip = true;
						}
					}
				}
				if (equip.type == Equipment.EquipType.WEAPON) {
					// Under SuperBomber every weapon is dropped. Under WeaponMaster a new weapon
					// is dropped while one is already held.
					if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber)){
						DropItem(item, false);//道具应该静置不动
						return;//超级炸弹人丢弃武器
					}
					if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.WeaponMaster)&& owner.Weapon != null){
						DropItem(item, false);//道具应该静置不动
						return;//武器大师丢弃武器
					}
					//掉落当前武器
					try{
						// The old weapon goes back to the ground before ChangeWeapon. An exception
						// there is logged so the swap still happens.
						if (owner.Weapon != null) {
							DropItem(owner.Weapon, false);//道具应该静置不动
						}	
					}catch(Exception e){
						Debug.LogError(e.Message);
					}
					owner.ChangeWeapon (equip);
					equip.transform.parent = transform;
					equip.transform.localPosition = Vector3.zero;
				} else {
					// Armor always replaces the current armor, which is dropped first.
					if (owner.Armor != null) {//掉落当前护甲
						DropItem(owner.Armor, false);//道具应该静置不动
					}
					owner.ChangeArmor (equip);
					equip.transform.parent = transform;
					equip.transform.localPosition = Vector3.zero;
				}	
			} else if(item is Supply){
				//吸血者任务
				if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair)){
					DropItem(item, false);//道具应该静置不动
					return;
				}

				Supply supply = (Supply)item;
				if (item_stack.ContainsKey (supply.itemName)) {
					if(item_stack [supply.itemName] > 0 && !IsInItemList(supply)){//数据没清理完，导致不为0，而且不在背包中，主动清理下角色死后遗留下的数据
						Item temp_bag_under_left_item = getItemInBagByNameReverse (supply.itemName);
						if(temp_bag_under_left_item != null){
							item_list.Add (temp_bag_under_left_item);
						}else{
							item_stack [supply.itemName] = 0;//否则根本没找到（道具并不在背包里时的情况），清理记录
						}
					}
					int prop_item_stack_max_num = item_stack_max_num;
					if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Foison)){
						prop_item_stack_max_num = 99;
					}
					if (item_stack [supply.itemName] >= prop_item_stack_max_num) {
						DropItem(supply, false);	
						if (owner.IsOwner) {
							string temp = string.Format(ddSystem.bagMgr.commonPropFullDialog[GameSettingMgr.singleton.language], supply.GetPluralItemName());
							owner.Talking(temp,true);
						}
						return;
					} else {
						item_stack [supply.itemName]++;
						item = getItemInBagByNameReverse (supply.itemName);
						if (item != null) {
							if (CurIndex < item_list.Count && item_list [CurIndex].itemName.Equals (item.itemName))
								isSetToCur = true;
							item_list.Remove (item);//这里名字相同的这些道具的前置保存引用都移除了，加到末尾就直接到下一个了
							item.transform.parent = transform;
							item.transform.localPosition = Vector3.zero;
						}
						AddItem(supply, isSetToCur);
						item = supply;
					}
				} else {//非重复道具，创建待用数据
					if (AddItem(supply, isSetToCur)) {
						item_stack.Add (supply.itemName, 1);
					} else {						
						DropItem(supply, false);
						return;						
					}
				}
			}
			// Non-elf items are laid out by sibling index, for example the child at index 4 sits
			// at (4, 0, 0).
			if (item is Props) {
				Props temp_props = (Props)item;
				if (temp_props.props_type == Props.PropsType.Passive && temp_props.passive_type == Props.PassiveType.Elf) {//精灵是位置跟随道具
				} else {
					item.transform.localPosition = new Vector3 (item.transform.GetSiblingIndex (), 0, 0);
				}
				//拾取道具后，角色的关注点取消
				foreach (Hero theHero in ddSystem.heros) {
					if (theHero != null && theHero.FocusItemOnGround != null && theHero.FocusItemOnGround == item) {
						theHero.FocusItemOnGround = null;
					}
				}
			} else {
				item.transform.localPosition = new Vector3 (item.transform.GetSiblingIndex (), 0, 0);
			}
			// The glow is turned off here; DropItem turns it back on.
			Transform semi_light = item.transform.Find ("item_effect");//拾取后关闭道具特效
			if (semi_light != null) {
				semi_light.gameObject.SetActive (false);
			}
		}
		
		/// <summary>
		/// 是否有同名物品在道具列表中
		/// </summary>
		public bool IsInItemList(Item item){
			// Matches by itemName, not by reference, and skips null entries.
			if (item_list == null)
				return false;
			for (int i = 0; i < item_list.Count; i++) {
				Item temp_item = item_list [i];
				if (temp_item == null)
					continue;
				if(temp_item.itemName.Equals(item.itemName)){
					return true;
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// 拾取前检查，已拥有同名可升级宝物时，直接在原来的道具上升级
		/// </summary>
		public bool PickupCheck(Item item){
			// Returns false when the pickup should stop. For a passive treasure already held as a
			// child, if the ground copy is upgradeable (isHasLevel with drop_num above 1), the
			// held one levels up and the ground copy is destroyed. If it is not upgradeable, true
			// is returned and PickupItem decides.
			if (item == null)
				return false;
			if (item is Props) {
				Props props = (Props)item;
				if (props.props_type == Props.PropsType.Passive && props.passive_type == Props.PassiveType.Treasure) {
					bool isSelf = false;
					for (int i = 0; i < transform.childCount; i++) {
						Item temp_item = transform.GetChild (i).GetComponent<Item> ();
						if (temp_item.itemName.Equals (props.itemName)) {
							if (props.isHasLevel && props.drop_num > 1) {
									isSelf = true;
									ddSystem.propsMgr.DropPassProp (props.itemName, 1);
									temp_item.BroadcastMessage ("LevelUp", SendMessageOptions.DontRequireReceiver);
							}
							break;
						}
					}
					// In PVP, a GhostArmour or BigEgg that is not upgrading an owned copy is
					// raised to its maximum level before pickup.
					if (ddSystem.pvpMgr.getIsPVPMode && !isSelf) {
						//PVP模式下，拾取盔甲可以获得满级属性
						if (props.treasure_category == Props.TreasureCategory.GhostArmour) {
							props.GetComponent<GhostArmour> ().MaxLevelPVP();
						//PVP模式下，拾取蛋可以获得满级属性
						}else if (props.treasure_category == Props.TreasureCategory.BigEgg) {
							props.GetComponent<BigEggProps> ().MaxLevelPVP();
						}
					}
					//如果已经拥有该道具，就销毁地上的道具
					if (isSelf) {
						props.DestorySelf ();
						//停止继续执行
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 是否已拥有同名被动道具
		/// </summary>
		public bool IsHasPassProps(Props props){
			// Returns true when a passive prop of the same name is held. The loop stops early on
			// an upgradeable match, and null entries are skipped, with only the last null seen
			// removed afterwards.
			bool isSelf = false;
			//道具可能为空，此时清理掉
			Props nullProps = null;
			bool hasNullProps = false;
			int temp_BigEgg_count =0;
			foreach (Props temp_props in passive_props) {
				if (temp_props == null) {
					nullProps = temp_props;
					hasNullProps = true;
					continue;
				}
				if (temp_props.itemName.Equals (props.itemName)) {
					if (temp_props.isHasLevel && temp_props.drop_num > 1) {
						isSelf = true;
						break;
					}
					isSelf = true;
					temp_BigEgg_count++;//这里只为大蛋任务使用
				}
			}
			//如果为空道具此时清除
			if (hasNullProps) {
				passive_props.Remove (nullProps);
			}
			//大蛋任务
			if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DinosaurMaster)&&props.props_type == Props.PropsType.Passive && props.passive_type == Props.PassiveType.Treasure && props.treasure_category == Props.TreasureCategory.BigEgg){
				if(temp_BigEgg_count>5){
					isSelf = true;
				}else{
					isSelf = false;
				}
			}
			return isSelf;
		}

		/// <summary>
		/// 背包中是否有对应名称且未使用的道具
		/// </summary>
		public bool isHasItemInBagByName(string item_name){
			// Scans the bag's children rather than item_list, and ignores used items.
			bool isHas = false;
			for (int i = 0; i < transform.childCount; i++) {
				Item temp_item = transform.GetChild (i).GetComponent<Item> ();
				if(!temp_item.IsUsed && temp_item.itemName.Equals(item_name)){
					isHas = true;
					break;
				}
			}
			return isHas;
		}

		public void CleanUsingPotionByType(Potion.PotionType type){
			// GetComponentsInChildren searches the whole hierarchy but returns only active objects
			// by default.
			foreach(Potion potion in transform.GetComponentsInChildren<Potion>())
			{ 
				if(potion.type == type && potion.IsUsing){
					potion.StopPotionEffect();
				}
			}
		}

		public void ReTriggerUsingPotion(){
			foreach(Potion potion in transform.GetComponentsInChildren<Potion>())
			{ 
				if(potion.IsUsing){
					potion.ReTakeEffect();
				}
			}
		}

		/// <summary>
		/// 把被动道具及场景上相关对象的持有者设为空
		/// </summary>
		public void ChangePassPropsOwnerToNull(){
			// CloakOfShadows keeps its owner but hides every phantom on the stage's other layer;
			// every other passive prop loses its owner. SendMessage uses DontRequireReceiver, so
			// objects without the handler are skipped.
			for(int i =0;i< passive_props.Count;i++){
				Props props = passive_props[i];
				if(props!=null){
					//幻影斗篷特殊处理，隐藏幻影
					if (props.passive_type == Props.PassiveType.Treasure && props.treasure_category == Props.TreasureCategory.CloakOfShadows) {
						foreach (Transform l in ddSystem.stageCtrl.cur_stage.other_layer) {
							if (l.name.Contains ("character_phantom")) {
								l.gameObject.SetActive (false);
							}
						}
					} else {
						props.owner = null;
					}
				}
			}
			foreach (Transform l in ddSystem.stageCtrl.cur_stage.hero_layer) {
				l.SendMessage ("ChangeOwnerToNull", SendMessageOptions.DontRequireReceiver);
			}
			foreach (Transform l in ddSystem.stageCtrl.cur_stage.props_layer) {
				l.SendMessage ("ChangeOwnerToNull", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		/// <summary>
		/// 把被动道具及场景上相关对象的持有者还原为背包的持有者
		/// </summary>
		public void ChangePassPropsOwnerToBagOwner(){
			// Reverses ChangePassPropsOwnerToNull: the phantoms are shown again and the bag's
			// owner is restored on the props.
			for(int i =0;i< passive_props.Count;i++){
				Props props = passive_props[i];
				if(props!=null){
					//幻影斗篷特殊处理，显示幻影
					if (props.passive_type == Props.PassiveType.Treasure && props.treasure_category == Props.TreasureCategory.CloakOfShadows) {
						foreach (Transform l in ddSystem.stageCtrl.cur_stage.other_layer) {
							if (l.name.Contains ("character_phantom")) {
								l.gameObject.SetActive (true);
							}
						}
					} else {
						props.owner = owner;
					}
				}
			}
			foreach (Transform l in ddSystem.stageCtrl.cur_stage.hero_layer) {
				l.SendMessage ("ResetOwner", SendMessageOptions.DontRequireReceiver);
			}
			foreach (Transform l in ddSystem.stageCtrl.cur_stage.props_layer) {
				l.SendMessage ("ResetOwner", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		/// <summary>
		/// 清除整个包的内容
		/// </summary>
		public void CleanBag(bool isClearSoul = true){
			// Destroys every non-equipment item child and resets money, and also soul unless
			// isClearSoul is false. All collections are then cleared and the index reset. The
			// values are set locally, with no RPC.
			if (owner == null)
				return;
			for(int i=0;i<transform.childCount;i++){
				if(!transform.GetChild(i).gameObject.GetComponent<Equipment>()){//装备不销毁
					Item item = transform.GetChild (i).gameObject.GetComponent<Item> ();
					if (item != null) {
						item.DestorySelf ();
					}
				}
			}
			m_money = 0;
			UpdateMoney ();
			if(isClearSoul)
				m_soul = 0;
			UpdateSoul (m_soul);
			passive_props.Clear ();
			common_stack.Clear ();
			item_list.Clear ();
			item_stack.Clear ();
			CurIndex = 0;
			if(owner.IsOwner){
				UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem(GetShowItemList(), item_stack);
			}
		}
		/// <summary>
		/// 副本模式下
		/// </summary>
		public void CleanBagPartyMode(){
			// Unlike CleanBag, money and soul are kept and there is no owner guard. Props of this
			// owner on the stage props layer, such as elves, are sent back to the item layer with
			// pickup timer, glow and collider restored.
			for(int i=0;i<transform.childCount;i++){
				if(!transform.GetChild(i).gameObject.GetComponent<Equipment>()){//装备不销毁
					Item item = transform.GetChild (i).gameObject.GetComponent<Item> ();
					item.DestorySelf ();
				}
			}
			passive_props.Clear ();
			common_stack.Clear ();
			item_list.Clear ();
			item_stack.Clear ();
			//把道具层中属于自己的道具扔回地面
			foreach (Transform p in ddSystem.stageCtrl.cur_stage.props_layer) {
				Props prop = p.GetComponent<Props> ();
				if (null != prop && owner == prop.owner) {                    
					prop.Discard ();
					prop.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
					ItemCollideConfirmPickup temp_down_down = prop.GetComponentInChildren<ItemCollideConfirmPickup>();
					if (temp_down_down != null) {
						temp_down_down.resetTimer ();
					}
					if (prop.transform.Find ("item_effect") != null) {
						prop.transform.Find ("item_effect").gameObject.SetActive (true);
					}
					if (prop.transform.Find ("shadow") != null) {
						prop.transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = true;
					}
					prop.ResetSyncPosUsingLerpTimer = 0.5f;
				}
			}
			//批量关闭道具效果
			foreach (Transform monster in ddSystem.stageCtrl.cur_stage.hero_layer) {
				// Heroes are skipped; only this owner's summoned monsters and GhostArmourBase
				// objects are detached and then destroyed.
				if(monster.GetComponent<Hero> ()){
					continue;
				}
				bool isFind = false;
				if(monster.GetComponent<AI_CharacterSummon_Monster>()){
					AI_CharacterSummon_Monster summon = monster.GetComponent<AI_CharacterSummon_Monster>();
					if(owner.name == summon.master.name){
						summon.ChangeOwnerToNull();
						isFind = true;
					}
				}else if(monster.GetComponent<GhostArmourBase>()){
					GhostArmourBase ga = monster.GetComponent<GhostArmourBase>();
					if(owner.name == ga.owner.name){
						ga.ClearSelfFromSub();
						isFind = true;
					}
				}
				if(isFind){
					StartCoroutine(DestoyBreakableEntityPVP(monster));
				}
			}
			UIMgr.Instance.gameUI.GetCharacterStatus(owner.name).UpdateBagItem_Other(item_list, item_stack);
		}
		IEnumerator DestoyBreakableEntityPVP(Transform t){
			// Plays "die", waits 1.1 seconds, breaks the entity if it can break, and then destroys
			// it after a further 2 seconds.
			t.GetComponent<Animator>().Play("die");
			yield return new WaitForSeconds(1.1f);
			if(t.GetComponent<BreakableEntity>())
				t.GetComponent<BreakableEntity>().Break(1, common_prop_max_num);
			t.GetComponent<Entity>().DestroySelfDelay(2f);
		}

		/// <summary>
		/// 由角色丢弃一个道具
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="isStay">If set to <c>true</c> is_stay.</param>
		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		private void DropItem(Item item, bool isStay = false){
			// Reparents to the stage item layer. Only the master client moves the item with
			// DropEntity.Drop to the owner's position, unless isStay is set. The pickup timer,
			// glow and shadow collider that pickup turned off are then restored.
			item.Discard ();
			item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
			if (isStay) {//道具留在原地
			} else if (PhotonNetwork.isMasterClient) {
				DropEntity drop = item.GetComponent<DropEntity> ();
				drop.Drop (owner.transform.localPosition);
			}			
			ItemCollideConfirmPickup temp_3 = item.GetComponentInChildren<ItemCollideConfirmPickup>();
			if (temp_3 != null) {
				temp_3.resetTimer ();
			}
			if (item.transform.Find ("item_effect") != null) {
				item.transform.Find ("item_effect").gameObject.SetActive (true);
			}
			if (item.transform.Find ("shadow") != null) {
				item.transform.Find ("shadow").GetComponent<BoxCollider2D> ().enabled = true;
			}
		}
		
		public void RemoveProps(Props props){		
			// Only owner.IsOwner broadcasts. Every client then removes the prop from passive_props
			// and destroys it; common_stack is not touched.
			if (owner.IsOwner) {		
				photonView.RPC("RpcRemoveProps", PhotonTargets.All, props.NetId);
			}	
		}
		
		[PunRPC]
		private void RpcRemoveProps(int props_id){
			// An id with no view on this client is ignored.
			PhotonView props_view = PhotonView.Find (props_id);
			if (props_view != null) {
				Props props = props_view.GetComponent<Props> ();
				passive_props.Remove (props);
				props.DestorySelf ();
				return;
			}
		}

		public void DestroyBag(){
		}
		
		/// <summary>
		/// Gets the item in bag by name.
		/// </summary>
		/// <returns>The item in bag by name.</returns>
		/// <param name="name">Name.</param>
		private Item getItemInBagByName(string name){
			// Returns the first unused child with that name in sibling order, which is the oldest;
			// use, discard and delete take from this end.
			Item item = null;
			for (int i = 0; i < transform.childCount; i++) {
				Item temp_item = transform.GetChild (i).GetComponent<Item> ();
				if(!temp_item.IsUsed && temp_item.itemName.Equals(name)){
					item = temp_item;
					break;
				}
			}
			return item;
		}

		//从背包最后一个子节点往前找对应名称且未使用的道具
		private Item getItemInBagByNameReverse(string name){
			// Pickup and list repair take the newest copy from this end, leaving the oldest for
			// getItemInBagByName.
			Item item = null;
			int maxIndex = transform.childCount;
			//最近拾取的道具优先被拿出来
			for (int i = maxIndex-1; i >= 0; i--) {
				Item temp_item = transform.GetChild (i).GetComponent<Item> ();
				if(!temp_item.IsUsed && temp_item.itemName.Equals(name)){
					item = temp_item;
					break;
				}
			}
			return item;
		}

		/// <summary>
		/// 根据道具名得到背包当前的被动道具
		/// </summary>
		private Props GetPassPropsByName(string name){
			foreach(Props p in passive_props){
				if(p.itemName.Equals(name)){
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// 根据宝物种类得到背包中的被动道具
		/// </summary>
		public Item GetTreasureByType(Props.TreasureCategory type){
			// Returns the first non-null passive prop of that treasure category, or null.
			for (int i = 0; i < passive_props.Count; i++) {
				if (passive_props [i] != null && passive_props [i].treasure_category == type) {
					return passive_props [i];
				}
			}
			return null;
		}
		public Item GetElfByType(Props.ElfCategory type){
			for (int i = 0; i < passive_props.Count; i++) {
				if (passive_props [i] != null && passive_props [i].elf_category == type) {
					return passive_props [i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// 在游戏结束界面显示角色拥有的道具信息
		/// </summary>
		public Dictionary<string, int> GetAllItemList(){
			//放置被动道具
			Dictionary<string, int> all_item_list = new Dictionary<string, int> ();
			// Maps each name to a number. Common passives get their category count and other
			// passives get GetLevel(). Stacked items get their count, so three potions show 3 from
			// a single list entry; unstacked items are counted by entry.
			foreach (Props props in passive_props) {
				if (props == null)
					continue;
				if (props.props_type == Props.PropsType.Passive && props.passive_type == Props.PassiveType.Common &&
					common_stack.ContainsKey (props.common_category)) {
					if (all_item_list.ContainsKey (props.itemName)) {
						all_item_list [props.itemName] = common_stack [props.common_category];
					} else {
						all_item_list.Add (props.itemName, common_stack [props.common_category]);
					}
				} else {
					if (all_item_list.ContainsKey (props.itemName)) {
						all_item_list [props.itemName] = props.GetLevel();
					} else {
						all_item_list.Add (props.itemName, props.GetLevel());
					}
				}
			}
			//放入待使用道具
			foreach (Item prop in item_list) {
				if (prop == null)
					continue;
				if (item_stack.ContainsKey (prop.itemName)) {
					if (all_item_list.ContainsKey (prop.itemName)) {
						all_item_list [prop.itemName] = item_stack [prop.itemName];
					} else {
						all_item_list.Add (prop.itemName, item_stack [prop.itemName]);
					}
				} else {
					if (all_item_list.ContainsKey (prop.itemName)) {
						all_item_list [prop.itemName]++;
					} else {
						all_item_list.Add (prop.itemName, 1);
					}
				}
			}
			return all_item_list;
		}
	}
}
