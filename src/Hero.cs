/*
 * Drives one networked player hero on top of HeroBase. It turns key presses into movement, jumps,
 * weapon-specific special attacks, item use and NPC talk, and mirrors each action to other clients
 * through Photon RPCs. The owning client handles input and per-frame movement in Update, then
 * sends RPCs; remote copies replay the same input or animation, while the master client decides
 * shared matters such as item pickup, NPC talk slots and which rescuer gets a dying teammate.
 * Focus properties track what the hero stands near and drive the shared tip box. Cocoon, animal,
 * werewolf and demon forms take over input while their flags are set, and the death and reborn
 * RPCs keep alive state, colliders and UI aligned on every machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// Also an Observer, so it can rebuild its chat list when the game language changes (see
    /// onNotify and ClearSelfFromSub).
    /// </summary>
    public class Hero : HeroBase, Observer
    {
        // 靠近地上的物品
        [System.NonSerialized]
        private Item m_focusItemOnGround = null;
        /// <summary>
        /// Setting a different non-null item opens the item tip, but only when the item has intro
        /// text, and, for items on sale, the VIP card's discounted price tip. Assigning the same
        /// item again shows nothing new. Assigning null hides both tips. The backing field is
        /// written last, so the comparison sees the previous focus.
        /// </summary>
        public Item FocusItemOnGround
        {
            get
            {
                return m_focusItemOnGround;
            }
            set
            {
                if (value != null)
                {
                    if (m_focusItemOnGround != value)
                    {
                        if (!value.intro.Equals(string.Empty) && UIMgr.Instance.tipBoxMgr != null)
                        {
                            UIMgr.Instance.tipBoxMgr.ShowTips(this, value);
                        }
                        if (value.IsForSale && vip_card != null)
                        {
                            vip_card.ShowTips(vip_card.Discount(value.price));
                        }
                    }
                }
                else
                {
                    if (UIMgr.Instance.tipBoxMgr != null)
                    {
                        UIMgr.Instance.tipBoxMgr.HideTips(this);
                    }
                    if (vip_card != null)
                    {
                        vip_card.HideTips();
                    }
                }
                m_focusItemOnGround = value;
            }
        }
        [System.NonSerialized]
        public StageWay focusStageWay = null;
        [System.NonSerialized]
        private Gate m_focusLockedGate = null;
        public Gate FocusLockedGate
        {
            get
            {
                return m_focusLockedGate;
            }
            set
            {
                m_focusLockedGate = value;
            }
        }

        // 离对话型NPC角色的交互距离（焦点NPC）
        [System.NonSerialized]
        private Npc m_focusNpc = null;
        /// <summary>
        /// Each assignment stores the previous value in oldFocusNpc, so ending or interrupting a
        /// talk can still reach the NPC after focus has moved or been cleared. Assigning the same
        /// NPC twice makes oldFocusNpc equal to the current one.
        /// </summary>
        public Npc FocusNpc
        {
            get
            {
                return m_focusNpc;
            }
            set
            {
                oldFocusNpc = m_focusNpc;
                m_focusNpc = value;
            }
        }
        private Npc oldFocusNpc = null;

        // 当前道具箱对象（靠近时）
        private SceneItem m_focusSceneItem = null;
        /// <summary>
        /// A new scene item shows its tip only when its intro for this hero's name is non-empty.
        /// Ground items and scene items share this hero's tip slot, so an open ground-item tip is
        /// hidden first. Null hides the tip.
        /// </summary>
        public SceneItem FocusSceneItem
        {
            get
            {
                return m_focusSceneItem;
            }
            set
            {
                if (value != null)
                {
                    if (m_focusSceneItem != value &&
                        !value.GetItemIntro(transform.name).Equals(string.Empty))
                    {
                        if (FocusItemOnGround != null)
                        {
                            UIMgr.Instance.tipBoxMgr.HideTips(this);
                        }
                        UIMgr.Instance.tipBoxMgr.ShowTips(this, value);
                    }
                }
                else
                {
                    if (UIMgr.Instance.tipBoxMgr)
                    {
                        UIMgr.Instance.tipBoxMgr.HideTips(this);
                    }
                }
                m_focusSceneItem = value;
            }
        }

        /// <summary>
        /// Filled once in Start from the instantiation token; the statistics calls in ChangeWeapon,
        /// ChangeArmor and EmptyHand use it as the key for this player's record.
        /// </summary>
        private string m_userUniqueID;
        public string UserUniqueID { get { return m_userUniqueID; } }

        /// <summary>
        /// The Photon player that owns this hero's view.
        /// </summary>
        public PhotonPlayer OwnerPlayer
        {
            get
            {
                return photonView.owner;
            }
        }

        /// <summary>
        /// Spawns one dust effect at the hero: the running variant while the animator reports
        /// running, the walking one otherwise. The position is set again after the effect is
        /// fetched.
        /// </summary>
        [PunRPC]
        protected void RpcShowFog()
        {
            if (anim != null && anim.isRuning())
            {
                GameObject fogEffectObj = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition, 5);
                fogEffectObj.transform.localPosition = transform.localPosition;
            }
            else
            {
                GameObject fogEffectObj = ddSystem.effectsMgr.getEffectByName("movingEffect", transform.localPosition, 5);
                fogEffectObj.transform.localPosition = transform.localPosition;
            }
        }

        /// <summary>
        /// Delays the landing dust by an estimate taken from the current height: rise above the
        /// take-off height divided by jumpHeight, times jumpTime, times 0.4. With the defaults of 1
        /// high and 0.5 s, a hero 0.5 above take-off waits 0.5 / 1 × 0.5 × 0.4 = 0.1 s before the
        /// ten puffs of ShowFog appear.
        /// </summary>
        [PunRPC]
        protected void RpcShowJumpFog()
        {
            float hero_up_height = m_NoumenonTransform.localPosition.y - origin_delta_y;
            float wait_time = hero_up_height / jumpHeight * jumpTime * 0.4f;
            StartCoroutine(ShowFog(wait_time));
        }

        /// <summary>
        /// Runs on every client. It applies the new difficulty to the shared singleton, then
        /// updates each hero's status panel so all panels show the same mode.
        /// </summary>
        [PunRPC]
        protected void RpcChangeDifficultyModeInGame(GameDifficultyMode.DifficultyMode difficulty)
        {
            GameDifficultyMode.getSingleton().ChangeModeInGame(difficulty, ddSystem);
            Debug.Log("current difficulty mode" + GameDifficultyMode.getSingleton().Mode);
            foreach (Hero hero in ddSystem.heros)
            {
                UIMgr.Instance.gameUI.GetCharacterStatus(hero.name).ChangeDifficultMode(difficulty);
            }
        }

        /// <summary>
        /// Runs on all clients, so each copy adds the heal to its own current HP and then shows the
        /// supply effect and the floating number.
        /// </summary>
        [PunRPC]
        protected void RpcRecoverHp(int hp)
        {
            propertiesInspector.CurrentHp += hp;
            GameObject recoverHealth = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
            if (recoverHealth != null)
            {
                Transform parentTrans = transform.Find("noumenon");
                recoverHealth.transform.parent = parentTrans;
                // The offset cancels the body child's own local x and moves the effect down by
                // BodyHeight, so it sits relative to the hero root rather than the body. changeDir
                // then turns it the same way the hero faces.
                recoverHealth.transform.localPosition = new Vector3(-parentTrans.transform.localPosition.x, -BodyHeight, 0);
                recoverHealth.GetComponent<Entity>().changeDir(getDir());
            }
            DamageValueShow(hp, false, Debuff.DebuffType.None);
        }

        /// <summary>
        /// Arrives on the dying hero's view. That hero's id is the one being saved, and saver_id
        /// names the rescuer. The dying player's client opens the revive UI; other clients only
        /// hide its prompt tip.
        /// </summary>
        [PunRPC]
        protected void RpcBeSaverShowReviveUI(int saver_id, int seed)
        {
            ShowReviveUIOnClient(saver_id, NetId, seed);
        }

        /// <summary>
        /// Arrives on the dying hero's view and closes the revive UI on this copy with the given
        /// outcome.
        /// </summary>
        [PunRPC]
        protected void RpcHideReviveUIOnClient(bool isSucceed)
        {
            HideReviveUIOnClient(NetId, isSucceed);
        }

        /// <summary>
        /// Show creates a new effect object parented to the hero, 0.5 in front on z, and crossfades
        /// it into its revive state. Hide destroys whatever effect_obj currently holds.
        /// </summary>
        [PunRPC]
        protected void RpcShowReviveEffect(bool isShow)
        {
            if (isShow)
            {
                effect_obj = Instantiate(character_saving_effect_prefab) as GameObject;
                effect_obj.transform.parent = transform;
                effect_obj.transform.localPosition = new Vector3(0, 0, -0.5f);
                effect_obj.GetComponent<Animator>().CrossFade("revive", 0.01f);
            }
            else
            {
                Destroy(effect_obj);
            }
        }

        /// <summary>
        /// Master-only gate of the rescue handshake. The first rescuer to reach the master marks
        /// the dying hero as being saved and broadcasts RpcBeginSaveMan. Later requests for the
        /// same hero are dropped until RpcSaveOver clears the flag.
        /// </summary>
        [PunRPC]
        protected void RpcCheckSaveMan(int beSaver_id)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            PhotonView beSaver_view = PhotonView.Find(beSaver_id);
            Debug.LogWarning("beSaver_view" + beSaver_view);
            if (beSaver_view != null)
            {
                Hero beSaver_hero = beSaver_view.GetComponent<Hero>();

                if (!beSaver_hero.isBeingSaved)
                {
                    beSaver_hero.isBeingSaved = true;
                    photonView.RPC("RpcBeginSaveMan", PhotonTargets.All, beSaver_id);
                }
            }
            else
            {
                Debug.LogWarning("RpcCheckSaveMan is none " + beSaver_id);
            }
        }

        /// <summary>
        /// Broadcast to all clients, but only the rescuer's owning client acts. It records the
        /// dying hero, starts praying, asks the revive UI for a session seed, and shares that seed
        /// with the dying player through ShowReviveUI.
        /// </summary>
        [PunRPC]
        protected void RpcBeginSaveMan(int beSaver_id)
        {
            if (!IsOwner)
            {
                return;
            }

            PhotonView beSaver_view = PhotonView.Find(beSaver_id);
            if (beSaver_view != null)
            {
                Hero beSaver_hero = beSaver_view.GetComponent<Hero>();

                another_dying_hero = beSaver_hero;
                isSavingMan = true;
                anim.Pray();

                int seed = UIMgr.Instance.reviveUIMgr.GetReviveUI(beSaver_hero.name).StartRevive(this);
                ShowReviveUI(NetId, AnotherDyingHero.NetId, seed);
            }
        }

        /// <summary>
        /// Master-only counterpart of RpcCheckSaveMan. It releases the dying hero so a new rescue
        /// attempt can start.
        /// </summary>
        [PunRPC]
        protected void RpcSaveOver(int beSaver_id)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            PhotonView beSaver_view = PhotonView.Find(beSaver_id);
            if (beSaver_view != null)
            {
                Hero beSaver_hero = beSaver_view.GetComponent<Hero>();
                beSaver_hero.isBeingSaved = false;
            }
        }

        /// <summary>
        /// Revives this hero on every client. On the owner the path returns early when the hero is
        /// already alive, so a repeated reborn RPC changes nothing; otherwise it sets HP from the
        /// percentage and plays the revive. Remote copies set the same flags without touching HP
        /// and briefly pause animation syncing. Both paths undo the shadow collider doubling done
        /// in RpcHeroDie.
        /// </summary>
        [PunRPC]
        protected void RpcReborn(float hp_percent)
        {
            Debug.LogWarning("RpcReborn");
            if (IsOwner)
            {
                if (IsAlive)
                {
                    return;
                }
                IsAlive = true;
                isDie = false;
                AnimatorSpeedFactor = 1.0f;
                isCanGameOver = true;
                m_isCalculHardValue = true;
                SetIsCanBeAttacked(true);
                // HP is the truncated fraction of max HP, with a floor of 1. For example, 0.3 of
                // 100 gives 30, while 0.004 of 100 truncates to 0 and becomes 1. Without the
                // floor, Update would see 0 HP and kill the hero again.
                int hp = (int)(hp_percent * (float)propertiesInspector.maxHp);
                if (hp == 0)
                {
                    hp = 1;
                }
                propertiesInspector.CurrentHp = hp;
                m_NoumenonTransform.GetComponent<Collider2D>().enabled = true;
                BoxCollider2D collider = m_shadowTransform.GetComponent<BoxCollider2D>();
                // RpcHeroDie doubled the shadow box, and halving here restores it. The minimums of
                // 1.43 by 0.385 keep the box from ending up smaller than that.
                Vector2 shadow_size = collider.size * 0.5f;
                if (shadow_size.x < 1.43f)
                {
                    shadow_size.x = 1.43f;
                }
                if (shadow_size.y < 0.385f)
                {
                    shadow_size.y = 0.385f;
                }
                collider.size = shadow_size;
                anim.Revive();
                // A revive UI exists only when there is more than one hero, the same condition
                // under which RpcHeroDie shows its prompt.
                if (ddSystem.heros.Count > 1)
                {
                    UIMgr.Instance.reviveUIMgr.GetReviveUI(transform.name).ReviveSucceed();
                }
            }
            else
            {
                IsAlive = true;
                isDie = false;
                AnimatorSpeedFactor = 1.0f;
                isCanGameOver = true;
                m_isCalculHardValue = true;
                anim.Revive();
                // Remote copies stop applying synced animation for 0.6 s, so incoming state does
                // not override the revive animation that just started.
                StartCoroutine(DelaySyncAnimWhenReborn());
                SetIsCanBeAttacked(true);
                if (ddSystem.heros.Count > 1)
                {
                    UIMgr.Instance.reviveUIMgr.GetReviveUI(transform.name).ReviveSucceed();
                }
                m_NoumenonTransform.GetComponent<Collider2D>().enabled = true;
                BoxCollider2D collider = m_shadowTransform.GetComponent<BoxCollider2D>();
                Vector2 shadow_size = collider.size * 0.5f;
                if (shadow_size.x < 1.43f)
                {
                    shadow_size.x = 1.43f;
                }
                if (shadow_size.y < 0.385f)
                {
                    shadow_size.y = 0.385f;
                }
                collider.size = shadow_size;
            }
        }

        IEnumerator DelaySyncAnimWhenReborn()
        {
            anim.IsSyncAnim = false;
            yield return new WaitForSeconds(0.6f);
            anim.IsSyncAnim = true;
        }

        /// <summary>
        /// 客户端同步其他玩家移动位置
        /// </summary>
        /// <param name="input"></param>
        [PunRPC]
        protected void RpcHandleInput(InputController.KeyType input)
        {
            // The owner already applied this input locally before sending it. Only remote copies
            // replay it through the same HandleInput path, so they animate alike.
            if (IsOwner)
            {
                return;
            }
            HandleInput(input);
        }

        /// <summary>
        /// Remote replay of key releases. The owner skips it for the same reason as RpcHandleInput.
        /// </summary>
        [PunRPC]
        protected void RpcHandleInputKeyUp(InputController.KeyType input)
        {
            if (IsOwner)
            {
                return;
            }
            HandleInputKeyUp(input);
        }

        [PunRPC]
        protected void RpcToIdleState()
        {
            // Remote copies return to idle when the owner asks; the owner has already done so
            // locally.
            if (IsOwner)
            {
                return;
            }
            ToIdleState();
        }

        /// <summary>
        /// Master-side pickup decision. An item already flagged isPickup is ignored, so two players
        /// pressing at the same time produce one pickup. The money the requester reported travels
        /// with its id to PickUpOnServer. Clearing FocusItemOnGround here acts on the master's copy
        /// of the requesting hero.
        /// </summary>
        [PunRPC]
        protected void RpcPickupItem(int item_id, int cur_money)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            PhotonView photonView = PhotonView.Find(item_id);
            if (photonView != null)
            {
                Item item = photonView.GetComponent<Item>();
                if (item == null)
                {
                    return;
                }
                if (item.isPickup)
                {
                    return;
                }
                FocusItemOnGround = null;
                item.PickUpOnServer(NetId, cur_money);
            }
        }

        /// <summary>
        /// Master only. It resolves the scene item by view id and runs its interaction for this
        /// hero's id.
        /// </summary>
        [PunRPC]
        protected void RpcInteractSceneItem(int scene_item_id)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            PhotonView photonView = PhotonView.Find(scene_item_id);
            if (photonView != null)
            {
                photonView.GetComponent<SceneItem>().Interaction(NetId);
            }
        }
        /// <summary>
        /// Sent to all clients by NotEnoughMoneyTalk, but only the owner's client shows the line,
        /// in that client's language.
        /// </summary>
        [PunRPC]
        protected void RpcNotEnoughMoneyTalk()
        {
            if (IsOwner)
            {
                Talking(notEnoughMoneyDialog[GameSettingMgr.singleton.language], true);
            }
        }

        /// <summary>
        /// Handles pickup requests sent by OwnerPickUp on the master, passing along the money the
        /// owner reported.
        /// </summary>
        [PunRPC]
        protected void RpcOwnerPickUp(int item_id, int cur_money)
        {
            if (PhotonNetwork.isMasterClient)
            {
                PhotonView photonView = PhotonView.Find(item_id);
                if (photonView != null)
                {
                    Item item = photonView.GetComponent<Item>();
                    item.PickUpOnServer(NetId, cur_money);
                }
            }
        }

        /// <summary>
        /// Every non-owner copy replays the item use with the owner's seed, so random outcomes
        /// match the owner's. The damage info is tagged first, so hits caused by the item count as
        /// item use.
        /// </summary>
        [PunRPC]
        protected void RpcEachUseItemExcepOwner(int item_id, int seed)
        {
            if (!IsOwner)
            {
                DamageInfo damageInfo = damageObject.GetComponent<DamageInfo>();
                damageInfo.action_name = "UseItem";
                ddSystem.bagMgr.UseItem(NetId, item_id, seed);
            }
        }
        /// <summary>
        /// Non-owner copies remove the same item from their view of this hero's bag.
        /// </summary>
        [PunRPC]
        protected void RpcEachDiscardItemExceptOwner(int item_id)
        {
            if (!IsOwner)
            {
                ddSystem.bagMgr.DiscardItem(NetId, item_id);
            }
        }
        /// <summary>
        /// DiscardItem sends this only to the master, which asks the coin drop system to drop a
        /// coin from the hero's world position.
        /// </summary>
        [PunRPC]
        protected void RpcDropCoin()
        {
            ddSystem.itemDropSys.coin_dropSys.GetCoinDropFar(transform.position);
        }

        /// <summary>
        /// Master only. It runs the NPC's function interaction for this hero's id.
        /// </summary>
        [PunRPC]
        protected void RpcInteractionWithNpc(int npc_id)
        {
            if (PhotonNetwork.isMasterClient)
            {
                PhotonView photonView = PhotonView.Find(npc_id);
                if (photonView != null)
                {
                    photonView.GetComponent<NpcFunction>().Interaction(NetId);
                }
            }
        }

        [PunRPC]
        protected void RpcAddMoney(int add_money, bool updateUI)
        {
            // Only the owner's client changes the bag money; updateUI is passed through to the
            // bag.
            if (IsOwner)
            {
                ddSystem.bagMgr.GetBagSystem(NetId).AddMoneyOnServer(add_money, updateUI);
            }
        }

        /// <summary>
        /// 角色死亡
        /// </summary>
        [PunRPC]
        protected void RpcHeroDie()
        {
            // Runs on every client. The isDie guard keeps a repeated death RPC from running
            // base.die, the death event and the UI a second time.
            if (isDie)
            {
                return;
            }
            base.die();
            isDie = true;
            // Clearing every focus hides open tips, ends any rescue in progress through the
            // AnotherDyingHero setter, and drops NPC focus, so a dead hero holds no interaction.
            FocusSceneItem = null;
            FocusItemOnGround = null;
            FocusNpc = null;
            AnotherDyingHero = null;
            // The shadow collider doubles on death; RpcReborn and RpcRebornPVP halve it again.
            BoxCollider2D shadow_collider = m_shadowTransform.GetComponent<BoxCollider2D>();
            shadow_collider.size = shadow_collider.size * 2;

            // The death event names the last hero that hit this one as the killer.
            CharacterDeadInfo dead_info = new CharacterDeadInfo();
            dead_info.killer = lastAttackHero;
            dead_info.theDead = transform;
            CharacterDeadSub.GetInstance().CharacterDead(dead_info);
            // Only PVE with at least two heroes offers a revive prompt, so a lone hero gets none.
            if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                if (ddSystem.heros.Count > 1)
                {
                    UIMgr.Instance.reviveUIMgr.GetReviveUI(name).ShowTips(this);
                }
            }
        }

        /// <summary>
        /// Master-side lock on an NPC conversation. The NPC accepts this hero when it is free to
        /// talk or is already talking to this same hero. It then records the hero as its talking
        /// target and tells every client to start the talk. Any other request is dropped without a
        /// reply.
        /// </summary>
        [PunRPC]
        protected void RpcTalkingNpcOnServer(int npc_id)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            PhotonView npc_view = PhotonView.Find(npc_id);
            if (npc_view != null)
            {
                if ((npc_view.GetComponent<NpcFunction>().isCanTalk()) ||
                    (npc_view.GetComponent<NpcFunction>().TalkingTargetId == NetId))
                {
                    npc_view.GetComponent<NpcFunction>().TalkingTargetId = NetId;
                    photonView.RPC("RpcTalingNPCOnClient", PhotonTargets.All);
                }
                else
                {
                    return;
                }
            }
        }

        [PunRPC]
        protected void RpcTalingNPCOnClient()
        {
            // All clients show the talking bubble above the hero. Only the owner enters talk mode,
            // sets other_input, and starts the NPC dialog, passing whether the NPC stands to the
            // hero's right.
            ShowTip();
            if (IsOwner && m_focusNpc != null)
            {
                m_isTalking = true;
                other_input = true;
                NpcFunction npc_func = m_focusNpc.GetComponent<NpcFunction>();
                npc_func.SetFocusHero(NetId);
                npc_func.Talking(m_focusNpc.transform.localPosition.x > transform.localPosition.x);
            }
        }

        [PunRPC]
        protected void RpcEndTalk2NPC(int npc_id)
        {
            // Every client hides the bubble and leaves talk mode. The master also frees the NPC by
            // setting its talking target to -1, so another hero can talk to it.
            HideTips();
            m_isTalking = false;
            if (PhotonNetwork.isMasterClient)
            {
                PhotonView npc_view = PhotonView.Find(npc_id);
                if (npc_view != null)
                {
                    npc_view.GetComponent<NpcFunction>().TalkingTargetId = -1;
                }
            }
        }

        /// <summary>
        /// 角色说话(自动)
        /// </summary>
        /// <param name="dialog"></param>
        [PunRPC]
        protected void RpcSendDialog(string dialog, bool isUseDefault, int dialog_index)
        {
            // When isUseDefault is set, the text argument is replaced by the default line at
            // dialog_index in this client's own language. This lets each client show its own
            // translation.
            if (isUseDefault)
            {
                dialog = defaultDialogList[dialog_index][GameSettingMgr.singleton.language];
            }
            // Remote heroes outside the camera also echo the line in their status panel, where it
            // can be read.
            if (!IsOwner && !IsInCamera())
            {
                UIMgr.Instance.gameUI.GetCharacterStatus(name).ShowDialog(dialog);
            }
            Talking(dialog, true);
        }
        /// <summary>
        /// Order matters here. New special attacks are enabled before base.Start, the hero is
        /// parented to the current stage's hero layer, and both input vectors are created before
        /// Update reads them. Only the owner registers a bag, loads the chat list and, in online
        /// PVE, subscribes to language changes. Every copy reads its unique id from the token and
        /// registers with ddSystem and statistics.
        /// </summary>
        protected override void Start()
        {
            EnableAllWeaponNewSp();
            base.Start();

            transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
            inputDirValue = new InputDirValue();
            dialogInputDirValue = new InputDirValue();
            if (IsOwner)
            {
                ddSystem.bagMgr.AddPlayer(photonView.viewID);
            }
            notEnoughMoneyDialog = NpcDialogCtrl.Instance.not_enough_money_dialog[0];

            // The token is built from Photon instantiation data. Its unique id names the player
            // for statistics, and only the owner keeps its sync seed.
            HeroToken heroToken = new HeroToken(photonView.instantiationData);
            m_userUniqueID = heroToken.unique_id;

            GetDefaultDialog();
            if (IsOwner)
            {
                Sync_Seed = heroToken.sync_seed;
                InstantiateDialogList();
                if ((GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer && GameSettingMgr.singleton.gameMode == GameMode.PVE))
                {
                    GameLanguageChangeSub.GetInstance().addObserver(this);
                }
            }
            ddSystem.addHero(this);

            // Ping starts at 0, and only the owner of an online hero starts the once-per-second
            // broadcast. Other copies learn the value through RpcGetPingFromOwner.
            m_selfPing = 0;
            if ((GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer) && IsOwner)
            {
                StartCoroutine(SendPingTimer());
            }

            dyingHeroName = UITextCtrl.Instance.dying_hunter_str;
            dyingHeroIntro = UITextCtrl.Instance.dying_hunter_intro_str;

            StatisticsData.Instance.AddStatisticsPersonalData(this);
        }

        /// <summary>
        /// Loops for the life of the object; each second one RPC carries the owner's current Photon
        /// ping.
        /// </summary>
        IEnumerator SendPingTimer()
        {
            while (true)
            {
                OwnerSendPingToOther();
                yield return new WaitForSeconds(1);
            }
        }

        void OwnerSendPingToOther()
        {
            if (IsOwner)
            {
                m_selfPing = PhotonNetwork.GetPing();
                photonView.RPC("RpcGetPingFromOwner", PhotonTargets.Others, m_selfPing);
            }
        }

        /// <summary>
        /// On the owner this is its own measured ping. On remote copies it is the last value the
        /// owner broadcast.
        /// </summary>
        public override int SelfPing
        {
            get
            {
                return m_selfPing;
            }
        }

        [PunRPC]
        protected void RpcGetPingFromOwner(int ping)
        {
            m_selfPing = ping;
        }

        protected int m_selfPing;

        /// <summary>
        /// -1 means no index has been assigned yet. SetHeadTips uses that to add the status panel
        /// only on the first assignment.
        /// </summary>
        private int player_index = -1;
        public int PlayerIndex
        {
            get { return player_index; }
            set { player_index = value; }
        }

        /// <summary>
        /// 用于设置头像和编号
        /// </summary>
        public void SetHeadTips(int index)
        {
            // Only the first call adds this hero's status panel; later calls just change the
            // index.
            if (player_index == -1)
            {
                player_index = index;
                if (UIMgr.Instance != null && UIMgr.Instance.gameUI != null)
                {
                    UIMgr.Instance.gameUI.AddCharacterStatus(this);
                }
            }
            else
            {
                player_index = index;
            }

            // In the listed PVP modes each player is its own team, with the team type cast from
            // the player index. For example, index 2 becomes the TeamType whose value is 2.
            if (GameSettingMgr.singleton.gameMode == GameMode.PVP_ActiveProps ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_Survival ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_Wealthy ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_Arena ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_SameWeapon ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_SpecialStatus)
            {
                MyTeamType = (TeamType)player_index;
            }

            // The damage object takes the current team, so its hits are judged against the right
            // side.
            DamageInfo damageInfo = damageObject.GetComponent<DamageInfo>();
            damageInfo.attacker_team_type = MyTeamType;

            // Online PVE rebuilds the overhead player-number tip from the prefab for the given
            // index.
            if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer
                && GameSettingMgr.singleton.gameMode == GameMode.PVE)
            {
                HeadTips.PlayerNum num = (HeadTips.PlayerNum)index;

                // 先删除原来的头顶TIP
                Object obj_temp = Resources.Load("UI/UI_head_tips") as GameObject;
                GameObject new_tips = Instantiate(obj_temp) as GameObject;
                // Any existing child named head_tips is destroyed before the new tip is parented
                // under the tip transform.
                Transform head_tips = tip.transform.Find("head_tips");
                if (head_tips != null)
                {
                    Destroy(head_tips.gameObject);
                }
                new_tips.transform.parent = tip;
                new_tips.transform.name = new_tips.transform.name.Replace("(Clone)", string.Empty);
                new_tips.transform.localScale = ((GameObject)obj_temp).transform.localScale;
                new_tips.transform.localPosition = new Vector3(0, 0.43f, 0);
                HeadTips headTips = new_tips.GetComponent<HeadTips>();
                // normal_vec keeps the prefab scale, while turn_vec sets x to -1 outright.
                // AddHpBar negates the prefab's x instead.
                Vector3 temp2 = new_tips.transform.localScale;
                Vector3 temp1 = new_tips.transform.localScale;
                temp2.x = -1;
                headTips.normal_vec = temp1;
                headTips.turn_vec = temp2;

                headTips.SetTips(num, transform);
            }
        }

        /// <summary>
        /// PVP modes only. It attaches a hit-point bar under the tip transform, raised by
        /// FloatDefautTime on y and placed at z -3, plus the caller's offset. turn_vec negates the
        /// prefab's x scale, so a prefab x of 0.5 gives -0.5. The bar is bound to this hero through
        /// creature.
        /// </summary>
        public void AddHpBar(Vector3 offset_pos)
        {
            if (GameSettingMgr.singleton.gameMode == GameMode.PVP_ActiveProps ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_Survival ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_Wealthy ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_Arena ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_SameWeapon ||
                GameSettingMgr.singleton.gameMode == GameMode.PVP_SpecialStatus)
            {
                Object obj_temp = Resources.Load("UI/UI_pvp_hp") as GameObject;
                GameObject hpBar = Instantiate(obj_temp) as GameObject;
                hpBar.transform.parent = tip;
                hpBar.transform.name = hpBar.transform.name.Replace("(Clone)", string.Empty);
                hpBar.transform.localScale = ((GameObject)obj_temp).transform.localScale;
                hpBar.transform.localPosition = new Vector3(0, FloatDefautTime, -3.0f) + offset_pos;
                UIPVP_HPBar hpComponent = hpBar.GetComponent<UIPVP_HPBar>();
                Vector3 temp2 = hpBar.transform.localScale;
                Vector3 temp1 = hpBar.transform.localScale;
                temp2.x *= -1;
                hpComponent.normal_vec = temp1;
                hpComponent.turn_vec = temp2;
                hpComponent.creature = this;
            }
        }


        /// <summary>
        /// Set true when a talk with an NPC starts or the properties panel opens, and false again
        /// when those end.
        /// </summary>
        [System.NonSerialized]
        public bool other_input = false;
        /// <summary>
        /// Per-frame pipeline. The NPC talk cooldown ticks before the inactive-view early return,
        /// so it keeps counting down. The jump arc advances on every copy, while speed, inertia and
        /// rescue checks run on the owner only. The later steps keep shield state, smoke, the
        /// heartbeat, the free-buy tip and the two-handed move flag in step with the animator.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (talkNpcCountDown > 0)
            {
                talkNpcCountDown -= Time.deltaTime;
                if (talkNpcCountDown <= 0)
                {
                    talkNpcCountDown = 0;
                }
            }

            if (!photonView.isActived)
            {
                return;
            }

            if (m_isJumping)
            {
                Jump(Time.deltaTime);
            }

            if (IsOwner)
            {
                UpdateMoveSpeed();
                UpdateInertial();

                if (isSavingMan)
                {
                    UpdateSaveMan();
                }
                else
                {
                    // If the pray animation is still playing after isSavingMan was cleared, the
                    // rescue ends as a failure. This happens once the revive UI stops saving or
                    // the pray clip has played through.
                    if (!isSavingMan && anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.pray") && AnotherDyingHero != null)
                    {
                        ReviveUI reviveUI = UIMgr.Instance.reviveUIMgr.GetReviveUI(AnotherDyingHero.name);
                        if (reviveUI != null)
                        {
                            bool isSaving = reviveUI.IsSaving;
                            if (!isSaving || anim.cur_stateInfo.normalizedTime >= 1)
                            {
                                SaveOver(false);
                            }
                        }
                    }
                }
            }

            UpdateCheckSpAtkByAnimatorState();
            UpdateMoveOrRunSmoke();

            // The owner detects death over two frames. The first frame with HP at or below zero
            // sets IsAlive to false. On the next frame, IsAlive is false and isDie is still false,
            // so die is called, which broadcasts RpcHeroDie, and the two death achievements are
            // recorded.
            if (IsOwner && isBorn)
            {
                if (propertiesInspector.CurrentHp <= 0)
                {
                    if (IsAlive == false && isDie == false)
                    {
                        die();
                        if (IsOwner)
                        {
                            ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.I_ll_Come_Back,1);
                            ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Fearless_of_Death,1);
                        }
                    }
                    else
                    {
                        IsAlive = false;
                    }
                }
                else
                {
                    // A hero that is not alive but has HP above zero is pinned back to zero, so HP
                    // stays consistent with the dead state.
                    if (IsAlive == false)
                    {
                        propertiesInspector.CurrentHp = 0;
                    }
                }
            }

            //音效 CharacterHeartbeat
            if (IsOwner)
            {
                checkIsHeartbeat();
            }


            // Cooldown between charge turns, set to 0.2 s by THWChargeTurn.
            if (thw_charge_turn_timer > 0)
            {
                thw_charge_turn_timer -= Time.deltaTime;
            }

            UpdateCheckFreeBuy();

            UpdateFootOnlyMove();
        }

        /// <summary>
        /// Owner only, with the new two-handed special enabled and a weapon equipped. The
        /// animator's special-move bool is true while a two-handed charge is past
        /// thwChargeStartMoveTime and a direction is held; in any other case it is set false.
        /// </summary>
        private void UpdateFootOnlyMove()
        {
            if (!IsOwner)
            {
                return;
            }

            if (!isEnableNewTHWSp || Weapon == null)
            {
                return;
            }
            if (Weapon.category == Equipment.EquipCategory.TWO_HANDED_MELEE && !inputDirValue.IsZero && anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction") && anim.cur_stateInfo.normalizedTime > thwChargeStartMoveTime)
            {
                anim.animator.SetBool(_spMoveHash,true);
            }
            else
            {
                anim.animator.SetBool(_spMoveHash, false);
            }
        }

        /// <summary>
        /// With combo mode on, the minimum real time between accepted attack presses is 0.25 s.
        /// attackIntervalTimer holds the real time of the last accepted press. last_atk_press_time
        /// holds the game time of the last press and is read by the bow dodge.
        /// </summary>
        private float attackInterval = 0.25f;
        private float attackIntervalTimer;
        private float last_atk_press_time;

        /// <summary>
        /// Uses a threshold with two sides around max HP / 4.5. With 90 max HP the loop starts when
        /// HP drops below 20 and stops only once HP rises above 20, so exactly 20 keeps the current
        /// state. Death stops the loop. The blood-edge overlay mirrors the flag every frame.
        /// </summary>
        void checkIsHeartbeat()
        {
            if (IsAlive)
            {
                if (!isPlayHeartbeat && propertiesInspector.CurrentHp < propertiesInspector.maxHp / 4.5f)
                {
                    isPlayHeartbeat = true;
                    ddSystem.audioMgr.playSoundEffect("character_heartbeat", true, false, true);
                    Debug.LogWarning("character_heartbeat");
                }
                else if (isPlayHeartbeat && propertiesInspector.CurrentHp > propertiesInspector.maxHp / 4.5f)
                {
                    isPlayHeartbeat = false;
                    ddSystem.audioMgr.stopSoundEffect("character_heartbeat");
                    Debug.LogWarning("stopSoundEffect character_heartbeat");
                }
            }
            else if (isPlayHeartbeat)
            {
                isPlayHeartbeat = false;
                ddSystem.audioMgr.stopSoundEffect("character_heartbeat");
            }

            if (UIMgr.Instance.bloodEdg != null)
            {
                UIMgr.Instance.bloodEdg.IsPlayHeartBeat(isPlayHeartbeat);
            }
        }

        bool isPlayHeartbeat = false;
        /// <summary>
        /// Cooldown after starting an NPC talk, so PickUp cannot retrigger the talk at once. Update
        /// decrements it and clamps it at zero.
        /// </summary>
        private float talkNpcCountDown = 0;  

        [System.NonSerialized]
        public bool isUseJoystick = true;

        //输入处理

        public void HandleInput(InputController.KeyType input)
        {
            // Handlers run in priority order, and each returns true when it consumed the key:
            // properties panel, chat panel, then pause. Pause comes before the alive check, so a
            // dead player can still pause. The fell-down and ignore flags then block everything
            // else, and a transformed or rescuing hero routes keys to that mode before normal
            // actions run.
            if (PropertiesHandleInput(input))
            {
                return;
            }

            if (HandleInput_IsDialogShow(input))
            {
                return;
            }

            if (HandleInput_IsExit(input))
            {
                return;
            }

            if (!IsAlive)
            {
                return;
            }

            if (m_isFellDown)
            {
                return;
            }

            if (isIgnoreInput)
            {
                return;
            }

            // Talk mode with no NPC in focus is stale, so it is cleared before routing.
            if (m_isTalking && m_focusNpc == null)
            {
                m_isTalking = false;
            }

            if (HandleInput_IsCocoon(input))
            {
                return;
            }

            if (HandleInput_IsAnimal(input))
            {
                return;
            }

            if (HandleInput_IsSavingMan(input))
            {
                return;
            }

            if (HandleInput_IsDemon(input))
            {
                return;
            }

            if (HandleInput_IsWolf(input))
            {
                return;
            }

            HandleInput_Normal(input);
        }

        /// <summary>
        /// The open chat list sees every key, but only EXIT and Dialog_show stop here; other keys
        /// also continue to the hero.
        /// </summary>
        private bool HandleInput_IsDialogShow(InputController.KeyType input)
        {
            if (dialogMsgUI != null && GameSettingMgr.singleton.isShowDialog && dialogMsgUI.IsInput)
            {
                dialogMsgUI.HandleInput(input);
                if (input == InputController.KeyType.EXIT || input== InputController.KeyType.Dialog_show)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// EXIT always pauses the game and ends handling of the key.
        /// </summary>
        private bool HandleInput_IsExit(InputController.KeyType input)
        {
            if (input == InputController.KeyType.EXIT)
            {
                UIMgr.Instance.pauseMenu.PauseGame();
                return true;
            }
            return false;
        }

        /// <summary>
        /// While cocooned, keys go to the cocoon object. If that object is gone, the flag is
        /// cleared and the key falls through to the later handlers.
        /// </summary>
        private bool HandleInput_IsCocoon(InputController.KeyType input)
        {
            if (isCocoon)
            {
                if (null != chara_cocoon)
                {
                    chara_cocoon.HandleInput(input);
                    return true;
                }
                else
                {
                    isCocoon = false;
                }
            }
            return false;
        }

        private bool HandleInput_IsAnimal(InputController.KeyType input)
        {
            if (isAnimal && (null != chara_animal))
            {
                chara_animal.HandleInput(input);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A rescue swallows every key and forwards it to SaveManInput. If the target is missing,
        /// the flag is cleared, but this key is still swallowed.
        /// </summary>
        private bool HandleInput_IsSavingMan(InputController.KeyType input)
        {
            if (isSavingMan)
            {
                if (AnotherDyingHero != null)
                {
                    SaveManInput(input);
                }
                else
                {
                    isSavingMan = false;
                }
                return true;
            }
            return false;
        }

        private bool HandleInput_IsDemon(InputController.KeyType input)
        {
            if (isDemon && (null != chara_demon))
            {
                chara_demon.HandleInput(input);
                return true;
            }
            return false;
        }

        private bool HandleInput_IsWolf(InputController.KeyType input)
        {
            if (isWolf && (null != chara_werewolf))
            {
                chara_werewolf.HandleInput(input);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Normal actions by key; keys without a case do nothing.
        /// </summary>
        private void HandleInput_Normal(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    HandleInput_Move(input);
                    break;
                case InputController.KeyType.Attack:
                    HandleInput_Attack();
                    break;
                case InputController.KeyType.SP_ATK:
                    HandleInput_SP_ATK();
                    break;
                case InputController.KeyType.Jump:
                    HandleInput_Jump();
                    break;
                case InputController.KeyType.Skill:
                    HandleInput_Skill();
                    break;
                case InputController.KeyType.UseItem:
                    HandleInput_UseItem();
                    break;
                case InputController.KeyType.DiscardItem:
                    HandleInput_DiscardItem();
                    break;
                case InputController.KeyType.NextItem:
                    HandleInput_NextItem();
                    break;
                case InputController.KeyType.PreItem:
                    HandleInput_PreItem();
                    break;
                case InputController.KeyType.PickUp:
                    HandleInput_PickUp();
                    break;
                case InputController.KeyType.TAB:
                    HandleInput_TAB();
                    break;
                case InputController.KeyType.Dialog_show:
                    HandleInput_Dialog_show();
                    break;
                default:
                    break;
            }
        }


        private void HandleInput_Move(InputController.KeyType input)
        {
            // While talking, directional keys go to the NPC's handler instead of moving the hero.
            if (m_isTalking)
            {
                if (m_focusNpc != null)
                {
                    m_focusNpc.GetComponent<NpcFunction>().HandleInput(input);
                }
                return;
            }

            // Disorientation maps each direction to its opposite before any movement code sees it.
            if (hero_disorientation)
            {
                if (input == InputController.KeyType.Up)
                {
                    input = InputController.KeyType.Down;
                }
                else if (input == InputController.KeyType.Down)
                {
                    input = InputController.KeyType.Up;
                }
                else if (input == InputController.KeyType.Left)
                {
                    input = InputController.KeyType.Right;
                }
                else if (input == InputController.KeyType.Right)
                {
                    input = InputController.KeyType.Left;
                }
            }
            if (m_isJumping)
            {
                MoveInAir(input);
                return;
            }
            else
            {
                // Free movement is allowed unless a bow dodge is pending and the special action is
                // playing or about to play. That keeps a step from overriding the dodge.
                if (true == anim.IsCanMove())
                {
                    if (CheckWeaponCategory(Equipment.EquipCategory.Bow) && isBowDodging)
                    {
                        if (!anim.isSpecialAction() && !anim.isToSpecialAction())
                        {
                            Move(input);
                        }
                    }
                    else
                    {
                        Move(input);
                    }
                }
                else
                {
                    // When the animator blocks normal movement, the current action picks a
                    // restricted mode: small steps during attacks, shield steps, two-handed charge
                    // movement, no movement during a bow special, a single staff dash, a spear
                    // dash direction, or walking during the few skills that allow it.
                    if (anim.isCommonAttack())
                    {
                        MoveInAttack(input);
                    }
                    else if (isDefenseByShield)
                    {
                        MoveInDefense(input);
                    }
                    else if (CheckWeaponCategory(Equipment.EquipCategory.TWO_HANDED_MELEE) && anim.isSpecialAction())
                    {
                        MoveInTHWCharge(input);
                    }
                    else if (CheckWeaponCategory(Equipment.EquipCategory.Bow) && anim.isSpecialAction())
                    {
                        return;
                    }
                    else if (CheckWeaponCategory(Equipment.EquipCategory.STAFF) && anim.isSpecialAction())
                    {
                        if (!isHadStaffDash)
                        {
                            StartCoroutine(StaffSpAtkDash());
                        }
                    }
                    else if (CheckWeaponCategory(Equipment.EquipCategory.SPEAR) && anim.isSpecialAction())
                    {
                        CalculSpearDashDir();
                    }
                    else
                    {
                        if (anim.IsDoingSkill())
                        {
                            MoveInSkill(input);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set while the hero holds a football; a successful ground attack then kicks it through
        /// KickBall.
        /// </summary>
        [System.NonSerialized]
        public bool isKeepFootball = false;
        [System.NonSerialized]
        public Football football = null;

        private void HandleInput_Attack()
        {
            if (m_isTalking)
            {
                return;
            }

            if (isShowDialogListUI)
            {
                return;
            }

            // With combos enabled, presses within 0.25 s of real time after the last accepted
            // attack are dropped. last_atk_press_time is stamped only after this check.
            if (GameSettingMgr.singleton.isUseCombo && (Time.realtimeSinceStartup - attackIntervalTimer < attackInterval))
            {
                return;
            }
            last_atk_press_time = Time.time;
            if (m_isJumping)
            {
                // An air attack is allowed only while more than LastFlyEndInertia_time of the jump
                // remains, so none starts just before landing.
                if (jumpTime - jumpTimer > LastFlyEndInertia_time)
                {
                    anim.Jump_Attack();
                    attackIntervalTimer = Time.realtimeSinceStartup;
                }
            }
            else
            {
                // During a counter-attack, Attack continues it into its follow-up instead of
                // starting a new chain.
                if (anim.isCounterAttack())
                {
                    CounterAttackAA();
                    return;
                }
                else
                {
                    if (anim.attackA())
                    {
                        attackIntervalTimer = Time.realtimeSinceStartup;
                        if (isKeepFootball)
                        {
                            KickBall();
                        }
                    }
                }
            }
        }

        private void HandleInput_SP_ATK()
        {
            // Special attacks are owner-only here and are refused while talking, flying or with
            // the chat list open.
            if (m_isTalking || isFlying)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }
            if (!IsOwner)
            {
                return;
            }

            keydownSP_ATK();
        }

        private void HandleInput_Jump()
        {
            // Jump interrupts an NPC talk rather than being blocked by it. isPressedJump is set
            // first, because the wings slow the jump clock only while it stays set. In the air
            // with wings, this asks for a double jump; on the ground, a jump starts only if the
            // animator accepts it.
            if (m_isTalking)
            {
                InterruptTalking();
            }

            if (isShowDialogListUI)
            {
                return;
            }
            if (anim.IsOrToCounterAttack())
            {
                return;
            }

            isPressedJump = true;
            if (m_isJumping && demonWings != null)
            {
                DoubleJump();
            }
            if (!m_isJumping && anim.jump())
            {
                Jump();
            }
        }

        private void HandleInput_Skill()
        {
            // Skills are owner-only and refused while talking or with the chat list open.
            if (m_isTalking)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }
            if (!IsOwner)
            {
                return;
            }
            UseSkill();
        }

        private void HandleInput_UseItem()
        {
            if (m_isTalking)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }

            // Items are used only while the animator allows moving, so item use cannot cut into
            // another action.
            if (anim.IsCanMove() == false)
            {
                return;
            }
            UseItemAnim();
        }

        private void HandleInput_DiscardItem()
        {
            if (m_isTalking)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }
            if (anim.IsCanMove() == false)
            {
                return;
            }
            DiscardItem(false);
        }

        private void HandleInput_NextItem()
        {
            if (m_isTalking)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }

            NextItem();
        }

        private void HandleInput_PreItem()
        {
            if (m_isTalking)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }

            PreItem();
        }

        /// <summary>
        /// PickUp is a context key, resolved in this order: ground item, scene item, dying
        /// teammate, NPC, and finally leaving an open talk. It acts only from idle or moving, only
        /// on the owner, and not while the chat list is open or the hero is flying.
        /// </summary>
        private void HandleInput_PickUp()
        {
            if (!anim.isMoving() && !anim.IsIdle())
            {
                return;
            }

            if (!IsOwner)
            {
                return;
            }

            if (isShowDialogListUI || isFlying)
            {
                return;
            }

            if (null != FocusItemOnGround)
            {
                if (!FocusItemOnGround.isPickup)
                {
                    // Items with a confirm collider also need its timer to be below zero. The
                    // timer is reset as the request goes out, so each later request waits on that
                    // timer again.
                    ItemCollideConfirmPickup confirm = FocusItemOnGround.GetComponentInChildren<ItemCollideConfirmPickup>();
                    int cur_money = ddSystem.bagMgr.GetBagSystem(NetId).GetMoney();
                    if (confirm != null)
                    {
                        if (confirm.getI_timer() < 0)
                        {
                            confirm.resetTimer();
                            photonView.RPC("RpcPickupItem", PhotonTargets.MasterClient, FocusItemOnGround.NetId, cur_money);
                            // The backing field is cleared directly, skipping the setter, so no
                            // tip is hidden here. The master's RpcPickupItem clears focus through
                            // the setter on its own copy.
                            m_focusItemOnGround = null;
                        }
                    }
                    else
                    {
                        // A failing RPC is logged, and focus is still cleared afterwards.
                        try
                        {
                            photonView.RPC("RpcPickupItem", PhotonTargets.MasterClient, FocusItemOnGround.NetId, cur_money);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(e.Message);
                        }
                        
                        m_focusItemOnGround = null;
                    }
                }
                else
                {
                    // Focus on an item that is already picked up is dropped without sending any
                    // request.
                    m_focusItemOnGround = null;
                }
            }
            else if (null != FocusSceneItem)
            {
                photonView.RPC("RpcInteractSceneItem", PhotonTargets.MasterClient, FocusSceneItem.NetId);
                FocusSceneItem = null;
            }
            else if (null != AnotherDyingHero)
            {
                beginSaveMan();
            }
            else if (null != m_focusNpc && talkNpcCountDown <= 0)
            {
                // The talk cooldown reuses LastFlyEndInertia_time as its length.
                talkNpcCountDown = LastFlyEndInertia_time;
                Talking2Npc();
            }
            else if (m_isTalking)
            {
                // With nothing else to act on, PickUp closes the open talk: the previous NPC ends
                // its side and the input layer returns to the game.
                m_isTalking = false;
                other_input = false;
                if (oldFocusNpc != null)
                {
                    oldFocusNpc.EndTalking();
                }
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
           }
        }

        private void HandleInput_TAB()
        {
            // Opens the properties panel only for the owner in PVE while the game UI is shown, and
            // returns the hero to idle first so it does not keep walking.
            if (m_isTalking)
            {
                return;
            }
            if (isShowDialogListUI)
            {
                return;
            }
            if (!IsOwner)
            {
                return;
            }

            if (!UIMgr.Instance.gameUI.IsShowGameUI())
            {
                return;
            }

            if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                return;
            }

            UIMgr.Instance.gameUI.GetCharacterStatus(name).ShowPropertiesUI();
            ToIdleState();
        }

        private void HandleInput_Dialog_show()
        {
            if (dialogMsgUI != null && GameSettingMgr.singleton.isShowDialog)
            {
                dialogMsgUI.ShowDialogUI();
            }
        }

        /// <summary>
        /// Mirrors a key to remote copies through RpcHandleInput. It sends only for the owner in
        /// online play, and not while talking or while the chat list is open.
        /// </summary>
        private void SendHandleInputRpc(InputController.KeyType input)
        {
            if (IsOwner
                && GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer
                && !m_isTalking
                && !isShowDialogListUI)
            {
                {
                    photonView.RPC("RpcHandleInput", PhotonTargets.Others, input);
                }
            }
        }

        public void HandleInputKeyUp(InputController.KeyType input)
        {
            // Key releases are ignored while dead, talking or ignoring input; otherwise the chat
            // panel sees them first. Releasing SP_ATK ends a held special. Releasing Jump ends the
            // wing boost in Jump(float) and closes the wing effect if it was triggered.
            if (!IsAlive)
            {
                return;
            }
            if (m_isTalking)
            {
                return;
            }
            if (isIgnoreInput)
            {
                return;
            }

            if (dialogMsgUI != null)
            {
                dialogMsgUI.HandleInputKeyUp(input);
            }

            switch (input)
            {
                case InputController.KeyType.SP_ATK:
                    {
                        keyupSP_ATK();
                    }
                    break;

                case InputController.KeyType.Jump:
                    {
                        isPressedJump = false;
                        if (isWingsTrigger)
                        {
                            demonWings.TriggerEnd();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// While set, HandleInput and HandleInputKeyUp both ignore keys.
        /// </summary>
        public void IgnoreInput(bool ignore)
        {
            isIgnoreInput = ignore;
        }

        private bool isIgnoreInput = false;

        private bool isShowProperties = false;
        /// <summary>
        /// Opening or closing the properties panel also sets other_input to match.
        /// </summary>
        public bool IsShowProperties
        {
            get
            {
                return isShowProperties;
            }
            set
            {
                isShowProperties = value;
                other_input = value;
            }
        }

        /// <summary>
        /// While the properties panel is open it swallows every key. Attack, Jump, PickUp and TAB
        /// call ShowPropertiesUI again (skipped while talking); other keys go to the panel's own
        /// handler.
        /// </summary>
        private bool PropertiesHandleInput(InputController.KeyType input)
        {
            if (isShowProperties)
            {
                switch (input)
                {
                    case InputController.KeyType.Attack:
                    case InputController.KeyType.Jump:
                    case InputController.KeyType.PickUp:
                    case InputController.KeyType.TAB:
                        if (m_isTalking)
                        {
                            break;
                        }
                        UIMgr.Instance.gameUI.GetCharacterStatus(name).ShowPropertiesUI();
                        break;
                    default:
                        UIMgr.Instance.gameUI.GetCharacterStatus(name).HandleInput(input);
                        break;
                }
                return true;
            }
            return false;
        }
#region 角色按键消息处理
        /// <summary>
        /// Cooldown flags for weapon specials: each is cleared by its delay coroutine and set again
        /// when the delay ends. Gun waits 0.35 s, staff 0.15 plus 1 s, and spear waits
        /// spearSpAtkDeltaTime, which starts at 0.
        /// </summary>
        private bool isCanUseSpearSpAtk = true;
        private bool isHadSpearDash = false;
        private bool isCalculSpearDir = false;
        private bool isCanUseGunSpAtk = true;
        private float spearSpAtkDeltaTime;
        private float gunSpAtkDeltaTime = 0.35f;
        private bool isCanUseStaffSpAtk = true;
        private float staffSpAtkDeltaTime = 0.15f;

        /// <summary>
        /// isCanDoSHWCounterAttack gates the shield special during its cooldown.
        /// SHWCounterAttackToDenfense, 0.9, is the normalized time in specialAction after which a
        /// shield step restarts the shield walk. isCanShiedAfterCounterAttack lets a counter-attack
        /// fall back into the shield while the key stays held.
        /// </summary>
        private bool isCanDoSHWCounterAttack = true;
        private float SHWCounterAttackToDenfense = 0.9f;
        private bool isCanShiedAfterCounterAttack = false;

        /// <summary>
        /// 按下【特攻】按键的处理
        /// </summary>
        private void keydownSP_ATK()
        {
            // Without a weapon there is no special attack. Each weapon category has its own press
            // handler, and categories not listed share the generic one.
            if (m_Weapon == null)
            {
                return;
            }

            if (m_Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
            {
                keydownSP_ATK_SHW();

            }
            else if (m_Weapon.category == Equipment.EquipCategory.Dual_Sword)
            {
                keydownSP_ATK_DS();

            }
            else if (m_Weapon.category == Equipment.EquipCategory.TWO_HANDED_MELEE)
            {
                keydownSP_ATK_THW();

            }
            else if (m_Weapon.category == Equipment.EquipCategory.SPEAR)
            {
                keydownSP_ATK_Spear();
            }
            else if (m_Weapon.category == Equipment.EquipCategory.STAFF)
            {
                keydownSP_ATK_Staff();
            }
            else if (m_Weapon.category == Equipment.EquipCategory.Bow)
            {
                keydownSP_ATK_Bow();
            }
            else if (m_Weapon.category == Equipment.EquipCategory.GUN)
            {
                keydownSP_ATK_Gun();
            }
            else
            {
                keydownSP_ATK_Else();
            }
        }

        /// <summary>
        /// The shield special's cooldown is 0.45 s, counted in SHW_SP_ATK_timer. From normalized
        /// time 0.7 of specialAction, the shield counts as raised.
        /// </summary>
        private float SHW_SP_ATK_cd = 0.45f;
        private float SHW_SP_ATK_timer = 0;
        private float SHWCanCounterAttackTime = 0.7f;

        /// <summary>
        /// The single-handed special goes through CallRpcByViewID to all clients, this one
        /// included, so RpcSHWSpAtk starts the cooldown and counter window on every copy. A common
        /// attack other than attackAAA is cut into the special, so the shield can still come up
        /// mid-combo. sp_over false keeps the special held while the key is down.
        /// </summary>
        private void keydownSP_ATK_SHW()
        {
            if (!isCanDoSHWCounterAttack)
            {
                return;
            }
            if (anim.SP_Attack())
            {
                DDSystem.FuncRpcVoid rpcTHWSpAtk = new DDSystem.FuncRpcVoid(RpcSHWSpAtk);
                DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, rpcTHWSpAtk, photonView.viewID);
            }
            //防止SHW攻击AAB时无法反击
            if (anim.isCommonAttack() && anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.attack.attackAAA"))
            {
                anim.animator.CrossFade("specialAction", LastFlyEndInertia_time);
                DDSystem.FuncRpcVoid rpcTHWSpAtk = new DDSystem.FuncRpcVoid(RpcSHWSpAtk);
                DDSystem.Instance.CallRpcByViewID(PhotonTargets.All, rpcTHWSpAtk, photonView.viewID);
            }

            m_Animator.SetBool("sp_over", false);
        }

        /// <summary>
        /// For dual swords the special is sent to the other clients only. A common attack other
        /// than attackAAAA is cut into the special. sp_over is set true at once, so the special is
        /// not held.
        /// </summary>
        private void keydownSP_ATK_DS()
        {
            if (anim.SP_Attack())
            {
                photonView.RPC("RpcSpAtk", PhotonTargets.Others);
            }

            //防止DS攻击AAAB时无法反击
            if (anim.isCommonAttack() && anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.attack.attackAAAA"))
            {
                anim.animator.CrossFade("specialAction", LastFlyEndInertia_time);
            }

            m_Animator.SetBool("sp_over", true);
        }

        private void keydownSP_ATK_THW()
        {
            // A two-handed charge starts only if the hero is not already charging. It stays until
            // keyupSP_ATK sets sp_over.
            if (!anim.isSpecialAction())
            {
                // 处理特殊动作播放
                if (anim.SP_Attack())
                {
                    photonView.RPC("RpcSpAtk", PhotonTargets.Others);
                }
                //特殊动作播放完成不转为idle
                m_Animator.SetBool("sp_over", false);
            }
        }
        private void keydownSP_ATK_Spear()
        {
            // The spear delay starts on every accepted press, even when the animator refused the
            // special.
            if (!isCanUseSpearSpAtk)
            {
                return;
            }
            if (anim.SP_Attack())
            {
                photonView.RPC("RpcSpearSpAtk", PhotonTargets.Others);
            }
            m_Animator.SetBool("sp_over", true);
            StartCoroutine(SpearSpAtkDelta());
        }
        private void keydownSP_ATK_Staff()
        {
            // The staff delay starts only when the special actually started; it lasts 1.15 s with
            // the default.
            if (!isCanUseStaffSpAtk)
            {
                return;
            }
            if (anim.SP_Attack())
            {
                photonView.RPC("RpcSpAtk", PhotonTargets.Others);
                StartCoroutine(StaffSpAtkDelta());
            }
            m_Animator.SetBool("sp_over", true);
        }
        private void keydownSP_ATK_Else()
        {
            if (anim.SP_Attack())
            {
                photonView.RPC("RpcSpAtk", PhotonTargets.Others);
            }
            m_Animator.SetBool("sp_over", true);
        }
        private void keydownSP_ATK_Bow()
        {
            // With the new bow special, an accepted press marks a dodge as pending.
            // HandleInput_Move avoids stepping over it, and OnBowDodgeTransition clears it.
            if (anim.SP_Attack())
            {
                if (isEnableNewBowSp)
                {
                    isBowDodging = true;
                }
                photonView.RPC("RpcSpAtk", PhotonTargets.Others);
            }
            m_Animator.SetBool("sp_over", true);
        }
        private void keydownSP_ATK_Gun()
        {
            // The gun special is gated by a 0.35 s delay, started only when the special started.
            if (!isCanUseGunSpAtk)
            {
                return;
            }
            if (anim.SP_Attack())
            {
                photonView.RPC("RpcSpAtk", PhotonTargets.Others);
                StartCoroutine(GunSpAtkDelta());
            }
            m_Animator.SetBool("sp_over", true);
        }

        /// <summary>
        /// Remote replay of a special started by the owner.
        /// </summary>
        [PunRPC]
        private void RpcSpAtk()
        {
            anim.SP_Attack();
        }

        /// <summary>
        /// Not a PunRPC method; it is reached through the delegate passed to CallRpcByViewID. It
        /// zeroes the shared cooldown timer, then starts both the cooldown and the counter window.
        /// </summary>
        private void RpcSHWSpAtk()
        {
            anim.SP_Attack();

            m_Animator.SetBool("sp_over", false);
            SHW_SP_ATK_timer = 0;
            StartCoroutine(SHW_SP_ATK_CD());
            StartCoroutine(SHW_SP_ATK_CanCounterAttack());
        }

        [PunRPC]
        private void RpcSpearSpAtk()
        {
            anim.SP_Attack();
        }

        /// <summary>
        /// 放开【特攻】按键的处理
        /// </summary>
        private void keyupSP_ATK()
        {
            // Releasing the single-handed special ends the shield hold and closes the path from
            // counter-attack back to the shield.
            if (m_Weapon == null)
            {
                return;
            }

            if (m_Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
            {
                m_Animator.SetBool("sp_over", true);
                isCanShiedAfterCounterAttack = false;
            }
            else if (m_Weapon.category == Equipment.EquipCategory.TWO_HANDED_MELEE && !anim.animator.GetBool("sp_over"))
            {
                m_Animator.SetBool("sp_over", true);

                // A release after 85% of the charge clip fires the charged strike, specialAction2.
                // An earlier release falls back to a normal attack after THW_SP_ATK_Normal's
                // delay.
                if (anim.isSpecialAction() && anim.cur_stateInfo.normalizedTime > 0.85f)
                {
                    thwChargeDamageFactor = 1f;
                    if(isEnableNewTHWSp && anim.cur_stateInfo.normalizedTime > 1f)
                    {
                        // With the new special, holding past the end of the clip adds up to 20%
                        // damage over three more clip lengths. For example, normalizedTime 2.5
                        // gives 1 + min(3, 1.5) / 3 × 0.2 = 1.1, and 4 or more gives 1.2.
                        thwChargeDamageFactor += Mathf.Min(3f,anim.cur_stateInfo.normalizedTime - 1f)/3f*0.2f;
                        Debug.Log("THW +" + anim.cur_stateInfo.normalizedTime +", " +thwChargeDamageFactor);
                    }
                    anim.animator.CrossFade("specialAction2", 0.05f);
                    m_Animator.SetBool("sp_over", false);

                }
                else
                {
                    if (!isTHW_SP_ATK_Normal)
                    {
                        StartCoroutine(THW_SP_ATK_Normal());
                    }
                }
            }
        }

        private IEnumerator SpearSpAtkDelta()
        {
            isCanUseSpearSpAtk = false;
            yield return new WaitForSeconds(spearSpAtkDeltaTime);
            isCanUseSpearSpAtk = true;
        }

        /// <summary>
        /// The spear dash keeps the facing on x and uses half the stronger vertical input on y,
        /// without normalizing. Facing right with up 1 gives (1, 0.5); down 0.6 gives (1, -0.3).
        /// The owner sends the vector to the other clients.
        /// </summary>
        void CalculSpearDashDir()
        {
            isCalculSpearDir = true;
            Vector3 new_dash_dir = Vector3.zero;
            new_dash_dir.x = getDir();
            new_dash_dir.y = inputDirValue.up > inputDirValue.down ? inputDirValue.up : -inputDirValue.down;
            new_dash_dir.y *= 0.5f;
            dash_dir = new_dash_dir;
            if (IsOwner)
            {
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, dash_dir);
            }
        }

        bool isTHW_SP_ATK_Normal = false;
        /// <summary>
        /// The flag lets only one of these run at a time. A special started less than 20% in waits
        /// three times the gap, so normalizedTime 0.1 waits 0.3 s; outside the special it waits 0.5
        /// s. If the charge is still playing with the key released, it switches to attackAA and
        /// clears the two combo bools.
        /// </summary>
        private IEnumerator THW_SP_ATK_Normal()
        {
            if (!isTHW_SP_ATK_Normal)
            {
                isTHW_SP_ATK_Normal = true;
                if (anim.isSpecialAction())
                {
                    if (anim.cur_stateInfo.normalizedTime < 0.2f)
                    {
                        yield return new WaitForSeconds((0.2f - anim.cur_stateInfo.normalizedTime) * 3.0f);
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                }

                HeroStatePun hero_state = (HeroStatePun)entity_state;
                {
                    if (anim.isSpecialAction() && anim.animator.GetBool("sp_over"))
                    {
                        anim.animator.CrossFade("Base Layer.attack.attackAA", 0.05f);
                        m_Animator.SetBool("aa_aaa", false);
                        m_Animator.SetBool("to_sp", false);
                    }
                }
                isTHW_SP_ATK_Normal = false;
            }
        }
        private bool isHadBowDash = false;
        private bool isCalculBowDir = false;
        /// <summary>
        /// Treats the remaining normalized time as seconds: at 0.3 it waits 0.7 s, then allows a
        /// new dash and a new direction.
        /// </summary>
        private IEnumerator BowSpAtkDash()
        {
            isHadBowDash = true;
            yield return new WaitForSeconds(1 - anim.cur_stateInfo.normalizedTime);
            isHadBowDash = false;
            isCalculBowDir = false;
        }
        /// <summary>
        /// Owner only, and only while specialAction is the current or next state. The new-dodge
        /// setting picks which direction rule applies.
        /// </summary>
        void CalculBowDashDir()
        {
            if (!IsOwner)
            {
                return;
            }
            if (anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.specialAction")
                && anim.next_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.specialAction"))
            {
                return;
            }
            isCalculBowDir = true;
            dash_dir = isEnableNewBowSp ? GetNewBowDodgeDir() : GetOldBowDodgeDir();
        }

        /// <summary>
        /// Builds x opposite the facing and y of ±0.839 from the stronger vertical input,
        /// normalizes it, then negates it. Facing right with Up held gives about (0.766, -0.643).
        /// With no vertical input the result is (facing, 0).
        /// </summary>
        Vector2 GetOldBowDodgeDir()
        {
            Vector3 new_dash_dir = Vector3.zero;
            new_dash_dir.x = -getDir();
            if (inputDirValue.up > 0 || inputDirValue.down > 0)
            {
                if (inputDirValue.up > inputDirValue.down)
                {
                    new_dash_dir.y = .839f;
                }
                else
                {
                    new_dash_dir.y = -.839f;
                }
            }
            return -(new_dash_dir.normalized);
        }

        /// <summary>
        /// First turns the hero toward the stronger horizontal input, then points along the new
        /// facing with y of ±0.839. Right plus Up gives about (0.766, 0.643).
        /// </summary>
        Vector2 GetNewBowDodgeDir()
        {
            Vector3 new_dash_dir = Vector3.zero;

            if (inputDirValue.left > 0 || inputDirValue.right > 0)
            {
                changeDir(inputDirValue.left > inputDirValue.right ? -1: 1);
            }
            if (inputDirValue.up > 0 || inputDirValue.down > 0)
            {
                if (inputDirValue.up > inputDirValue.down)
                {
                    new_dash_dir.y = .839f;
                }
                else
                {
                    new_dash_dir.y = -.839f;
                }
            }
            new_dash_dir.x = getDir();
            return new_dash_dir.normalized;
        }
        /// <summary>
        /// Ends the pending dodge and gives the move timer a 0.8 head start. An attack pressed
        /// within 0.25 s divided by AnimatorSpeed turns into a dodge attack facing the held
        /// direction. Otherwise, any held direction resumes run when the boosted timer exceeds 1.2,
        /// and walk below that.
        /// </summary>
        void OnBowDodgeTransition()
        {
            isBowDodging = false;
            hero_move_timer += MoveSpeedUpInterval;
            bowDodgeAtkTimer = bowDodgeAtkInterval;
            if (Time.time - last_atk_press_time < 0.25f/AnimatorSpeed)
            {
                if (inputDirValue.right > 0)
                {
                    changeDir(1);
                }
                else if (inputDirValue.left > 0)
                {
                    changeDir(-1);
                }
                anim.BowDodgeAtk(0.085f);
                bowDodgeAtkTimer = 0f;
            }
            else if(!inputDirValue.IsZero)
            {
                anim.animator.CrossFade(hero_move_timer > 1.2f?"run":"move", 0.085f);
            }
        }

        private IEnumerator GunSpAtkDelta()
        {
            isCanUseGunSpAtk = false;
            yield return new WaitForSeconds(gunSpAtkDeltaTime);
            isCanUseGunSpAtk = true;
        }
        private IEnumerator StaffSpAtkDelta()
        {
            isCanUseStaffSpAtk = false;
            yield return new WaitForSeconds(staffSpAtkDeltaTime + 1);
            isCanUseStaffSpAtk = true;
        }

        private bool isHadStaffDash = false;
        private bool isCalculStaffDir = false;
        /// <summary>
        /// Same timing as the bow dash. isHadStaffDash limits each staff special to one dash.
        /// </summary>
        private IEnumerator StaffSpAtkDash()
        {
            isHadStaffDash = true;
            yield return new WaitForSeconds(1 - anim.cur_stateInfo.normalizedTime);
            isHadStaffDash = false;
            isCalculStaffDir = false;
        }
        /// <summary>
        /// Uses the raw input axes without normalizing, with the stronger side winning on each
        /// axis. Left 0.8 with up 0.3 gives (-0.8, 0.3).
        /// </summary>
        void CalculStaffDashDir()
        {
            isCalculStaffDir = true;
            Vector3 new_dash_dir = Vector3.zero;
            new_dash_dir.x = inputDirValue.left > inputDirValue.right ? -inputDirValue.left : inputDirValue.right;
            new_dash_dir.y = inputDirValue.up > inputDirValue.down ? inputDirValue.up : -inputDirValue.down;
            dash_dir = new_dash_dir;
        }

        /// <summary>
        /// Adds frame time to the shared SHW_SP_ATK_timer until it reaches 0.45 s, then reopens the
        /// shield special. RpcSHWSpAtk zeroes that timer, so a new special restarts the count.
        /// </summary>
        IEnumerator SHW_SP_ATK_CD()
        {
            isCanDoSHWCounterAttack = false;
            while (SHW_SP_ATK_timer < SHW_SP_ATK_cd)
            {
                SHW_SP_ATK_timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            SHW_SP_ATK_timer = 0;
            isCanDoSHWCounterAttack = true;
        }

        /// <summary>
        /// The counter window lasts the special action's length minus 0.02 s.
        /// isCanShiedAfterCounterAttack stays true until SP_ATK is released.
        /// </summary>
        IEnumerator SHW_SP_ATK_CanCounterAttack()
        {
            isCanCounterAttack = true;
            isCanShiedAfterCounterAttack = true;
            float timer = 0;
            float time = anim.GetSpecialActionLength() - 0.02f;
            while (timer < time)
            {
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            isCanCounterAttack = false;
        }

        /// <summary>
        /// Closes the counter window, so one block grants one counter, and pauses hard-value
        /// calculation for the length of the counter clip.
        /// </summary>
        public override void CounterAttack()
        {
            base.CounterAttack();
            isCanCounterAttack = false;
            anim.CounterAttack();
            StartCoroutine(NotCalculHardValue_Process(anim.GetCounterAttackLength()));
        }

        /// <summary>
        /// The follow-up turns hard-value calculation back on before its animation starts.
        /// </summary>
        private void CounterAttackAA()
        {
            m_isCalculHardValue = true;
            anim.CounterAttackAA();
        }

        /// <summary>
        /// Frames left before the shield walk (specialAction2) returns to the shield hold. Each
        /// shield step sets it to 3.
        /// </summary>
        private int back2defenceIdle_times = 0;

        /// <summary>
        /// Shield steps move at half speed, only in specialAction2 and only while SP_ATK is held.
        /// Any direction restarts specialAction2 from its start once the hold is past 0.9 or the
        /// walk is past 0.8, so holding a direction keeps the walk going.
        /// </summary>
        private void MoveInDefense(InputController.KeyType input)
        {
            if (!isDefenseByShield)
                return;
            if (m_Animator.GetBool("sp_over"))
                return;
            bool isSuccessMove = false;
            switch (input)
            {
                case InputController.KeyType.Up:
                    if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
                    {
                        moveHandler.offset_y += ((HeroStatePun)entity_state).hero_move_speed / 2f;
                    }
                    isSuccessMove = true;
                    break;
                case InputController.KeyType.Down:
                    if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
                    {
                        moveHandler.offset_y -= ((HeroStatePun)entity_state).hero_move_speed / 2f;
                    }
                    isSuccessMove = true;
                    break;
                case InputController.KeyType.Left:
                    if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
                    {
                        moveHandler.offset_x -= ((HeroStatePun)entity_state).hero_move_speed / 2f;
                    }
                    isSuccessMove = true;
                    break;
                case InputController.KeyType.Right:
                    if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
                    {
                        moveHandler.offset_x += ((HeroStatePun)entity_state).hero_move_speed / 2f;
                    }
                    isSuccessMove = true;
                    break;
            }

            if (isSuccessMove)
            {
                if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction") && anim.cur_stateInfo.normalizedTime > SHWCounterAttackToDenfense
                    || anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2") && anim.cur_stateInfo.normalizedTime > MoveSpeedUpInterval)
                {
                    anim.animator.Play("specialAction2", 0, 0);
                }
                back2defenceIdle_times = 3;
            }
        }

        /// <summary>
        /// 更新检测盾防状态
        /// 盾防状态
        /// 
        /// 保卫状态
        /// 反击状态
        /// </summary>
        private void UpdateCheckSpAtkByAnimatorState()
        {
            // The animator state is refreshed first, because both checks read cur_stateInfo.
            anim.UpdateStateInfo();
            UpdateCheckSHWCounterAttackSpAtk();
            UpdateCheckSHWShieldSpAtk();
        }

        /// <summary>
        /// Single-handed weapons only. A counter-attack that is neither chaining into its follow-up
        /// nor already heading to the shield falls back to the shield once it is in transition or
        /// 40% done, while the SP key is still held. Near the end of that fallback it jumps to the
        /// shield hold at 0.9, and a finished hold with the key released returns to idle.
        /// </summary>
        private void UpdateCheckSHWCounterAttackSpAtk()
        {
            if (m_Weapon != null && m_Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
            {
                if (anim.isCounterAttack() && !anim.IsOrToCounterAttackAA() 
                    && !anim.isOrToCounterAttackToShield() && isCanShiedAfterCounterAttack)
                {
                    if (anim.animator.IsInTransition(0) ||
                         anim.cur_stateInfo.normalizedTime >= 0.4f)
                    {
                        if (!isDefenseByShield)
                        {
                            //角色身体碰撞体避免播放击退动作
                            m_NoumenonTransform.GetComponent<BodyCollideDetector>().special_beAtkEffect = "breakShield";
                        }
                        isDefenseByShield = true;
                        anim.CounterAttackToShield();
                    }
                }

                if (anim.isCounterAttackToShield() && anim.cur_stateInfo.normalizedTime >= 0.9f && !anim.isToSpecialAction())
                {
                    isDefenseByShield = true;
                    anim.animator.Play("specialAction", 0, 0.9f);
                }

                if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction")
                    && anim.cur_stateInfo.normalizedTime >= 0.9f
                    && !anim.animator.IsInTransition(0)
                    && m_Animator.GetBool("sp_over"))
                {
                    anim.animator.CrossFade("idle", 0.05f);
                }
            }
        }

        private float SHWCanCounterAttackStartTime = 0;

        /// <summary>
        /// 处理SHWSP到盾防状态的终止
        /// </summary>
        private void UpdateCheckSHWShieldSpAtk()
        {
            // The shield counts as raised from 70% of specialAction onward and during all of
            // specialAction2; any other state or weapon lowers it. Keeping the old value lets the
            // last block clear the body's special hit effect on the exact frame the shield drops.
            bool wasIsDefenseByShield = isDefenseByShield;
            if (m_Weapon != null && m_Weapon.category == Equipment.EquipCategory.SINGLE_HANDED_MELEE)
            {
                if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction") && anim.cur_stateInfo.normalizedTime >= SHWCanCounterAttackTime
                    || anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
                {
                    if (!isDefenseByShield)
                    {
                        //角色身体碰撞体避免播放击退动作
                        m_NoumenonTransform.GetComponent<BodyCollideDetector>().special_beAtkEffect = "breakShield";
                    }
                    isDefenseByShield = true;
                }
                else
                {
                    isDefenseByShield = false;
                }

                HeroStatePun hero_state = (HeroStatePun)entity_state;
                if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2") && !anim.animator.IsInTransition(0))
                {
                    // back2defenceIdle_times counts frames without a shield step; when it reaches
                    // zero, the walk returns to the hold at 0.9. Releasing the key during the walk
                    // returns to idle.
                    if (back2defenceIdle_times > 0)
                    {
                        back2defenceIdle_times--;
                        if (back2defenceIdle_times <= 0)
                        {
                            anim.animator.Play("specialAction", 0, 0.9f);
                        }
                    }
                    if (m_Animator.GetBool("sp_over"))
                    {
                        anim.animator.CrossFade("idle", 0.05f);
                    }
                }
            }
            else
            {
                isDefenseByShield = false;
            }

            if (wasIsDefenseByShield && !isDefenseByShield)
            {
                m_NoumenonTransform.GetComponent<BodyCollideDetector>().special_beAtkEffect = string.Empty;
            }
        }



        private void MoveInTHWCharge(InputController.KeyType input)
        {
            // 处理角色的移动速度，特殊动作播放前，正常移动
            //         特殊动作播放第一阶段，减速移动
            //         特殊动作播放完毕，禁止移动，角色停滞。
            if (isEnableNewTHWSp)
            {
                // The new and old rules differ in when the charge allows moving; see the two
                // methods below.
                NewTHWChargeMove(input);
            }
            else
            {
                OldTHWChargeMove(input);
            }
        }

        /// <summary>
        /// Owner only. During the charge the hero stands still until thwChargeStartMoveTime, then
        /// moves at thwChargeMoveFactor of speed and may turn. The charged strike moves at full
        /// speed. Any other state leaves the factor at 0, so no movement.
        /// </summary>
        private void NewTHWChargeMove(InputController.KeyType input)
        {
            if (!IsOwner)
            {
                return;
            }
            HeroStatePun hero_state = (HeroStatePun)entity_state;
            float quote = 0f;
            if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
            {
                quote = anim.cur_stateInfo.normalizedTime > thwChargeStartMoveTime? thwChargeMoveFactor:0f;
                THWChargeTurn(input);
            }
            else if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
            {
                quote = 1F;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                    moveHandler.offset_y += hero_state.hero_move_speed * quote;
                    break;
                case InputController.KeyType.Down:
                    moveHandler.offset_y -= hero_state.hero_move_speed * quote;
                    break;
                case InputController.KeyType.Left:
                    moveHandler.offset_x -= hero_state.hero_move_speed * quote;
                    break;
                case InputController.KeyType.Right:
                    moveHandler.offset_x += hero_state.hero_move_speed * quote;
                    break;
            }
        }


        /// <summary>
        /// Old rules: the charge only allows turning, and the strike allows full-speed moves on the
        /// owner.
        /// </summary>
        private void OldTHWChargeMove(InputController.KeyType input)
        {
            HeroStatePun hero_state = (HeroStatePun)entity_state;
            if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction"))
            {
                THWChargeTurn(input);
            }
            else if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.specialAction2"))
            {
                if (!IsOwner)
                {
                    return;
                }
                switch (input)
                {
                    case InputController.KeyType.Up:
                        moveHandler.offset_y += hero_state.hero_move_speed;
                        break;
                    case InputController.KeyType.Down:
                        moveHandler.offset_y -= hero_state.hero_move_speed;
                        break;
                    case InputController.KeyType.Left:
                        moveHandler.offset_x -= hero_state.hero_move_speed;
                        break;
                    case InputController.KeyType.Right:
                        moveHandler.offset_x += hero_state.hero_move_speed;
                        break;
                }
            }
        }

        /// <summary>
        /// A horizontal key opposite the facing requests a turn and starts a 0.2 s cooldown,
        /// counted down in Update, so holding the key cannot flip the hero every frame. Vertical
        /// keys never turn.
        /// </summary>
        void THWChargeTurn(InputController.KeyType input)
        {
            if (thw_charge_turn_timer > 0)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                    break;
                case InputController.KeyType.Down:
                    break;
                case InputController.KeyType.Left:
                    if (getDir() > 0)
                    {
                        moveHandler.needTurn = true;
                        thw_charge_turn_timer = 0.2f;
                    }
                    break;
                case InputController.KeyType.Right:
                    if (getDir() < 0)
                    {
                        moveHandler.needTurn = true;
                        thw_charge_turn_timer = 0.2f;
                    }
                    break;
            }
        }

        float thw_charge_turn_timer = 0;

        /// <summary>
        /// 设定冲刺移动时，将冲刺设定为按键方向.
        /// </summary>
        public override void SetDashDirInDashFront()
        {
            // The bow recalculates its dodge on every call, the staff only once per dash. The
            // owner then shares the final dash_dir with the other clients.
            base.SetDashDirInDashFront();
            if (CheckWeaponCategory(Equipment.EquipCategory.Bow))
            {
                CalculBowDashDir();
            }
            if (isHadStaffDash && !isCalculStaffDir)
            {
                CalculStaffDashDir();
            }
            if (IsOwner)
            {
                photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, dash_dir);
            }
        }

        #endregion//角色按键消息处理

        /// <summary>
        /// True while the animator is in a moving state; updated on the owner in UpdateMoveSpeed.
        /// </summary>
        bool hero_moving = false;
        public bool IsMoving()
        {
            return hero_moving;
        }
        /// <summary>
        /// 更新改变移动速度与动画速度
        /// </summary>
        private void UpdateMoveSpeed()
        {
            // hero_move_timer ramps up while moving. During the first second the animator speed
            // goes from 0.6 to 1.0 of AnimatorSpeed (0.8 at 0.5 s), and the owner's move speed
            // starts at 0.7 × MoveSpeed plus a share that grows with the timer; after one second
            // both are full. From 1.5 s, if running is allowed, the run sound loops and the timer
            // is held at 2. Standing still drains it at 2.5 per second, so 2 fades out in 0.8 s.
            if (anim.isMoving())
            {
                if (!hero_moving)
                {
                    hero_moving = true;
                }
                HeroStatePun hero_state = (HeroStatePun)entity_state;
                hero_move_timer += Time.deltaTime;
                if (hero_move_timer > 1f)
                {
                    anim.animator.speed = AnimatorSpeed;
                    if (IsOwner)
                    {
                        hero_state.hero_move_speed = 1f * MoveSpeed;
                    }
                }
                else
                {
                    float factor = hero_move_timer / 1f;
                    if (IsOwner)
                    {
                        hero_state.hero_move_speed = (0.7f + FloatDefautTime * factor) * MoveSpeed;
                    }
                    anim.animator.speed = AnimatorSpeed * (0.6f + 0.4f * factor);
                }

                //角色播放音效
                if (hero_move_timer >= 1.5f && m_isCanRun)
                {
                    if (!isRun)
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.character_run.ToString(), true, false, true);
                    isRun = true;
                    if (hero_move_timer > 2f)
                    {
                        hero_move_timer = 2f;
                    }
                }
                else
                {
                    isRun = false;
                }
            }
            else
            {
                if (hero_moving)
                {
                    hero_moving = false;
                    if (isRun)
                        ddSystem.audioMgr.stopSoundEffect(AudioCategory.character_run.ToString());
                    isRun = false;
                    anim.animator.speed = AnimatorSpeed;
                }

                hero_move_timer -= Time.deltaTime * 2.5f;
                if (hero_move_timer < 0)
                {
                    hero_move_timer = 0f;
                }
            }
        }

        /// <summary>
        /// Also raised by 0.8 after a bow dodge, which brings run closer.
        /// </summary>
        float hero_move_timer = 0;
        [System.NonSerialized]
        public bool hero_disorientation = false;
        float running_smoke_timer = 0;

        bool isRun = false;
        /// <summary>
        /// 0.8 is the move-timer boost after a bow dodge and the normalized time after which a
        /// shield step restarts the shield walk.
        /// </summary>
        private const float MoveSpeedUpInterval = 0.8f;
        private const float MoveToRunInterval = 1f;
        /// <summary>
        /// 使用Down Left Right Up控制角色的移动
        /// </summary>
        /// <param name="input"></param>
        protected void Move(InputController.KeyType input)
        {
            // isRun picks the run or walk animation. Each direction adds the current speed to this
            // frame's offset and records it in slip_diff, which UpdateInertial reads as this
            // frame's steering.
            if (!isRun)
            {
                anim.move();
            }
            else
            {
                anim.run();
            }

            HeroStatePun hero_state = (HeroStatePun)entity_state;
            switch (input)
            {
                case InputController.KeyType.Up:
                    moveHandler.offset_y += hero_state.hero_move_speed;
                    slip_diff.y = hero_state.hero_move_speed;
                    break;
                case InputController.KeyType.Down:
                    moveHandler.offset_y -= hero_state.hero_move_speed;
                    slip_diff.y = -hero_state.hero_move_speed;
                    break;
                case InputController.KeyType.Left:
                    moveHandler.offset_x -= hero_state.hero_move_speed;
                    slip_diff.x = -hero_state.hero_move_speed;
                    // A turn is requested only when the summed offset points away from the facing.
                    // If Right was handled earlier in the same frame, Left cancels the offset to
                    // zero and requests no turn.
                    if (moveHandler.offset_x != 0 && getDir() > 0)
                    {
                    moveHandler.needTurn = true;
                    }
                    else
                    {
                        moveHandler.needTurn = false;
                    }
                    break;
                case InputController.KeyType.Right:
                    moveHandler.offset_x += hero_state.hero_move_speed;
                    slip_diff.x = hero_state.hero_move_speed;
                    if (moveHandler.offset_x != 0 && getDir() < 0)
                    {
                        moveHandler.needTurn = true;
                    }
                    else
                    {
                        moveHandler.needTurn = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 攻击时移动
        /// </summary>
        /// <param name="input"></param>
        protected void MoveInAttack(InputController.KeyType input)
        {
            // Attacks allow small steps: 0.25 vertically and 0.5 horizontally per key. Bows scale
            // these by 0.4, to 0.1 and 0.2. Turning is allowed only after 70% of the attack clip.
            float move_factor = 1f;
            if (CheckWeaponCategory(Equipment.EquipCategory.Bow))
            {
                move_factor = 0.4f;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                    moveHandler.offset_y += 0.25f * move_factor;
                    break;
                case InputController.KeyType.Down:
                    moveHandler.offset_y -= 0.25f * move_factor;
                    break;
                case InputController.KeyType.Left:
                    moveHandler.offset_x -= 0.5f * move_factor;
                    if (anim.cur_stateInfo.normalizedTime > 0.7f && moveHandler.offset_x < 0 && getDir() > 0)
                    {
                        moveHandler.needTurn = true;
                    }
                    else
                    {
                        moveHandler.needTurn = false;
                    }
                    break;
                case InputController.KeyType.Right:
                    moveHandler.offset_x += 0.5f * move_factor;
                    if (anim.cur_stateInfo.normalizedTime > 0.7f && moveHandler.offset_x > 0 && getDir() < 0)
                    {
                        moveHandler.needTurn = true;
                    }
                    else
                    {
                        moveHandler.needTurn = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 释放可移动技能时移动
        /// </summary>
        /// <param name="input"></param>
        protected void MoveInSkill(InputController.KeyType input)
        {
            // Only the listed skills allow walking, at a fixed 1.8 per key whatever the move
            // speed.
            if (m_Weapon.skill != "gun_Flame_Thrower"
                && m_Weapon.skill != "staff_FlameThrower"
                && m_Weapon.skill != "staff_FrostThrower"
                && m_Weapon.skill != "THW_Banana"
                && m_Weapon.skill != "SHW_Banana"
                && m_Weapon.skill != "DB_Banana")
            {
                return;
            }
            float skill_move_speed = 1.8f;
            switch (input)
            {
                case InputController.KeyType.Up:
                    moveHandler.offset_y += skill_move_speed;
                    break;
                case InputController.KeyType.Down:
                    moveHandler.offset_y -= skill_move_speed;
                    break;
                case InputController.KeyType.Left:
                    moveHandler.offset_x -= skill_move_speed;
                    break;
                case InputController.KeyType.Right:
                    moveHandler.offset_x += skill_move_speed;
                    break;
            }
        }

        /// <summary>
        /// isInertia is switched by startInertia and stopInertia. inertia_factor is the slide
        /// velocity added to each frame's offset. clip_accel, 3 per second, is both its
        /// acceleration and its decay.
        /// </summary>
        bool isInertia = false;
        Vector2 inertia_factor = Vector2.zero;
        Vector2 slip_diff = Vector2.zero; //保存上一次控制的方向
        private const float clip_accel = 3;
        /// <summary>
        /// Does nothing when inertia is off and both components are within LastFlyEndInertia_time.
        /// With inertia on and no attack, each axis accelerates toward the held direction, capped
        /// at move speed plus 3 unless it is reversing, and without input decays by 3 per second
        /// until it is small enough to snap to 0. While attacking, or once inertia is off, it only
        /// decays; with a 0.02 s frame that is 0.06 per frame.
        /// </summary>
        private void UpdateInertial()
        {
            if (!isInertia && Mathf.Abs(inertia_factor.x) < LastFlyEndInertia_time && Mathf.Abs(inertia_factor.y) < LastFlyEndInertia_time)
            {
                return;
            }
            if (isInertia)
            {
                if (!anim.isAttacking())
                {
                    if (slip_diff.x != 0)
                    {
                        if (Mathf.Abs(inertia_factor.x) < ((HeroStatePun)entity_state).hero_move_speed + clip_accel || inertia_factor.x * slip_diff.x < 0)
                        {
                            inertia_factor.x += slip_diff.x * Time.deltaTime * clip_accel;
                        }
                    }
                    else if (Mathf.Abs(inertia_factor.x) > LastFlyEndInertia_time)
                    {
                        if (inertia_factor.x > 0)
                        {
                            inertia_factor.x -= clip_accel * Time.deltaTime;
                        }
                        else
                        {
                            inertia_factor.x += clip_accel * Time.deltaTime;
                        }
                    }
                    else
                    {
                        inertia_factor.x = 0;
                    }
                    if (slip_diff.y != 0)
                    {
                        if (Mathf.Abs(inertia_factor.y) < ((HeroStatePun)entity_state).hero_move_speed + clip_accel || inertia_factor.y * slip_diff.y < 0)
                        {
                            inertia_factor.y += slip_diff.y * Time.deltaTime * clip_accel;
                        }
                    }
                    else if (Mathf.Abs(inertia_factor.y) > LastFlyEndInertia_time)
                    {
                        if (inertia_factor.y > 0)
                        {
                            inertia_factor.y -= clip_accel * Time.deltaTime;
                        }
                        else
                        {
                            inertia_factor.y += clip_accel * Time.deltaTime;
                        }
                    }
                    else
                    {
                        inertia_factor.y = 0;
                    }
                }
                else
                {
                    if (inertia_factor.x > 0)
                    {
                        inertia_factor.x -= clip_accel * Time.deltaTime;
                    }
                    else
                    {
                        inertia_factor.x += clip_accel * Time.deltaTime;
                    }
                    if (inertia_factor.y > 0)
                    {
                        inertia_factor.y -= clip_accel * Time.deltaTime;
                    }
                    else
                    {
                        inertia_factor.y += clip_accel * Time.deltaTime;
                    }
                }
            }
            else
            {
                if (inertia_factor.x > 0)
                {
                    inertia_factor.x -= clip_accel * Time.deltaTime;
                }
                else
                {
                    inertia_factor.x += clip_accel * Time.deltaTime;
                }
                if (inertia_factor.y > 0)
                {
                    inertia_factor.y -= clip_accel * Time.deltaTime;
                }
                else
                {
                    inertia_factor.y += clip_accel * Time.deltaTime;
                }
            }

            moveHandler.offset_x += inertia_factor.x;
            moveHandler.offset_y += inertia_factor.y;

            // slip_diff is cleared every frame, so only keys handled since the last update steer
            // the slide.
            slip_diff = Vector2.zero;
        }

        public void startInertia()
        {
            isInertia = true;
        }

        public void stopInertia()
        {
            isInertia = false;
        }

        /// <summary>
        /// 角色移动烟雾效果
        /// </summary>
        private void UpdateMoveOrRunSmoke()
        {
            //更新角色移动,奔跑产生的烟雾
            if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
            {
                // Walking spends the smoke timer at normal speed and running at 2.5 times, so runs
                // puff more often. Each puff resets the timer to a random 0.2 to 0.5 s.
                running_smoke_timer -= Time.deltaTime;
                if (running_smoke_timer < 0)
                {
                    running_smoke_timer = Random.Range(0.2f, 0.5f);

                    GameObject fogEffectObj = ddSystem.effectsMgr.getEffectByName("movingEffect", transform.localPosition, 5);
                    fogEffectObj.transform.localPosition = transform.localPosition;
                }
            }
            else if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
            {
                running_smoke_timer -= Time.deltaTime * 2.5f;
                if (running_smoke_timer < 0)
                {
                    running_smoke_timer = Random.Range(0.2f, 0.5f);
                    GameObject fogEffectObj = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition,5);
                    fogEffectObj.transform.localPosition = transform.localPosition;
                }
            }

            // A jump arms the landing smoke, which fires once, after 0.01 s, on the first frame
            // back in idle, move or run.
            if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump"))
            {
                isNeedShowJumpSmoke = true;
            }
            else
            {
                if (isNeedShowJumpSmoke)
                {
                    if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") ||
                        anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move") ||
                        anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
                    {
                        isNeedShowJumpSmoke = false;
                        StartCoroutine(ShowFog(0.01f));
                    }
                }
            }
        }

        public void NotEnoughMoneyTalk()
        {
            // Master only; it has the owner's client say the localized not-enough-money line.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            photonView.RPC("RpcNotEnoughMoneyTalk", PhotonTargets.All);
        }

        public void OwnerPickUp(int item_id)
        {
            // The owner's current money is sent with the request, so the master's pickup sees it.
            if (!IsOwner)
            {
                return;
            }
            int cur_money = ddSystem.bagMgr.GetBagSystem(NetId).GetMoney();
            photonView.RPC("RpcOwnerPickUp", PhotonTargets.MasterClient, item_id, cur_money);
        }

        private void NextItem()
        {
            // Bag selection changes are owner-only, as the bag is keyed by this hero's id.
            if (!IsOwner)
            {
                return;
            }
            ddSystem.bagMgr.NextBagItem(NetId);
        }
        private void PreItem()
        {
            if (!IsOwner)
            {
                return;
            }
            ddSystem.bagMgr.PreBagItem(NetId);
        }

        /// <summary>
        /// Owner-side item use. It is refused while fallen or when the next animator state is a hit
        /// reaction. One random seed drives the local use and is sent with the item id so other
        /// clients replay the same outcome. An id of -1 from the bag means nothing was used, and
        /// nothing is sent.
        /// </summary>
        [DoNotRename]
        private void UseItem()
        {
            if (!IsOwner)
            {
                return;
            }

            if (IsFellDown)
            {
                return;
            }
            if (anim.next_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedA") ||
                anim.next_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.beAttackedB"))
            {
                return;
            }
            int seed = Random.Range(-int.MaxValue, int.MaxValue - 1);
            int item_id = ddSystem.bagMgr.UseItem(NetId, seed);
            DamageInfo damageInfo = damageObject.GetComponent<DamageInfo>();
            damageInfo.action_name = "UseItem";
            damageInfo.attacker_team_type = MyTeamType;
            if (item_id != -1)
            {
                photonView.RPC("RpcEachUseItemExcepOwner", PhotonTargets.Others, item_id, seed);
            }
        }

        /// <summary>
        /// Picks the animation for the selected item. Potions drink, props either trap or activate
        /// depending on the prop, and supplies are used at once through UseItem. An empty slot does
        /// nothing.
        /// </summary>
        public void UseItemAnim()
        {
            BagSystem bagSys = ddSystem.bagMgr.GetBagSystem(NetId);
            Item item = bagSys.GetCurrentItem();
            if(item != null)
            {
                if (item is Potion)
                {
                    anim.DrinkPotion();
                }
                else if(item is Props)
                {
                    if (item.GetComponent<PropActive>().isNeedTrap)
                    {
                        anim.Trapped();
                    }
                    else
                    {
                        anim.ActiveItem();
                    }
                }
                else if (item is Supply)
                {
                    UseItem();
                }
            }
        }

        /// <summary>
        /// Owner only. Normally it discards the selected item and tells the other clients its id.
        /// With isDropCoin, and only while money is above 0, it asks the master to drop a coin and
        /// takes one coin from the bag.
        /// </summary>
        public void DiscardItem(bool isDropCoin)
        {
            if (!IsOwner)
            {
                return;
            }
            if (false == isDropCoin)
            {
                int item_id = ddSystem.bagMgr.DiscardItem(NetId);
                if (item_id != -1)
                {
                    photonView.RPC("RpcEachDiscardItemExceptOwner", PhotonTargets.Others, item_id);
                }
            }
            else
            {
                if (ddSystem.bagMgr.GetBagSystem(NetId).GetMoney() > 0)
                {
                    photonView.RPC("RpcDropCoin", PhotonTargets.MasterClient);
                    ddSystem.bagMgr.GetBagSystem(NetId).AddMoneyOnServer(-1, true);
                }
            }
        }
        /// <summary>
        /// With no mantle the hero counts as visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (mantle == null)
                {
                    return true;
                }
                return mantle.isVisible;
            }
        }

        /// <summary>
        /// Besides the base swap, it refreshes the mantle's weapon, records the new weapon under
        /// this player's id, and cancels any pending bow dodge left from the old weapon.
        /// </summary>
        public override Equipment ChangeWeapon(Equipment newWeapon)
        {
            Equipment oldWeapon = base.ChangeWeapon(newWeapon);
            if (mantle != null)
            {
                mantle.RefreshWeapon();
            }

            StatisticsData.Instance.GetStatisticsPersonalData(UserUniqueID).ChangeWeapon(newWeapon);

            isBowDodging = false;
            return oldWeapon;
        }
        public override Equipment ChangeArmor(Equipment newArmor)
        {
            Equipment oldArmor = base.ChangeArmor(newArmor);

            StatisticsData.Instance.GetStatisticsPersonalData(UserUniqueID).ChangeArmor(newArmor);

            return oldArmor;
        }
        public override void EmptyHand()
        {
            base.EmptyHand();
            StatisticsData.Instance.GetStatisticsPersonalData(UserUniqueID).ChangeWeapon(null);
        }

        /// <summary>
        /// Cuts a conversation from the hero's side. Both the focused and the previous NPC are told
        /// to interrupt. With a focused NPC, EndTalk2NPC also frees it on the master.
        /// </summary>
        public void InterruptTalking()
        {
            m_isTalking = false;
            other_input = false;
            if (m_focusNpc != null)
            {
                m_focusNpc.GetComponent<NpcFunction>().InterruptTalking();
                EndTalk2NPC();
            }
            if (oldFocusNpc != null)
            {
                oldFocusNpc.GetComponent<NpcFunction>().InterruptTalking();
            }
        }

        /// <summary>
        /// Without an NpcFunction the focus is dropped. A free NPC is requested from the master. If
        /// the NPC already lists this hero as its target, the owner resumes talking locally, and
        /// leaves talk mode again when the NPC reports it is not talking.
        /// </summary>
        private void Talking2Npc()
        {
            NpcFunction npc_func = m_focusNpc.GetComponent<NpcFunction>();
            if (npc_func == null)
            {
                m_focusNpc = null;
                return;
            }
            ToIdleState();

            if (npc_func.isCanTalk())
            {
                photonView.RPC("RpcTalkingNpcOnServer", PhotonTargets.MasterClient, m_focusNpc.entity.NetId);
            }
            else if (npc_func.TalkingTargetId.Equals(NetId) && IsOwner)
            {
                m_isTalking = true;
                other_input = true;
                npc_func.Talking(npc_func.transform.localPosition.x > transform.localPosition.x);
                Npc npc = npc_func.GetComponent<Npc>();
                if (!npc.m_isTalking)
                {
                    m_isTalking = false;
                    other_input = false;
                    EndTalk2NPC();
                }
            }
            else
            {
                if (m_isTalking)
                {
                    m_isTalking = false;
                }
            }
        }

        /// <summary>
        /// Ends the local talk, then broadcasts RpcEndTalk2NPC only if an NPC is still in focus.
        /// </summary>
        public void EndTalk2NPC()
        {
            EndTalking();
            other_input = false;
            HideTips();
            m_isTalking = false;
            if (m_focusNpc != null)
            {
                photonView.RPC("RpcEndTalk2NPC", PhotonTargets.All, m_focusNpc.entity.NetId);
            }
        }

        /// <summary>
        /// Creates the bubble if needed and plays its appear animation.
        /// </summary>
        public void ShowTip()
        {
            if (null != talkingTips)
            {
                AddTipObj(talkingTips);
                tipBox.GetComponent<Animator>().Play("dialogBox_appear");//显示的动画
            }
        }

        /// <summary>
        /// Creates the bubble only once per hero; later calls reuse it.
        /// </summary>
        public void AddTipObj(GameObject obj)
        {
            if (null == tipBox)
            {
                tipBox = Instantiate(obj) as GameObject;
                tipBox.transform.parent = tip.transform;
                tipBox.transform.localPosition = new Vector3(0, 0, -0.1f);
                tipBox.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
        }

        /// <summary>
        /// Plays the disappear animation only while the bubble is in its appear state, so repeated
        /// hides do not restart it.
        /// </summary>
        public void HideTips()
        {
            if (null != tipBox)
            {
                Animator temp = tipBox.GetComponent<Animator>();
                if (temp != null)
                {
                    AnimatorStateInfo info = temp.GetCurrentAnimatorStateInfo(0);
                    if (info.fullPathHash == Animator.StringToHash("Base Layer.dialogBox_appear"))
                    {
                        temp.Play("dialogBox_disappear", 0, 0);
                    }
                }
            }

        }

        public void OwnerInteractionWithNpc()
        {
            // Owner only; it asks the master to run the focused NPC's function for this hero.
            if (IsOwner)
            {
                photonView.RPC("RpcInteractionWithNpc", PhotonTargets.MasterClient, m_focusNpc.entity.NetId);
            }
        }
        public bool IsJumping
        {
            get
            {
                return m_isJumping;
            }
        }


        /// <summary>
        /// Starts a jump from the body's current local height. The owner sends that height so
        /// remote copies animate the same arc.
        /// </summary>
        public void Jump()
        {
            m_isJumping = true;
            jumpTimer = 0.0f;
            origin_delta_y = m_NoumenonTransform.localPosition.y;
            if (IsOwner)
            {
                photonView.RPC("RpcJump", PhotonTargets.Others, origin_delta_y);
            }
        }
        

        /// <summary>
        /// Remote start of a jump. It crossfades into jump, resets the arc to 0.5 s and 1 high,
        /// stops position sync from changing the animation while airborne, and resets the wing
        /// state.
        /// </summary>
        [PunRPC]
        void RpcJump(float noumenon_y)
        {
            anim.animator.CrossFade("jump", LastFlyEndInertia_time, 0, 1);
            m_isJumping = true;
            jumpTimer = 0.0f;
            jumpTime = 0.5f;
            jumpHeight = 1f;
            origin_delta_y = noumenon_y;
            IsNeedChangeAnimWhenSyncPos = false;

            isPressedJump = false;
            isWingsTrigger = false;
            isWingsTriggerEnd = true;
            Debug.LogWarning("RpcJump");
        }

        /// <summary>
        /// Overrides the arc for the current jump; landing in Jump(float) restores 1 and 0.5.
        /// </summary>
        public void SetOnceJumpHeightAndTime(float h, float t)
        {
            jumpHeight = h;
            jumpTime = t;
        }

        /// <summary>
        /// Starts at the apex (t / 2) from base height 0.32, so the hero only falls. With h 2 and t
        /// 1, the body starts 2 above 0.32 and lands 0.5 s later.
        /// </summary>
        public void SetJumpToGround(float h, float t)
        {
            anim.jump();
            m_isJumping = true;
            jumpTimer = t / 2f;
            origin_delta_y = 0.32f;
            jumpHeight = h;
            jumpTime = t;
        }

        bool isNeedShowJumpSmoke = false;
        [System.NonSerialized]
        public ShopVIPCard vip_card;
        public ShopGoldTooth gold_tooth;
        public Refresher refresher;
        protected DictionaryOfGameLanguageAndString notEnoughMoneyDialog;
        /// <summary>
        /// Defaults for each new jump, restored on landing.
        /// </summary>
        float jumpTime = 0.5f;
        float jumpHeight = 1.0f;

        public InvisibleMantle mantle;
        [System.NonSerialized]
        public GameObject tipBox;
        public GameObject talkingTips;


        private bool isPressedJump = false;
        private void DoubleJump()
        {
            // Owner only, and once per jump: isWingsTrigger stays set until landing.
            if (!isWingsTrigger && IsOwner)
            {
                photonView.RPC("RpcDoubleJump", PhotonTargets.All);
            }
        }

        bool isWingsTrigger = false;
        bool isWingsTriggerEnd = true;
        /// <summary>
        /// Keeps the current height while switching to a longer, higher arc. Jump time grows 1.8
        /// times, height scales by the wings' percent, and asin recomputes jumpTimer so the new arc
        /// passes through the present height on its rising half. With percent 1.5 at 0.125 of 0.5:
        /// sin(0.25π) ≈ 0.707, divided by 1.5 ≈ 0.471, new time 0.9, and new timer asin(0.471) ×
        /// 0.9 / π ≈ 0.14.
        /// </summary>
        [PunRPC]
        private void RpcDoubleJump()
        {
            Debug.LogWarning("RpcDoubleJump");
            isPressedJump = true;
            isWingsTrigger = true;
            isWingsTriggerEnd = false;
            float heightValue = Mathf.Sin(jumpTimer / jumpTime * Mathf.PI);
            float value_asin = heightValue / demonWings.jumpHeight_percent;
            jumpTime *= 1.8f;
            jumpTimer = Mathf.Asin(value_asin) * jumpTime / Mathf.PI;
            if (jumpTimer > jumpTime * 0.5f)
            {
                jumpTimer -= (jumpTimer - jumpTime * 0.5f) * 2;
            }
            jumpHeight *= demonWings.jumpHeight_percent;
            demonWings.Trigger();
        }

        private bool m_isJumping = false;
        private float jumpTimer;
        private float origin_delta_y;
        protected float airMoveSpeed;

        /// <summary>
        /// Follows a sine arc: height = sin(jumpTimer / jumpTime × π) × jumpHeight above
        /// origin_delta_y, peaking at half time, so with the defaults the body is 1 high at 0.25 s.
        /// Holding jump with triggered wings slows the clock to 65%. z follows the height times
        /// 0.57735.
        /// </summary>
        protected void Jump(float deltaTime)
        {
            if (isPressedJump && demonWings != null && isWingsTrigger)
            {
                deltaTime *= 0.65f;//翅膀上升高度变大
            }
            float delta_height = Mathf.Sin(jumpTimer / jumpTime * Mathf.PI) * jumpHeight;

            float h = delta_height + origin_delta_y;
            Vector3 pos = m_NoumenonTransform.localPosition;
            pos.y = h;
            pos.z = h *0.57735f;
            m_NoumenonTransform.localPosition = pos;
            
            // The wing effect ends at 70% of the jump time.
            if (isWingsTrigger && jumpTimer >= jumpTime * 0.7f && !isWingsTriggerEnd)
            {
                isWingsTriggerEnd = true;
                demonWings.TriggerEnd();
            }

            // On landing, only the owner snaps the body back to the take-off height. A hero that
            // moved since last frame lands into move; otherwise only the owner switches to idle.
            // The arc and wing state then reset, and a pending Titan stomp fires.
            if (jumpTimer > jumpTime)
            {
                m_isJumping = false;
                if (IsOwner)
                {
                    Vector3 temp = m_NoumenonTransform.localPosition;
                    temp.y = origin_delta_y;
                    temp.z = 0;
                    m_NoumenonTransform.localPosition = temp;
                }

                Vector3 cur_posi = transform.localPosition;
                Vector3 last_posi = moveHandler.lastFrame_pos;
                if (cur_posi.x != last_posi.x || cur_posi.y != last_posi.y)
                {
                    bool attack_flag = m_Animator.GetBool("a");
                    if (!attack_flag && !anim.isJumpAttack())
                    {
                        anim.animator.CrossFade("move", FloatDefautTime);
                    }
                    anim.jump_to_move();
                }
                else
                {
                    if (IsOwner)
                    {
                        bool attack_flag = m_Animator.GetBool("a");
                        if (!attack_flag && !anim.isJumpAttack())
                        {
                            anim.animator.CrossFade("idle", FloatDefautTime);
                        }

                        anim.jump_to_idle();
                    }
                }

                //当跳回原地时，还原初始数据
                jumpHeight = 1.0f;
                jumpTime = 0.5f;
                IsNeedChangeAnimWhenSyncPos = true;

                isWingsTrigger = false;

                if (IsTitanStompTrigger)
                {
                    IsTitanStompTrigger = false;
                    titanStomp.Trigger();
                }

            }
            // Jump attacks advance the clock at 70%, which stretches the arc.
            if (!anim.isJumpAttack())
            {
                jumpTimer += deltaTime;
            }
            else
            {
                jumpTimer += deltaTime * 0.7f;
            }

            // While flight is triggered, the clock is frozen at the apex and flyTimer drains. When
            // it runs out, the arc resumes and the hero falls.
            float one_half = jumpTime * 0.5f;
            if (isTriggerFly && jumpTimer > one_half)
            {
                jumpTimer = one_half;
                isFlying = true;
                flyTimer -= deltaTime;
                if (flyTimer < 0)
                {
                    isTriggerFly = false;
                }
            }
            else
            {
                isFlying = false;
            }
        }

        /// <summary>
        /// Scatters ten landing puffs within ±0.8 on x and -0.3 to 0.2 on y around the hero.
        /// </summary>
        IEnumerator ShowFog(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            for (int i = 0; i < 10; i++)
            {
                GameObject jumpEffectObj = ddSystem.effectsMgr.getEffectByName("JumpOnGroundEffect", this.transform.localPosition, 5);
                float x = UnityEngine.Random.Range(-0.8f, 0.8f);
                float y = UnityEngine.Random.Range(-0.3f, 0.2f);
                Vector3 effect_pos = this.transform.localPosition;
                effect_pos.x += x;
                effect_pos.y += y;
                jumpEffectObj.transform.localPosition = effect_pos;
            }
        }

        /// <summary>
        /// 角色空中移动
        /// </summary>
        /// <param name="input"></param>
        protected void MoveInAir(InputController.KeyType input)
        {
            // Air speed is at least 70% of MoveSpeed, so a jump from standing still can still
            // drift, and vertical drift is 70% of that. During a jump attack, horizontal input
            // cannot push against the facing: the offset is zeroed instead of turning.
            bool isJumpAttack = anim.isJumpAttack();
            HeroStatePun hero_state = (HeroStatePun)entity_state;
            airMoveSpeed = hero_state.hero_move_speed > MoveSpeed * 0.7f ? hero_state.hero_move_speed : MoveSpeed * 0.7f;

            switch (input)
            {
                case InputController.KeyType.Up:
                    {
                        moveHandler.offset_y += airMoveSpeed*0.7f;
                    }
                    break;
                case InputController.KeyType.Down:
                    {
                        moveHandler.offset_y -= airMoveSpeed*0.7f;
                    }
                    break;
                case InputController.KeyType.Left:
                    {
                        if (!isJumpAttack)
                        {
                            moveHandler.offset_x -= airMoveSpeed;
                            if (moveHandler.offset_x<0 && getDir() > 0)
                            {
                                moveHandler.needTurn = true;
                            }
                            else
                            {
                                moveHandler.needTurn = false;
                            }
                        }
                        else
                        {
                            moveHandler.offset_x -= airMoveSpeed;
                            if (moveHandler.offset_x * getDir() < 0)
                            {
                                moveHandler.offset_x = 0;
                            }
                        }
                    }
                    break;
                case InputController.KeyType.Right:
                    {
                        if (!isJumpAttack)
                        {
                            moveHandler.offset_x += airMoveSpeed;
                            if (moveHandler.offset_x>0 && getDir() < 0)
                            {
                                moveHandler.needTurn = true;
                            }
                            else
                            {
                                moveHandler.needTurn = false;
                            }
                        }
                        else
                        {
                            moveHandler.offset_x += airMoveSpeed;
                            if (moveHandler.offset_x * getDir() < 0)
                            {
                                moveHandler.offset_x = 0;
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Also sets movement permission: a jump attack blocks moving, and any other state allows
        /// it.
        /// </summary>
        protected bool IsJumpAttack()
        {
            if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.jump_attack"))
            {
                CanNotMove();
                return true;
            }
            CanMove();
            return false;
        }
        public bool isTriggerFly { get; private set; }
        public bool isFlying { get; private set; }
        /// <summary>
        /// Arms flight for the given seconds and starts a jump if the hero is grounded, since
        /// flight holds the apex of a jump arc.
        /// </summary>
        public void StartFly(float time)
        {
            flyTimer = time;
            isTriggerFly = true;
            if (!m_isJumping)
            {
                Jump();
            }
        }

        public void becomeCocoon()
        {
            // Owner only, and only from a plain living hero: not fallen and in no other form.
            // isCocoon is set before the network spawn, so a second call is refused while the
            // spawn is pending. The spawn's data carries this hero's id.
            if (!IsOwner)
            {
                return;
            }

            if (IsFellDown)
            {
                return;
            }

            if (isCocoon)
            {
                return;
            }

            if (isAnimal)
            {
                return;
            }

            if (isWolf)
            {
                return;
            }

            if (isDemon)
            {
                return;
            }

            if (IsAlive == false)
            {
                return;
            }
            if (m_isTalking)
            {
                InterruptTalking();
            }

            isCocoon = true;

            EntityToken entityToken = new EntityToken();
            entityToken.sync_view_id = NetId;
            PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_cocoon_prefab_name, transform.position, Quaternion.identity, 0, entityToken.data);
        }

        bool isCocoon = false;
        CharacterCocoon chara_cocoon;
        /// <summary>
        /// Stores the cocoon's component and marks the hero as cocooned.
        /// </summary>
        public void SetCharacterCocoon(GameObject obj)
        {
            chara_cocoon = obj.GetComponent<CharacterCocoon>();
            isCocoon = true;
        }

        public void CharacterCocoonBreak()
        {
            isCocoon = false;
        }

        /// <summary>
        /// The transform that represents the hero on screen. When several flags are set, animal
        /// wins over werewolf, and werewolf over demon.
        /// </summary>
        public Transform ShowTransform
        {
            get
            {
                if (isAnimal)
                {
                    return chara_animal.transform;
                }
                if (isWolf)
                {
                    return chara_werewolf.transform;
                }
                if (isDemon)
                {
                    return chara_demon.transform;
                }
                return transform;
            }
        }

        /// <summary>
        /// 角色变成动物
        /// </summary>
        public void becomeAnimal(CharaAnimType animalType)
        {
            // Same guards as becomeCocoon. anim.idle() resets the hero's animation before the form
            // takes over. The animal type picks which networked prefab is spawned.
            if (!IsOwner)
            {
                return;
            }

            if (IsFellDown)
            {
                return;
            }

            if (isCocoon)
            {
                return;
            }

            if (isAnimal)
            {
                return;
            }

            if (isWolf)
            {
                return;
            }

            if (isDemon)
            {
                return;
            }

            if (IsAlive == false)
            {
                return;
            }
            if (m_isTalking)
            {
                InterruptTalking();
            }

            isAnimal = true;
            anim.idle();

            EntityToken entityToken = new EntityToken();
            entityToken.sync_view_id = NetId;

            if (animalType == CharaAnimType.CharaDog)
            {
                PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_dog_prefab_name, transform.position, Quaternion.identity, 0,entityToken.data);
            }
            else if (animalType == CharaAnimType.CharaFrog)
            {
                PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_frog_prefab_name, transform.position, Quaternion.identity, 0,entityToken.data);
            }
            else if (animalType == CharaAnimType.CharaShadow)
            {
                PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_nightmareShadow_prefab_name, transform.position, Quaternion.identity, 0,entityToken.data);
            }
            else if (animalType == CharaAnimType.CharaYoyo)
            {
                PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_yoyo_prefab_name, transform.position, Quaternion.identity, 0,entityToken.data);
            }
        }

        bool isAnimal = false;
        CharacterAnimal chara_animal;
        public void SetCharacterAnimal(GameObject animal)
        {
            chara_animal = animal.GetComponent<CharacterAnimal>();
            isAnimal = true;
        }

        public void AnimalOver()
        {
            isAnimal = false;
        }

        public void becomeWerewolf()
        {
            // Same guards as becomeCocoon; it spawns the werewolf form for this hero's id.
            if (!IsOwner)
            {
                return;
            }

            if (IsFellDown)
            {
                return;
            }

            if (isCocoon)
            {
                return;
            }

            if (isAnimal)
            {
                return;
            }

            if (isWolf)
            {
                return;
            }

            if (isDemon)
            {
                return;
            }

            if (IsAlive == false)
            {
                return;
            }
            if (m_isTalking)
            {
                InterruptTalking();
            }

            isWolf = true;
            anim.idle();

            EntityToken entityToken = new EntityToken();
            entityToken.sync_view_id = NetId;
            PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_werewolf_prefab_name, transform.position, Quaternion.identity, 0,entityToken.data);
        }

        bool isWolf = false;
        CharacterWereWolf chara_werewolf;
        public void SetCharacterWerewolf(GameObject werewolf)
        {
            chara_werewolf = werewolf.GetComponent<CharacterWereWolf>();
            isWolf = true;
        }

        /// <summary>
        /// Reports whether a werewolf component was attached, independent of isWolf.
        /// </summary>
        public bool isBecomeWolf()
        {
            return chara_werewolf != null;
        }

        /// <summary>
        /// Does nothing when no werewolf is attached.
        /// </summary>
        public void SetWereWolfDuration(float duration)
        {
            if (chara_werewolf != null)
            {
                chara_werewolf.duration = duration;
            }
        }

        public void WerewolfOver()
        {
            isWolf = false;
        }

        private bool isDemon = false;
        CharacterDemon chara_demon;

        public bool IsDemon
        {
            get
            {
                return isDemon;
            }
        }

        /// <summary>
        /// Unlike the other forms, this works from any state except already being a demon, death
        /// included. It spawns the demon form and broadcasts RpcReborn with the given HP fraction.
        /// </summary>
        public void becomeDemon(float revive_hp_percent)
        {
            if (!IsOwner)
            {
                return;
            }

            if (isDemon)
            {
                return;
            }
            if (m_isTalking)
            {
                InterruptTalking();
            }
            isDemon = true;
            anim.Revive();
            EntityToken entityToken = new EntityToken();
            entityToken.sync_view_id = NetId;
            PhotonNetwork.Instantiate(ddSystem.prefabsInNet.character_demon_prefab_name, transform.position, Quaternion.identity, 0,entityToken.data);
            photonView.RPC("RpcReborn",PhotonTargets.All,revive_hp_percent);
        }
        
        public void SetCharacterDemon(GameObject demon)
        {
            chara_demon = demon.GetComponent<CharacterDemon>();
            isDemon = true;
        }

        public void DemonOver()
        {
            isDemon = false;
        }

        /// <summary>
        /// Broadcasts a reborn at 0%. If the owner's hero is not alive, the floor in RpcReborn
        /// gives it 1 HP.
        /// </summary>
        public void DemonRecoverHero()
        {
            chara_demon.RecoverHero();
            photonView.RPC("RpcReborn",PhotonTargets.All,0F);
        }

        /// <summary>
        /// Rescue state. another_dying_hero is the teammate in range, and isSavingMan is set while
        /// this hero prays over them. isBeingSaved marks this hero as claimed by a rescuer: it is
        /// set on the master and cleared by RpcSaveOver or when the revive UI closes. effect_obj
        /// holds the revive effect, and isDie follows RpcHeroDie and the reborn RPCs.
        /// </summary>
        public GameObject character_saving_effect_prefab;
        private DictionaryOfGameLanguageAndString dyingHeroName;
        private DictionaryOfGameLanguageAndString dyingHeroIntro;
        private Hero another_dying_hero;
        private bool isSavingMan = false;
        [System.NonSerialized]
        public bool isBeingSaved = false;
        private GameObject effect_obj;
        private bool isDie = false;

        /// <summary>
        /// Both texts are read in this client's current language.
        /// </summary>
        public string GetDyingHeroName()
        {
            return dyingHeroName[GameSettingMgr.singleton.language];
        }

        public string GetDyingHeroIntro()
        {
            return dyingHeroIntro[GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// A different teammate in range opens the rescue tip. Clearing it while praying ends the
        /// rescue as a failure, and hides the tip if a teammate was set.
        /// </summary>
        public Hero AnotherDyingHero
        {
            get
            {
                return another_dying_hero;
            }
            set
            {
                if (value != null)
                {
                    if (another_dying_hero != value)
                    {
                        if (UIMgr.Instance.tipBoxMgr != null)
                        {
                            UIMgr.Instance.tipBoxMgr.ShowTips(this, value);
                        }
                    }
                }
                else
                {
                    if (isSavingMan)
                    {
                        SaveOver(false);
                    }

                    if (another_dying_hero != null)
                    {
                        if (UIMgr.Instance.tipBoxMgr != null)
                        {
                            UIMgr.Instance.tipBoxMgr.HideTips(this);
                        }
                    }
                }
                another_dying_hero = value;
            }
        }

        /// <summary>
        /// Owner-side start of a rescue. The target must be dead, no rescue may be running, and the
        /// hero must be idle. The master then decides through RpcCheckSaveMan.
        /// </summary>
        public void beginSaveMan()
        {
            if (!IsOwner)
            {
                return;
            }
            if (another_dying_hero == null)
            {
                return;
            }
            if (another_dying_hero.IsAlive)   // 期待友方角色已死
            {
                return;
            }
            if (isSavingMan)
            {
                return;
            }
            if (anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.idle"))
            {
                return;
            }
            Debug.LogWarning("RpcCheckSaveMan");
            photonView.RPC("RpcCheckSaveMan", PhotonTargets.MasterClient, another_dying_hero.NetId);
        }

        /// <summary>
        /// Opens the UI locally, then in online play asks the dying hero's clients to update theirs
        /// with the same seed.
        /// </summary>
        private void ShowReviveUI(int saver_id, int beSaver_id, int seed)
        {
            if (!IsOwner)
            {
                return;
            }
            ShowReviveUIOnClient(NetId, beSaver_id, seed);
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                return;
            }
            PhotonView beSaver_view = PhotonView.Find(beSaver_id);
            beSaver_view.RPC("RpcBeSaverShowReviveUI", PhotonTargets.All, saver_id, seed);
        }

        /// <summary>
        /// On the client that owns this instance, the dying hero's revive UI starts showing the
        /// rescuer. Called on the rescuer, that is the rescuer's client; called through
        /// RpcBeSaverShowReviveUI, it is the dying player's client. Other clients only hide the
        /// prompt tip.
        /// </summary>
        private void ShowReviveUIOnClient(int saver_id, int beSaver_id, int seed)
        {
            if (IsOwner)
            {
                PhotonView saver_view = PhotonView.Find(saver_id);
                PhotonView beSaver_view = PhotonView.Find(beSaver_id);
                if (beSaver_view != null && saver_view != null)
                {
                    UIMgr.Instance.reviveUIMgr.GetReviveUI(beSaver_view.name).ShowRevive(saver_view.GetComponent<Hero>(), seed);
                }
            }
            else
            {
                PhotonView beSaver_view = PhotonView.Find(beSaver_id);
                if (beSaver_view != null)
                {
                    UIMgr.Instance.reviveUIMgr.GetReviveUI(beSaver_view.name).HideTips();
                }
            }
        }

        /// <summary>
        /// Rescuer-side close. It runs the dying hero's local close directly, then in online play
        /// sends the same close to that hero's other copies.
        /// </summary>
        private void HideReviveUI(int beSaver_id, bool isSucceed)
        {
            if (!IsOwner)
            {
                return;
            }
            PhotonView beSaver_view = PhotonView.Find(beSaver_id);
            beSaver_view.GetComponent<Hero>().HideReviveUIOnClient(beSaver_id, isSucceed);
            if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
            {
                return;
            }
            beSaver_view.RPC("RpcHideReviveUIOnClient", PhotonTargets.Others, isSucceed);
        }

        /// <summary>
        /// Clears isBeingSaved on this copy, removes the revive effect if this client owns the
        /// hero, and reports success or failure to the revive UI.
        /// </summary>
        private void HideReviveUIOnClient(int beSaver_id, bool isSucceed)
        {
            PhotonView beSaver_view = PhotonView.Find(beSaver_id);
            isBeingSaved = false;
            ShowReviveEffect(false);

            if (isSucceed)
            {
                UIMgr.Instance.reviveUIMgr.GetReviveUI(beSaver_view.name).ReviveSucceed();
            }
            else
            {
                UIMgr.Instance.reviveUIMgr.GetReviveUI(beSaver_view.name).ReviveFailed();
            }
        }

        /// <summary>
        /// Owner only; it shows or hides the revive effect on every client.
        /// </summary>
        public void ShowReviveEffect(bool isShow)
        {
            if (!IsOwner)
            {
                return;
            }
            photonView.RPC("RpcShowReviveEffect", PhotonTargets.All, isShow);
        }

        /// <summary>
        /// Shows the revive effect on every client for 2 seconds, then hides it.
        /// </summary>
        private IEnumerator ShowReviveEffectPVPMode()
        {
            if (!IsOwner)
            {
                yield return null;
            }
            photonView.RPC("RpcShowReviveEffect", PhotonTargets.All, true);
            yield return new WaitForSeconds(2.0f);
            photonView.RPC("RpcShowReviveEffect", PhotonTargets.All, false);
        }

        /// <summary>
        /// Revives the teammate through its own view, so RpcReborn runs on the dying hero's copies
        /// with the UI's result as the HP fraction.
        /// </summary>
        private void SaveOtherReborn(float blood_percent)
        {
            if (!IsOwner)
            {
                return;
            }
            PhotonView dying_view = PhotonView.Find(another_dying_hero.NetId);
            dying_view.RPC("RpcReborn", PhotonTargets.All, blood_percent);
        }

        /// <summary>
        /// Cancels the rescue as a failure if the animator leaves pray and idle outside a
        /// transition, and ends it once pray has played through. With the emergency kit, the
        /// animator gets an extra half-frame update, so praying runs 1.5 times as fast.
        /// </summary>
        private void UpdateSaveMan()
        {
            if (!anim.animator.IsInTransition(0) && anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.pray") && anim.cur_stateInfo.fullPathHash != Animator.StringToHash("Base Layer.idle"))
            {
                isSavingMan = false;
                HideReviveUI(another_dying_hero.NetId, false);
                return;
            }
            if (anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.pray") && anim.cur_stateInfo.normalizedTime >= 1)
            {
                SaveOver(false);
            }
            if (isEmergencyMedicalKit == true && anim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.pray"))
            {
                anim.animator.Update(Time.deltaTime * 0.5f);
            }
        }

        /// <summary>
        /// Stops praying on this copy. The owner releases the dying hero on the master and closes
        /// the UI. Only a success clears AnotherDyingHero, so after a failure the same teammate
        /// stays targeted.
        /// </summary>
        public void SaveOver(bool isSucceed)
        {
            anim.StopPray();
            isSavingMan = false;
            if (IsOwner && another_dying_hero != null)
            {
                photonView.RPC("RpcSaveOver", PhotonTargets.MasterClient, another_dying_hero.NetId);
                HideReviveUI(another_dying_hero.NetId, isSucceed);
                if (isSucceed)
                {
                    AnotherDyingHero = null;
                }
            }
        }

        /// <summary>
        /// Only PickUp reads a result from the revive UI; any other key leaves it at 0 and ends the
        /// rescue as a failure. A positive result revives the teammate with that HP fraction and
        /// grants the rescue achievements.
        /// </summary>
        private void SaveManInput(InputController.KeyType key)
        {
            float result = 0;
            if (key == InputController.KeyType.PickUp)
            {
                result = UIMgr.Instance.reviveUIMgr.GetReviveUI(another_dying_hero.name).GetReveiveResult();
            }
            if (result > 0)
            {
                SaveOtherReborn(result);
            }
            SaveOver(result > 0);
            if (result > 0 && IsOwner)
            {
                ddSystem.achievementMgr.GainAchievement(AchievementType.Pray);
                ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Rescue_Expert,1);
            }
        }

        /// <summary>
        /// 角色死亡重载
        /// 因防止角色依然有掉落物彩蛋，角色当前时间无法死亡
        /// 且游戏结束调用check_game_lose有依赖
        /// </summary>
        public bool IsDie { get { return isDie; } }
        /// <summary>
        /// Only the owner broadcasts. Every copy then dies through RpcHeroDie, which calls
        /// base.die.
        /// </summary>
        public override void die()
        {
            if (isDie)
            {
                return;
            }

            if (IsOwner)
            {
                photonView.RPC("RpcHeroDie", PhotonTargets.All);
            }
        }

        /// <summary>
        /// Owner only; it broadcasts the revive with the given HP fraction.
        /// </summary>
        public void Reborn(float hp_percent)
        {
            if (!IsOwner)
            {
                return;
            }
            photonView.RPC("RpcReborn", PhotonTargets.All, hp_percent);
        }

        /// <summary>
        /// Local revive used with props. It hides the body collider for 2.1 s, restores
        /// hittability, sets the animator's iDead to 1, and puts the body back at bodyHeight.
        /// </summary>
        public void RebornWithProps()
        {
            SetBodyColliderHideTime(2.1F);
            m_isCalculHardValue = true;
            SetIsCanBeAttacked(true);
            anim.SetIntParament("iDead", 1);
            Vector3 temp = m_NoumenonTransform.localPosition;
            temp.y = bodyHeight;
            m_NoumenonTransform.localPosition = temp;

            StartCanNotBeAttacked(false);
        }


        /// <summary>
        /// Any client may call this; every client then adds the HP to its copy.
        /// </summary>
        public void RecoverHp(int hp)
        {
            photonView.RPC("RpcRecoverHp", PhotonTargets.All,hp);
        }

        public void ChangeDifficultyModeInGame(GameDifficultyMode.DifficultyMode difficulty)
        {
            // Owner only; every client then applies the mode through
            // RpcChangeDifficultyModeInGame.
            if (IsOwner)
            {
                Debug.LogWarning(difficulty);
                photonView.RPC("RpcChangeDifficultyModeInGame", PhotonTargets.All, difficulty);
            }
        }

        //control parameters
       
        public InControl.InputDevice GetInputDevice()
        {
            // Online, the first configured controller slot is used; locally, the slot for this
            // hero's player index. Keyboard, a slot beyond the connected devices, or a non-owner
            // gives null.
            if (IsOwner)
            {              
                ControllerType index = ControllerType.Controller_1;
                if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
                {
                    index = GameSettingMgr.singleton.type_list[0];
                }
                else
                {
                    index = GameSettingMgr.singleton.type_list[player_index];
                }
                InControl.InputDevice device = null;
                switch (index)
                {
                    case ControllerType.KeyBoard:
                        break;
                    default:
                        device = InControl.InputManager.Devices.Count > (int)index ? InControl.InputManager.Devices[(int)index] : null;
                        break;

                }
                return device;
            }
            return null;
        }
        /// <summary>
        /// Rumbles this owner's controller through the joystick controller, passing whatever
        /// GetInputDevice returned.
        /// </summary>
        [DoNotRename]
        public void ShakeJoystick(float shakeTime)
        {
            if (IsOwner)
            {
                InControl.InputDevice device = GetInputDevice();
                {
                    ddSystem.joystickCtrl.ShakeJoystick(device, shakeTime);
                }
            }
        }
        [DoNotRename]
        public void ShakeJoystickSoft(float shakeTime)
        {
            if (IsOwner)
            {
                InControl.InputDevice device = GetInputDevice();
                ddSystem.joystickCtrl.SoftShakeJoystick(device, shakeTime);
            }
        }

        private InputDirValue inputDirValue;
        public InputDirValue InputDirValue
        {
            get { return inputDirValue; }
            set { inputDirValue = value; }
        }
        /// <summary>
        /// The camera controller is looked up on the main camera the first time it is needed.
        /// </summary>
        [DoNotRename]
        private void ShakeCameraSelf()
        {
            if (IsOwner)
            {
                if (ddSystem.camCtrl == null)
                {
                    ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();
                }
                ddSystem.camCtrl.Shake();
            }
        }
        [DoNotRename]
        private void ShakeCameraSoft()
        {
            if (IsOwner)
            {
                if (ddSystem.camCtrl == null)
                {
                    ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();
                }
                ddSystem.camCtrl.SoftShake();
            }
        }

        /// <summary>
        /// Parses time_amount as two numbers split by an underscore, with the invariant culture so
        /// the dot is the decimal separator on any locale. For example, "0.3_0.1" shakes for 0.3
        /// with amount 0.1.
        /// </summary>
        [DoNotRename]
        private void ShakeCameraWithPara(string time_amount)
        {
            if (IsOwner)
            {
                string[] array = time_amount.Split('_');
                float shakeTime = float.Parse(array[0], System.Globalization.CultureInfo.InvariantCulture);
                float shakeAmount = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
                if (ddSystem.camCtrl == null)
                {
                    ddSystem.camCtrl = Camera.main.GetComponent<CameraCtrl>();
                }
                ddSystem.camCtrl.Shake(shakeTime, shakeAmount);
            }
        }

        /// <summary>
        /// Falling cancels the jump and flight and interrupts any talk.
        /// </summary>
        protected override void FellDown(Vector3 fellDownDir, float fellDownDis, int hardValue, float fellDownHeight = 0.8f)
        {
            base.FellDown(fellDownDir,fellDownDis,hardValue,fellDownHeight);
            m_isJumping = false;
            isTriggerFly = false;
            isFlying = false;
            if (m_isTalking)
            {
                InterruptTalking();
            }
        }
        /// <summary>
        /// An airborne hero does not shake.
        /// </summary>
        protected override void ToShaking()
        {
            if (!m_isJumping)
            {
                base.ToShaking();
            }
        }

        //对话框

        [System.NonSerialized]
        public bool isShowDialogListUI = false;
        /// <summary>
        /// Input vector for the chat list, created in Start alongside inputDirValue.
        /// </summary>
        private InputDirValue dialogInputDirValue;
        public InputDirValue DialogInputDirValue
        {
            get { return dialogInputDirValue; }
            set { dialogInputDirValue = value; }
        }

        private float showDialogLongPressTimer = 0;
        private DialogMsgUI dialogMsgUI;

        /// <summary>
        /// Clears the chat-list flag, so hero actions accept keys again, and hides the panel if
        /// there is one.
        /// </summary>
        public void HideDialogMsgUI()
        {
            isShowDialogListUI = false;
            if (dialogMsgUI != null)
            {
                dialogMsgUI.Hide();
            }
        }

        /// <summary>
        /// Skips when the current chat panel's object name already contains the language.
        /// Otherwise, in online PVE, it loads that language's prefab, parents it under the other-UI
        /// canvas, and keeps it hidden with this hero as its owner.
        /// </summary>
        public void InstantiateDialogList()
        {
            if (dialogMsgUI != null)
            {
                if (dialogMsgUI.gameObject.name.Contains(GameSettingMgr.singleton.language.ToString()))
                {
                    return;
                }
            }
            if ((GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer && GameSettingMgr.singleton.gameMode == GameMode.PVE))
            {
                string dialog_list_path = "UI/Game/DialogList_" + GameSettingMgr.singleton.language;
                GameObject temp = Resources.Load(dialog_list_path) as GameObject;
                dialogMsgUI = Instantiate(temp).GetComponent<DialogMsgUI>();
                dialogMsgUI.transform.SetParent(UIMgr.Instance.otherUICanvas);
                dialogMsgUI.transform.localScale = Vector3.one;
                dialogMsgUI.Hide();
                dialogMsgUI.owner = this;
            }
        }

        /// <summary>
        /// isResetHp makes ReSetHp run once. The coroutine handles let each daily debuff start only
        /// once and let StopDailyTask stop them.
        /// </summary>
        bool isResetHp = false;
        Coroutine incurableDiseaseCoroutine;
        Coroutine mpSurplusCoroutine;

        /// <summary>
        /// Equipping also waits for this hero's bag, which may not exist yet.
        /// </summary>
        protected override void InitBornEquip(int equip_id)
        {
            base.InitBornEquip(equip_id);
            StartCoroutine(InitBornEquipWaitBagInitOver(equip_id));
        }

        /// <summary>
        /// Polls every frame until this hero's bag exists and the equipment's view is found and
        /// initialised, then equips it without a pickup.
        /// </summary>
        IEnumerator InitBornEquipWaitBagInitOver(int equip_id)
        {
            while (true)
            {
                if (ddSystem.bagMgr.IsHadBag(NetId))
                {
                    PhotonView photonView = PhotonView.Find(equip_id);
                    if (photonView != null)
                    {
                        Equipment equipment = photonView.GetComponent<Equipment>();
                        if (equipment.IsInit)
                        {
                            equipment.GetWithoutPick(NetId);
                            break;
                        }
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Fills eight default lines in the order RpcSendDialog indexes them, 0 to 7.
        /// </summary>
        void GetDefaultDialog()
        {
            defaultDialogList.Add(UITextCtrl.Instance.dialog_0_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_1_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_2_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_3_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_4_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_5_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_6_str);
            defaultDialogList.Add(UITextCtrl.Instance.dialog_7_str);
        }

        public void KickBall()
        {
            football.HeroKickBall();
        }

        /// <summary>
        /// Broadcasts a PVP respawn. With 0 or less, each client rolls HP between initial_hp_min
        /// and initial_hp_max itself.
        /// </summary>
        public void RebornPVP(int rebornHp = 0)
        {
            photonView.RPC("RpcRebornPVP", PhotonTargets.All, rebornHp);
        }

        [PunRPC]
        protected void RpcRebornPVP(int rebornHp)
        {
            // Every copy resets HP, attack and defence to initial values before reviving. The
            // owner then revives like RpcReborn but keeps the HP set here, remote copies skip the
            // revive animation, and every copy hides the body collider for 4 s.
            if (rebornHp <= 0)
            {
                basicAttribute.HP = UnityEngine.Random.Range(initial_hp_min, initial_hp_max);
            }
            else
            {
                basicAttribute.HP = rebornHp;
            }

            basicAttribute.Attack = initial_attack;
            basicAttribute.Defence = initial_defence;
            initPropertiesInspector();
            rectifyPropertiesInspector();

            if (IsOwner)
            {
                if (IsAlive)
                {
                    return;
                }
                IsAlive = true;
                isDie = false;
                AnimatorSpeedFactor = 1.0f;
                isCanGameOver = true;
                m_isCalculHardValue = true;
                SetIsCanBeAttacked(true);
                m_NoumenonTransform.GetComponent<Collider2D>().enabled = true;
                BoxCollider2D collider = m_shadowTransform.GetComponent<BoxCollider2D>();
                Vector2 shadow_size = collider.size * 0.5f;
                if (shadow_size.x < 1.43f)
                {
                    shadow_size.x = 1.43f;
                }
                if (shadow_size.y < 0.385f)
                {
                    shadow_size.y = 0.385f;
                }
                collider.size = shadow_size;
                anim.Revive();
            }
            else
            {
                IsAlive = true;
                isDie = false;
                isCanGameOver = true;
                m_isCalculHardValue = true;
                SetIsCanBeAttacked(true);
                m_NoumenonTransform.GetComponent<Collider2D>().enabled = true;
                BoxCollider2D collider = m_shadowTransform.GetComponent<BoxCollider2D>();
                Vector2 shadow_size = collider.size * 0.5f;
                if (shadow_size.x < 1.43f)
                {
                    shadow_size.x = 1.43f;
                }
                if (shadow_size.y < 0.385f)
                {
                    shadow_size.y = 0.385f;
                }
                collider.size = shadow_size;
            }
            SetBodyColliderHideTime(4F);
        }

        //竞技场重生后，装备替换为随机武器防具
        public void PVPModeRebornChangeEquip()
        {
            // Master only. It creates a random weapon, or empties the hands when none comes back,
            // and a random armor. It tells every client to equip them by view id, then signals
            // completion; RpcPVPGetWeaponOver raises the flag after a further 0.5 s.
            if (!PhotonNetwork.isMasterClient)

            {
                return;
            }
            Equipment weapon = ddSystem.pvpMgr.pvpMode.CreateCharacterInitEquipment(Equipment.EquipType.WEAPON);
            if (null == weapon)
            {
                photonView.RPC("EmptyHandRPC", PhotonTargets.All);
            }
            else
            {
                photonView.RPC("RpcFindInitEquip", PhotonTargets.All, weapon.NetId);
            }
            Equipment armor = ddSystem.pvpMgr.pvpMode.CreateCharacterInitEquipment(Equipment.EquipType.ARMOR);
            photonView.RPC("RpcFindInitEquip", PhotonTargets.All, armor.NetId);

            photonView.RPC("RpcPVPGetWeaponOver", PhotonTargets.All);
        }

        public bool IsPVPGetWeaponOver { get; set; }

        [PunRPC]
        protected void RpcPVPGetWeaponOver()
        {
            StartCoroutine(DelayPVPGetWeaponOver());
        }

        IEnumerator DelayPVPGetWeaponOver()
        {
            yield return new WaitForSeconds(0.5f);
            IsPVPGetWeaponOver = true;
        }

        [PunRPC]
        protected void EmptyHandRPC()
        {
            EmptyHand();
        }

        /// <summary>
        /// Runs once per hero. Base HP and max HP take newhp. With curhp at 0 or less, the hero is
        /// filled to max before rectifying; otherwise the stats are rectified first and current HP
        /// is then set to curhp.
        /// </summary>
        public void ReSetHp(int newhp, int curhp = 0)
        {
            if (isResetHp)
            {
                return;
            }
            isResetHp = true;
            Debug.LogWarning("ReSetHp " + newhp + " " + curhp);
            basicAttribute.HP = newhp;
            propertiesInspector.maxHp = basicAttribute.HP;
            if (curhp <= 0)
            {
                propertiesInspector.CurrentHp = propertiesInspector.maxHp;
                rectifyPropertiesInspector();
            }
            else
            {
                rectifyPropertiesInspector();
                propertiesInspector.CurrentHp = curhp;
            }
        }

        /// <summary>
        /// A cocooned hero does not dash.
        /// </summary>
        protected override void UpdateDashFront()
        {
            if (isCocoon)
            {
                return;
            }
            else
            {
                base.UpdateDashFront();
            }
        }

        /// <summary>
        /// Any animal, werewolf or demon form always allows position sync; other states defer to
        /// the base rule.
        /// </summary>
        public override bool IsCanSyncPos()
        {
            if (isDemon)
            {
                return true;
            }
            if (isAnimal)
            {
                return true;
            }
            if (isWolf)
            {
                return true;
            }
            return base.IsCanSyncPos();
        }

        /// <summary>
        /// Only a grounded, living hero is forced to idle.
        /// </summary>
        public void ToIdleState()
        {
            if (!m_isJumping && IsAlive)
            {
                bool suc = anim.idle();
            }
        }

        /// <summary>
        /// For a remote copy, keeps playing move for a number of frames estimated from the distance
        /// to the synced position: frames = ceil(distance / MoveSpeed × 2 × 60), capped at 30. At
        /// 0.5 away with speed 5, that is 12 frames. Afterwards it idles if grounded and alive.
        /// </summary>
        IEnumerator DelayToIdleState()
        {
            Entity.EstimateSpeedData old_data = GetOldestStoredNetworkPosition();
            if (old_data != null)
            {
                float diff_dis = MyMath.DistanceYHalf(transform.position, entity_state.ent_pos);
                float diff_time = (float)(entity_state.time - old_data.time);
                if (diff_time > 1.0f)
                {
                    diff_time = 1.0f;
                }
                int wait_frame = Mathf.CeilToInt(diff_dis / MoveSpeed * 2 * 60);
                if (wait_frame > 30)
                {
                    wait_frame = 30;
                }
                while (wait_frame-- > 0)
                {
                    anim.move();
                    yield return new WaitForEndOfFrame();
                }
            }
            if (!m_isJumping && IsAlive)
            {
                bool suc = anim.idle();
            }
        }

        /// <summary>
        /// Tilts the dash 45 degrees when up or down is held beyond 0.4; facing right with up gives
        /// (0.707, 0.707). Otherwise dash_dir is left unchanged.
        /// </summary>
        [DoNotRename]
        private void EvtChangeDashDirBaseOnInput()
        {
            if (inputDirValue.up > 0.4f)
            {
                dash_dir = new Vector2((float)getDir(), 1).normalized;
            }
            else if (inputDirValue.down > 0.4f)
            {
                dash_dir = new Vector2((float)getDir(), -1).normalized;
            }
        }


        /// <summary>
        /// A stage change needs a living hero in no cocoon, werewolf or animal form, standing or
        /// moving.
        /// </summary>
        public bool IsCanChangeStage()
        {
            return !isCocoon && !isWolf && !isAnimal && IsAlive && (anim.isMoving() || anim.IsIdle());
        }

        /// <summary>
        /// Any open talk bubble is hidden after moving to the next stage.
        /// </summary>
        protected override void ToNextStageOver()
        {
            base.ToNextStageOver();
            HideTips();
        }

        /// <summary>
        /// Subtracts floor(maxHp × LastFlyEndInertia_time) from base HP, then rectifies the stats.
        /// </summary>
        public void DecreaseLife()
        {
            Debug.Log("DecreaseLife");
            int maxHP = propertiesInspector.maxHp;
            int decrease_health = (int)Mathf.Floor(maxHP * LastFlyEndInertia_time);
            basicAttribute.HP -= decrease_health;
            rectifyPropertiesInspector();
        }

        /// <summary>
        /// Adds the full current max HP to base HP; a max of 120 adds 120.
        /// </summary>
        public void IncreaseLife()
        {
            Debug.Log("IncreaseLife");
            int maxHP = propertiesInspector.maxHp;
            int increase_health = (int)Mathf.Floor(maxHP * 1f);//增加100%生命值
            basicAttribute.HP += increase_health;
            rectifyPropertiesInspector();
        }

        /// <summary>
        /// Bad-potion resistance is zeroed for this use only and restored afterwards, so the forced
        /// potion takes full effect. The clone is detached from its parent two frames later and
        /// kept across scene loads.
        /// </summary>
        public Potion UsePotionDaily(Potion.PotionType p_type)
        {
            int tmp_percent = badPotionResistPercent;
            badPotionResistPercent = 0;
            Potion p = ddSystem.potionMgr.GetPotionCloneByType(p_type);
            p.owner = this;
            int seed = Random.Range(-int.MaxValue, int.MaxValue - 1);
            p.UseItem(seed);
            badPotionResistPercent = tmp_percent;
            StartCoroutine(DelaySetPotionParent_Process(p));

            return p;
        }

        private IEnumerator DelaySetPotionParent_Process(Potion p)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            p.transform.parent = null;
            DontDestroyOnLoad(p.gameObject);
        }

        /// <summary>
        /// Waits 0.2 s and for this hero's bag, then gives the item to the hero on the server side.
        /// If asked to use it, it waits until the item is in the bag, then uses it with a new seed
        /// that the other clients receive.
        /// </summary>
        private IEnumerator DelayToAddItem(Item p, bool isUse = false)
        {
            if (!IsOwner)
            {
                yield return null;
            }
            if (IsFellDown)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.2f);
            BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(NetId);
            while (bagSystem == null)
            {
                yield return new WaitForSeconds(LastFlyEndInertia_time);
            }
            p.GetWithoutPickOnServer(NetId);
            if (!isUse)
            {
                yield break;
            }
            while (!bagSystem.IsInItemList(p))
            {
                yield return new WaitForSeconds(LastFlyEndInertia_time);
            }
            int seed = Random.Range(-int.MaxValue, int.MaxValue - 1);
            bagSystem.UseItem(p.NetId, seed);
            DamageInfo damageInfo = damageObject.GetComponent<DamageInfo>();
            damageInfo.action_name = "UseItem";
            damageInfo.attacker_team_type = MyTeamType;
            if (p.NetId != -1)
            {
                photonView.RPC("RpcEachUseItemExcepOwner", PhotonTargets.Others, p.NetId, seed);
            }
        }

        /// <summary>
        /// Starts once. Every 2 s, while hittable, alive and above half of max HP, it deals 1 HP
        /// with a small stagger. With max 100, HP 51 takes the hit and 50 does not.
        /// </summary>
        public void IncurableDisease()
        {
            if (incurableDiseaseCoroutine == null)
            {
                incurableDiseaseCoroutine = StartCoroutine(IncurableDiseaseIEnum());
            }
        }

        IEnumerator IncurableDiseaseIEnum()
        {
            while (true)
            {
                if (m_isCanBeAttacked && IsAlive)
                {
                    int cur_health = propertiesInspector.CurrentHp;
                    int half_health = (int)(propertiesInspector.maxHp * 0.5f);
                    if (cur_health > half_health)
                    {
                        BeAttackedByDebuff(1);
                        HardValueHandle(0, 0, new Vector3(-getDir(), 0, 0), 0.2f);
                    }
                }
                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// Starts once. Every 5 s it takes ceil(3% of max HP) but never drops the hero below 1 HP.
        /// Max 100 takes 3; at 2 HP the loss is capped to 1; at 1 HP nothing happens.
        /// </summary>
        public void MPSurplus()
        {
            if (mpSurplusCoroutine == null)
            {
                mpSurplusCoroutine = StartCoroutine(MPSurplusIEnum());
            }
        }

        IEnumerator MPSurplusIEnum()
        {
            while (true)
            {
                if (m_isCanBeAttacked && IsAlive)
                {
                    int cur_health = propertiesInspector.CurrentHp;
                    int max_health = propertiesInspector.maxHp;
                    if (cur_health > 1)
                    {
                        int subtraction_health = (int)Mathf.Ceil(max_health * 0.03f);
                        if (cur_health - subtraction_health < 1)
                        {
                            subtraction_health = cur_health - 1;
                        }
                        if (subtraction_health > 0)
                        {
                            BeAttackedByDebuff(subtraction_health);
                            HardValueHandle(0, 0, new Vector3(-getDir(), 0, 0), 0.2f);
                        }
                    }
                }
                yield return new WaitForSeconds(5f);
            }
        }

        /// <summary>
        /// Builds a critical chest hit sized at current plus white HP minus one, with hard value
        /// 100, pushing the hero away from the chest's side on x. It returns early if the
        /// collider's body has no Chest.
        /// </summary>
        public void ChestCollideDaily(Collider2D chest_collider)
        {
            AttackInfo attackInfo = new AttackInfo();
            Chest chest = chest_collider.attachedRigidbody.GetComponent<Chest>();
            if (chest == null)
            {
                return;
            }
            int dir = 1;
            if (transform.position.x < chest.transform.position.x)
            {
                dir = -1;
            }
            Vector3 hardValueDir = new Vector3(dir, 0, 0);
            attackInfo.origin_damage = propertiesInspector.CurrentHp + propertiesInspector.WhiteHp -1;
            attackInfo.hard_value = 100;
            attackInfo.isCritial = true;
            attackInfo.attacker = chest.transform;
            attackInfo.injurer = transform;
            attackInfo.isCanBeAttacked = true;
            attackInfo.real_damage = attackInfo.origin_damage;
            attackInfo.attack_dir = (dir > 0 ? DIR.RIGHT : DIR.LEFT);
            attackInfo.isFlyingObj = false;

            BeAttacked(attackInfo, dir, true);
            HardValueHandle(100, dir, hardValueDir, 0.5f);
        }

        /// <summary>
        /// Stops both debuff loops, and refills the hero if either was running. With the
        /// Bloodthirsty Curse task active, max HP is doubled and refilled and attack is halved,
        /// rounding up; 80 HP and 15 attack become 160 and 8.
        /// </summary>
        public void StopDailyTask()
        {
            bool stop = false;
            if (incurableDiseaseCoroutine != null)
            {
                StopCoroutine(incurableDiseaseCoroutine);
                incurableDiseaseCoroutine = null;
                stop = true;
            }
            if (mpSurplusCoroutine != null)
            {
                StopCoroutine(mpSurplusCoroutine);
                mpSurplusCoroutine = null;
                stop = true;
            }
            if (stop)
            {
                propertiesInspector.CurrentHp = propertiesInspector.maxHp;
                rectifyPropertiesInspector();
            }
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.BloodthirstyCurse))
            {
                propertiesInspector.maxHp = (int)Mathf.Ceil((float)(propertiesInspector.maxHp * 2));
                propertiesInspector.CurrentHp = propertiesInspector.maxHp;
                propertiesInspector.attack = (int)Mathf.Ceil(propertiesInspector.attack * 0.5f);
            }
            rectifyPropertiesInspector();
        }

        /// <summary>
        /// Reset to true by every reborn path.
        /// </summary>
        [System.NonSerialized]
        public bool isCanGameOver = true;

        private List<DictionaryOfGameLanguageAndString> defaultDialogList = new List<DictionaryOfGameLanguageAndString>();

        GameObject freeToBuyTipObj;
        /// <summary>
        /// When free buying is on and the focused ground item is for sale and not yet picked up,
        /// shows a tip under the hero, creating it on first need. In every other case the tip is
        /// hidden, not destroyed.
        /// </summary>
        public void UpdateCheckFreeBuy()
        {
            if (!IsFreeToBuy)
            {
                if (freeToBuyTipObj != null && freeToBuyTipObj.activeSelf)
                {
                    freeToBuyTipObj.SetActive(false);
                }
                return;
            }
            bool is_need_show = false;
            if (m_focusItemOnGround != null && !m_focusItemOnGround.isPickup && m_focusItemOnGround.IsForSale)
            {
                is_need_show = true;
            }
            if (is_need_show)
            {
                if (freeToBuyTipObj == null)
                {
                    freeToBuyTipObj = Instantiate(ddSystem.prefabsNotInNet.FreeToBuyTip_prefab) as GameObject;
                    freeToBuyTipObj.transform.parent = tip;
                    freeToBuyTipObj.transform.localScale = Vector3.one;
                    freeToBuyTipObj.transform.localRotation = Quaternion.identity;
                    freeToBuyTipObj.transform.localPosition = new Vector3(0, -1, -0.1f);
                    FreeToBuyTipObj freeToBuyTipObj_script = freeToBuyTipObj.GetComponent<FreeToBuyTipObj>();
                    freeToBuyTipObj_script.character = transform;
                    Vector3 temp2 = freeToBuyTipObj_script.transform.localScale;
                    Vector3 temp1 = freeToBuyTipObj_script.transform.localScale;
                    temp2.x = -1;
                    freeToBuyTipObj_script.normal_vec = temp1;
                    freeToBuyTipObj_script.turn_vec = temp2;
                }
                if (freeToBuyTipObj != null && !freeToBuyTipObj.activeSelf)
                {
                    freeToBuyTipObj.SetActive(true);
                }
            }
            else
            {
                if (freeToBuyTipObj != null && freeToBuyTipObj.activeSelf)
                {
                    freeToBuyTipObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A language change rebuilds the chat list in the new language.
        /// </summary>
        public override void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch (type)
            {
                case ObEventType.GameLanguageChange:
                    {
                        InstantiateDialogList();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes from language changes; the owner subscribed in Start.
        /// </summary>
        public override void ClearSelfFromSub()
        {
            GameLanguageChangeSub.GetInstance().removeObserver(this);
        }

        /// <summary>
        /// Removes this hero from the shared hero list if the system still exists.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (ddSystem != null)
            {
                ddSystem.heros.Remove(this);
            }
        }
    }
}
