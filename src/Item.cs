/*
 * Runs a networked pickup item on top of Entity and Photon. The master client owns the shared
 * flags (dropping, for sale, start layer, parent id) and pushes each change to every client by
 * RPC. A pickup goes PickUpOnServer, which checks state and charges shop prices, then RpcPickUp on
 * all clients, then PickUpOnLocal, which places the item in the hero's bag through bagMgr.
 * Readiness gates pickup: the owner waits until the other clients report they attached the item,
 * or until a two-second fallback, while non-owners treat the item as ready. Items can also be
 * handed over directly through GetWithoutPickOnServer, which waits for readiness before sending
 * RpcGetWithoutPick.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Solvenex
{
    public class Item :  Entity
    {
        public string index_str;
        public DropConditions m_dropConditions;

        public string itemName;
        public Sprite icon;
        [NonSerialized]
        public Hero owner;
        [NonSerialized]
        public bool isPickup;

        #region item effect
        private GameObject item_effect;

        /// <summary>
        /// Creates the effect lazily on first read: it loads the "item_effect" prefab from
        /// Resources, parents the copy to this item at local z -1, and renames it to the prefab
        /// name so it carries no "(Clone)" suffix.
        /// </summary>
        public GameObject ItemEffect
        {
            get {
                if(item_effect == null)
                {
                    GameObject gobj = Resources.Load<GameObject>("item_effect");

                    item_effect = Instantiate<GameObject>(gobj);
                    item_effect.transform.parent = this.transform;
                    item_effect.transform.localPosition = new Vector3(0, 0, -1);

                    item_effect.name = gobj.name;
                    item_effect.gameObject.SetActive(true);
                }

                return item_effect;
            }
        }

        /// <summary>
        /// Reading ItemEffect first makes sure the effect exists, so calling with no argument
        /// builds the effect and hides it.
        /// </summary>
        public void EnableItemEffect(bool enable = false)
        {
            if(ItemEffect != null)
            {
                item_effect.gameObject.SetActive(enable);
            }

            
        }
        #endregion

        #region read ready
        /// <summary>
        /// Only the owner's value matters; it becomes true once enough clients report in, or after
        /// DelayInitOver, or in ReInit.
        /// </summary>
        bool isReadyForEachClients;

        public bool IsReadyForEachClients_AlwaysTrueOnOthers
        {
            // An inactive view always gives false; on the owner the readiness flag decides; on any
            // other client the item counts as ready.
            get { return (photonView.isActived ? (IsOwner ? isReadyForEachClients : true) : false); }
        }

        /// <summary>
        /// Counts RpcAttachedByOneClient calls received; it is never reset here.
        /// </summary>
        private int ready_clients_number;

        private bool m_isDroping;
        /// <summary>
        /// Any client may set its local value, but only the master client broadcasts it. The RPC
        /// goes to All, so the master also runs RpcSetIsDroping and writes the same value again.
        /// </summary>
        public bool IsDropping
        {
            get
            {
                return m_isDroping;
            }
            set
            {
                m_isDroping = value;
                if (PhotonNetwork.isMasterClient)
                {
                    this.photonView.RPC("RpcSetIsDroping", PhotonTargets.All, m_isDroping);
                }
            }
        }

        [PunRPC]
        protected void RpcSetIsDroping(bool isDropping)
        {
            m_isDroping = isDropping;
        }


        protected bool m_isForSale;

        /// <summary>
        /// Same pattern as IsDropping: the local write happens everywhere, and only the master's
        /// change reaches other clients.
        /// </summary>
        public bool IsForSale
        {
            get
            {
                return m_isForSale;
            }
            set
            {
                m_isForSale = value;
                if (PhotonNetwork.isMasterClient)
                {
                    this.photonView.RPC("RpcSetIsForSale", PhotonTargets.All, m_isForSale);
                }
            }
        }

        [PunRPC]
        protected void RpcSetIsForSale(bool isForSale)
        {
            m_isForSale = isForSale;
        }

        protected bool m_isSpecialShop;
        /// <summary>
        /// Unlike the flags around it, this setter sends no RPC, so the value stays local to the
        /// client that set it.
        /// </summary>
        public bool IsSpecialShop
        {
            get
            {
                return m_isSpecialShop;
            }
            set
            {
                m_isSpecialShop = value;
            }
        }

        /// <summary>
        /// Starts true and is synced by the master like IsDropping.
        /// </summary>
        private bool m_isStartOnItemLayer = true;
        public bool IsStartOnItemLayer
        {
            get
            {
                return m_isStartOnItemLayer;
            }
            set
            {
                m_isStartOnItemLayer = value;
                if (PhotonNetwork.isMasterClient)
                {
                    this.photonView.RPC("RpcSetIsStartOnItemLayer", PhotonTargets.All, m_isStartOnItemLayer);
                }
            }
        }

        [PunRPC]
        protected void RpcSetIsStartOnItemLayer(bool isOnItemLayer)
        {
            m_isStartOnItemLayer = isOnItemLayer;
        }

        private int m_parentId;
        /// <summary>
        /// A positive id names the PhotonView this item should hang under; setting it on the master
        /// makes every client run RpcSetParentId and reparent.
        /// </summary>
        public int ParentId
        {
            get
            {
                return m_parentId;
            }
            set
            {
                m_parentId = value;
                if (PhotonNetwork.isMasterClient)
                {
                    photonView.RPC("RpcSetParentId", PhotonTargets.All, m_parentId);
                }
            }
        }

        [PunRPC]
        protected void RpcSetParentId(int parent_id)
        {
            m_parentId = parent_id;
            // Reparenting is triggered only by the RPC and by Start, not by a plain local write to
            // ParentId.
            PCC_parentId_Changed();
        }

        /// <summary>
        /// Zero or a negative id leaves the item where it is.
        /// </summary>
        private void PCC_parentId_Changed()
        {
            if (ParentId > 0)
            {
                StartCoroutine(SetToParent());
            }
        }

        /// <summary>
        /// This one-second budget is a field and is never restored, so a later run of SetToParent
        /// goes on with whatever time an earlier run left.
        /// </summary>
        private float set_to_count_time = 1f;
        /// <summary>
        /// Polls once per frame until the budget runs out, looking up the parent view by id; on
        /// success it moves the item under that view's "noumenon" child and enables the shadow
        /// collider. If no parent shows up in about one second, the item is dropped from the local
        /// networking peer and destroyed on this client.
        /// </summary>
        IEnumerator SetToParent()
        {
            bool isSetParent = false;
            yield return new WaitForEndOfFrame();
            while(set_to_count_time >= 0)
            {
                // Stops quietly when the view has gone inactive or the object has been destroyed,
                // so neither the reparenting nor the destroy path runs.
                if(!photonView.isActived || null == this.gameObject)
                {
                    yield break;
                }

                if(ParentId > 0)
                {
                    PhotonView dropByClient = PhotonView.Find(ParentId);
                    if(dropByClient != null)
                    {
                        isSetParent = true;
                        transform.parent = dropByClient.transform.Find("noumenon");
                        if(null != ShadowCollider)
                        {
                            ShadowCollider.enabled = true;
                        }
                        break;
                    }
                }

                set_to_count_time -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        

            if(!isSetParent)
            {
                // The view is unregistered before Destroy so the local peer no longer routes
                // messages to it; this happens only on this client.
                PhotonNetwork.networkingPeer.UnRegisterPhotonView(photonView);
                GameObject.Destroy(this.gameObject);
            }
        }
        #endregion

        #region pick up
        [PunRPC]
        protected void RpcPickUp(int player_id)
        {
            // Every client receives this from PickUpOnServer and runs its own local pickup.
            this.PickUpOnLocal(player_id);
        }


        [PunRPC]
        protected void RpcAttachedByOneClient()
        {
            // Sent by each non-owner from Start. Online the owner needs one report per other
            // player, so in a room of 4 players the third call sets the flag; in other game types
            // the first call does.
            ready_clients_number++;
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                if (ready_clients_number >= PhotonNetwork.room.PlayerCount - 1)
                {
                    isReadyForEachClients = true;
                }
            }
            else
            {
                isReadyForEachClients = true;
            }
        }

        [PunRPC]
        protected void RpcGetWithoutPick(int player_id)
        {
            GetWithoutPick(player_id);
        }

        public virtual string GetItemName()
        {
            return itemNameForShow[GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// English adds "s" for six item names and Spanish for five (no Chicken); Russian swaps in
        /// fixed plural words. Matching is exact and case-sensitive, so "banana" must be lowercase.
        /// Any other language or item gets the singular name. Example: an English Apple returns the
        /// English name plus "s".
        /// </summary>
        public virtual string GetPluralItemName()
        {
            string pluralItem = itemNameForShow[GameSettingMgr.singleton.language];

            if(GameLanguage.English == GameSettingMgr.singleton.language) // English
            {
                if(itemName.Equals ("Apple") || 
                    itemName.Equals ("banana") ||
                    itemName.Equals ("Chicken") ||
                    itemName.Equals ("Bomb") ||
                    itemName.Equals ("Boomerang") ||
                    itemName.Equals ("Dagger") )
                {
                    pluralItem += "s";
                }
            }

            if(GameLanguage.Spanish == GameSettingMgr.singleton.language) // Spanish
            {
                if(itemName.Equals ("Apple") || 
                    itemName.Equals ("banana") ||
                    itemName.Equals ("Bomb") ||
                    itemName.Equals ("Boomerang") ||
                    itemName.Equals ("Dagger"))
                {
                    pluralItem += "s";
                }
            }

            if(GameLanguage.Russian == GameSettingMgr.singleton.language) // Russian
            {
                if(itemName.Equals ("Apple"))
                {
                    pluralItem = "яблоки";
                }
                if(itemName.Equals ("banana"))
                {
                    pluralItem = "бананы";
                }
                if(itemName.Equals ("Bomb"))
                {
                    pluralItem = "бомбы";
                }
                if(itemName.Equals ("Boomerang"))
                {
                    pluralItem = "Бумеранги";
                }
                if(itemName.Equals ("Dagger"))
                {
                    pluralItem = "Кинжалы";
                }
            }

            return pluralItem;

        }

        /// <summary>
        /// The hero argument is not read here, so the base text is the same for every hero.
        /// </summary>
        public virtual string GetIntro(Hero hero = null)
        {
            return intro[GameSettingMgr.singleton.language].Replace("\\n", "\n");
        }

        public virtual string GetPickUpDialog()
        {
            return pickupDialog[GameSettingMgr.singleton.language];
        }

        public DictionaryOfGameLanguageAndString itemNameForShow;

        public DictionaryOfGameLanguageAndString intro;

        public DictionaryOfGameLanguageAndString pickupDialog;


        /// <summary>
        /// Base shop price in money; PickUpOnServer may lower it with a VIP card, a free purchase
        /// or a gold tooth.
        /// </summary>
        public int price = 20;

        public bool visible = true;

        /// <summary>
        /// Ranks items competing for a hero's focus: ItemCollideConfirmPickup replaces the focus
        /// only with a higher value, so Equip (5) beats Coin (0).
        /// </summary>
        public enum ItemPickUpOrder
        {
            Coin = 0,
            Supply,
            ActiveProps,
            NegativePotion,
            PositivePotion,
            Equip,
            PassiveProps,
        }

        public ItemPickUpOrder PickUpOrder {get; protected set; }

     

        /// <summary>
        /// Sets the sync timings and seeds entity_state.ent_pos with the spawn position before any
        /// sync runs.
        /// </summary>
        protected override void Awake ()
        {
            base.Awake ();
            IsSyncPosUsingLerp = false;
            ResetSyncPosTimer = 0.2f;
            ResetSyncPosUsingLerpTimer = 3f;

            entity_state.ent_pos = this.transform.position;

        }

        #region reinit
        /// <summary>
        /// Prepares a reused item to act as a new one. The parent is set to the stage and then
        /// cleared, so the item ends up with no parent. Readiness is set to true at once, pickup
        /// and ownership are cleared, and the visuals, collider and effect are turned back on.
        /// </summary>
        public virtual void ReInit()
        {
            // disconnect parent
            if(ddSystem.stageCtrl.cur_stage)
            {
                transform.parent = ddSystem.stageCtrl.cur_stage.transform;
            }
            transform.parent = null;

            isWatingDestroySelf = false;
            // networking handle
            isUsed = false;
            m_isForSale = false;

            ResetSyncPosTimer = 0.0f;
            IsSyncPos = true;

            owner = null;
            isPickup = false;
            isReadyForEachClients = true;

            if(null != NoumenonTransform)
            {
                NoumenonTransform.gameObject.SetActive(true);
            }

            if(null != ShadowTransform)
            {
                ShadowTransform.gameObject.SetActive(true);
            }

            if(null != ShadowCollider)
            {
                ShadowCollider.enabled = true;
            }
 
            EnableItemEffect(true);
        }

        #endregion

        /// <summary>
        /// Strips "(Clone)" from the name, moves the item under the stage's item layer when one
        /// exists, and records the item in the manual: Equipment through AddPickupEquip, any type
        /// other than Potion, Coin or Soul through AddPickupItem. Failures there are logged and do
        /// not stop Start.
        /// </summary>
        protected override void Start ()
        {
            base.Start ();

            isSyncNoumenon_y = false;

            transform.name = transform.name.Replace("(Clone)", string.Empty);

            if (ddSystem.stageCtrl.cur_stage != null)
            {
                if(ddSystem.stageCtrl.cur_stage.item_layer)
                {
                    transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
                }

            }

            try
            {
                if(this is Equipment)
                {
                    ManualAddPickupEquip();
                }
                else if(this is Potion)
                {
                }
                else if(this is Coin)
                {
                }
                else if(this is Soul)
                {
                }
                else
                {
                    ManualAddPickupItem();
                }
            }
            catch(Exception e)
            {
                Debug.LogError("pick up somethings cause error because of manual : "+ e.Message);
            }

            // Applies a ParentId that may have arrived by RPC before Start ran.
            PCC_parentId_Changed();


            // Non-owners tell the master they have this item. An owner outside online play is
            // ready at once; online it waits for the reports or DelayInitOver.
            if (!IsOwner)
            {
                photonView.RPC("RpcAttachedByOneClient", PhotonTargets.MasterClient);
            }
            else
            {
                if(GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
                {
                    isReadyForEachClients = true;
                }
            }

            StartCoroutine(DelayInitOver());

            if(null != ShadowCollider)
            {
                // Grows the pickup collider by 20%, so a 2 by 2 box becomes 2.4 by 2.4. Start runs
                // once per component, so this happens once per item.
                Vector2 new_size = ShadowCollider.size;
                new_size = new_size * 1.2f;

                ShadowCollider.size = new_size;
            }
            
        }


        private void ManualAddPickupEquip()
        {
            if (IsCanUnlockContent() == false)
            {
                return;
            }
            ddSystem.manualDataMgr.AddPickupEquip(this.itemName);
        }

        private void ManualAddPickupItem()
        {
            if (IsCanUnlockContent() == false)
            {
                return;
            }

            ddSystem.manualDataMgr.AddPickupItem(itemName);
        }

        /// <summary>
        /// Always returns true, so both manual methods always reach manualDataMgr.
        /// </summary>
        protected bool IsCanUnlockContent()
        {
            bool flag = true;

            return flag;
        }

        /// <summary>
        /// Fallback: two seconds after Start the owner treats the item as ready even if not every
        /// client reported.
        /// </summary>
        IEnumerator DelayInitOver()
        {
            yield return new WaitForSeconds(2f);
            isReadyForEachClients = true;
        }

        #endregion

        #region discard
        /// <summary>
        /// Returns the item to the ground state and restarts the confirm-pickup delay, so the same
        /// hero can't refocus it for another 30 frames.
        /// </summary>
        public virtual void Discard()
        {
            IsSyncPos = true;
            isPickup = false;
            owner = null;

            ItemCollideConfirmPickup confirmPickup = transform.GetComponentInChildren<ItemCollideConfirmPickup>();
            if(null != confirmPickup)
            {
                confirmPickup.resetTimer();
            }
        }
        #endregion


        #region use

        protected bool isUsed;

        public bool IsUsed{get{return isUsed;}}

        /// <summary>
        /// The base version only marks the item used; seed is not read here.
        /// </summary>
        public virtual void UseItem(int seed)
        {
            isUsed = true;
        }
        #endregion

        /// <summary>
        /// Gives the item straight to the hero when the bag accepts it. Unlike PickUpOnLocal it
        /// leaves position syncing alone, plays no sound, passes false to PickUpItem, and sets
        /// owner even when the check fails.
        /// </summary>
        public virtual void GetWithoutPick(int player_id)
        {
            Hero hero = PhotonView.Find(player_id).GetComponent<Hero>();

            if (null == ddSystem)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            this.owner = hero;

            bool can_pickup = ddSystem.bagMgr.PickUpCheck(hero.NetId, this);

            if (can_pickup)
            {
                isPickup = true;

                ddSystem.bagMgr.PickUpItem(hero.NetId, this, false);
            }
        }

        /// <summary>
        /// Like PickUpOnLocal but skips PickUpCheck, and it also clears the special-shop and
        /// for-sale flags on this client.
        /// </summary>
        protected void RpcPickUpItem_ForPickUpOnLocal(int hero_id)
        {
            Hero hero = PhotonView.Find(hero_id).GetComponent<Hero>();

            if(null == hero)
                return;

            this.owner = hero;
            this.owner.FocusItemOnGround = null;


            ResetSyncPosTimer = 0.0f;
            IsSyncPos = false;
            isPickup = true;

            m_isSpecialShop = false;

            m_isForSale = false;

            ddSystem.bagMgr.PickUpItem(hero.NetId, this, true);

            if(this is Equipment)
            {
                ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_equip.ToString(), false, false, true);
            }
            else
            {
                ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_item.ToString(), false, false, true);
            }

        }

        /// <summary>
        /// Returns false when no view matches hero_id; otherwise returns the bag's PickUpCheck
        /// result. Only an accepted pickup takes ownership, stops position sync, clears the hero's
        /// focus and plays the equip or item sound.
        /// </summary>
        public virtual bool PickUpOnLocal(int hero_id)
        {
            PhotonView ptv_hero = PhotonView.Find(hero_id);
            if(null!= ptv_hero)
            {
                if (null == ddSystem)
                {
                    ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                }

                Hero hero = ptv_hero.GetComponent<Hero>();

                bool can_pickup = ddSystem.bagMgr.PickUpCheck(hero.NetId, this);

                if (can_pickup)
                {
                    this.owner = hero;

                    this.owner.FocusItemOnGround = null;

                    ResetSyncPosTimer = 0.0f;
                    IsSyncPos = false;
                    isPickup = true;

                    ddSystem.bagMgr.PickUpItem(hero.NetId, this, true);

                    if(this is Equipment)
                    {
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_equip.ToString(), false, false, true);
                    }
                    else
                    {
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_item.ToString(), false, false, true);
                    }
                }

                return can_pickup;
            }

            return false;

  
        }



        /// <summary>
        /// Master-side gate. It refuses items waiting to be destroyed or already picked. A
        /// special-shop item goes straight to RpcPickUp without charging and without setting
        /// isPickup here. A shop item is priced, paid for and then broadcast; a free item is marked
        /// picked and broadcast.
        /// </summary>
        public virtual bool PickUpOnServer(int player_id, int cur_money)
        {
            if(isWatingDestroySelf)
            {
                return false;
            }

            if(isPickup)
            {
                return false;
            }
            else
            {
                Hero hero =  PhotonView.Find(player_id).GetComponent<Hero>();

                if (null == ddSystem)
                {
                    ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                }

                int needToPayMoney = 0;

                // 买卖物品
                if (IsForSale)
                {
                    //如果是购物
                    if (IsSpecialShop)
                    {
                        this.photonView.RPC("RpcPickUp", PhotonTargets.All, player_id);
                        return true;
                    }
                    else
                    {
                        needToPayMoney = price;
                        if (null != hero.vip_card)
                        {
                            needToPayMoney = hero.vip_card.Discount(needToPayMoney);
                        }

                        if (hero.IsFreeToBuy)
                        {
                            hero.IsFreeToBuy = false;
                            needToPayMoney = 0;
                        }

                        // The gold tooth is tried only when money is still owed and the hero could
                        // pay it.
                        if (needToPayMoney > 0 && null != hero.gold_tooth && cur_money >= needToPayMoney)
                        {
                            // The cast truncates: with maxHp 55 the limit is 5, and the hero needs
                            // more than 5 current HP for the tooth to be tried.
                            int limitHp = (int)(hero.propertiesInspector.maxHp * 0.1f);
                            if (hero.propertiesInspector.CurrentHp > limitHp)
                            {

                                is_free_by_goldTooth = hero.gold_tooth.CanFreeToGet_Shop();

                                if (is_free_by_goldTooth)
                                {
                                    is_free_by_goldTooth = false;
                                    needToPayMoney = 0;
                                    hero.gold_tooth.TakeEffects();
                                }
                            }

                        }

                        //获取在这个空间下的一个拾取空间
                        BagSystem bag = ddSystem.bagMgr.GetBagSystem(player_id);

                        // Example: price 20 with no card or free buy and cur_money 15 makes the
                        // hero complain, returns false and leaves the item for sale.
                        if(needToPayMoney <= cur_money)
                        {
                            isPickup = true;
                            this.IsForSale = false;
                            // Payment is sent as a negative amount to the client that owns the
                            // hero.
                            hero.photonView.RPC("RpcAddMoney", hero.photonView.owner, -needToPayMoney, true);
                        }
                        else
                        {
                            hero.NotEnoughMoneyTalk();
                            return false;
                        }
                    }
                }
                else
                {
                    isPickup = true;
                    needToPayMoney = 0;
                }

                this.photonView.RPC("RpcPickUp", PhotonTargets.All, player_id);

                return true;
            }
        }

        /// <summary>
        /// Marks the item picked at once so PickUpOnServer refuses it while the coroutine waits for
        /// readiness.
        /// </summary>
        public virtual void GetWithoutPickOnServer(int player_id)
        {
          
            this.isPickup = true;
            if (null == ddSystem) 
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            StartCoroutine(CheckIsAttached(player_id));
        }

        IEnumerator CheckIsAttached(int player_id)
        {
            while (!isReadyForEachClients)
            {
                yield return new WaitForEndOfFrame();
            }

            this.photonView.RPC("RpcGetWithoutPick", PhotonTargets.All, player_id);
        }

        /// <summary>
        /// Holds the gold tooth result only inside PickUpOnServer and is cleared again there.
        /// </summary>
        private bool is_free_by_goldTooth;
        #region sort by index


        /// <summary>
        /// Orders ItemInfo by typeIndex with string.Compare, which is culture-aware and puts a null
        /// index before any string.
        /// </summary>
        public static int Compare(ItemInfo x, ItemInfo y)
        {
            return string.Compare(x.typeIndex, y.typeIndex);
        }
        #endregion
    }
}
