/*
 * Represents a coin pickup worth value units of money. A local pickup updates statistics, plays a
 * sound and shows an effect on the hero. It then publishes a pickup event and credits the hero's
 * bag. For the local hero, or one holding a soul potion, it also starts a GetMoneyAnim from
 * CoinMgr's pool before removing itself. The isGetBefore flag is set on the master by
 * CoinDropSys.GetCoinDropFar and spread to all clients by an RPC in Start.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
    public class Coin : Item
    {
        /// <summary>
        /// 种类
        /// </summary>
        public CoinType type;

        /// <summary>
        /// 面额
        /// </summary>
        public int value;

        public int hotfix_type = 0;

        /// <summary>
        /// Not serialized, so each instance starts false; GetMoneyAnim reads it to skip turning the
        /// coin into soul.
        /// </summary>
        [System.NonSerialized]
        public bool isGetBefore = false;

        private Vector3 farPos = new Vector3(100f,100f,100f);
        
        /// <summary>
        /// 种类
        /// </summary>
        public enum CoinType{ 
            COIN,//铜钱
            BagOfCoins,//装满铜钱的袋子
            NewYearCoins,//古钱币
        }

        protected override void Start()
        {
            base.Start();
            // Only the master broadcasts. Unity runs Start after the spawning call returns, so a
            // flag set right after PhotonNetwork.Instantiate is already visible here.
            if (PhotonNetwork.isMasterClient && isGetBefore)
            {
                var func = new DDSystem.FuncRpcVoid(RpcSetIsGetBefore);
                DDSystem.Instance.CallRpcByViewID(PhotonTargets.All,func, NetId);
            }
        }

        public override void ReInit()
        {
            base.ReInit();
            // Clears the flag so a reused coin does not keep an earlier far drop's state.
            isGetBefore = false;
        }

        protected void RpcSetIsGetBefore() {
            isGetBefore = true;
        }

        public override bool PickUpOnLocal(int player_id)
        {
            Hero hero = PhotonView.Find(player_id).GetComponent<Hero>();
            if (hero == null)
            {
                return false;
            }
            owner = hero;

            IsSyncPos = false;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_coin.ToString(), false, false, true);

            string hero_name = hero.name;
            //Statistics	
            StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).pick_money += value;
            //Effects	
            GameObject gameObject;
            // A value of 1 or less shows the single-coin effect; 2 or more shows the bag effect.
            if (value <= 1)
            {
                gameObject = ddSystem.effectsMgr.getEffectByName("getMoneyEffect");
            }
            else
            {
                gameObject = ddSystem.effectsMgr.getEffectByName("getBagOfMoneyEffect");
            }
            if (gameObject != null)
            {
                gameObject.transform.parent = hero.transform;
                Vector3 pos = Vector3.zero;
                // Scatters the effect up to half a unit on x and z around the hero.
                pos.x = UnityEngine.Random.Range(-0.5f, 0.5f);
                pos.z = UnityEngine.Random.Range(-0.5f, 0.5f);
                gameObject.transform.localPosition = pos;
            }

            //money pick_event
            {
                MoneyPickInfo pickinfo = new MoneyPickInfo();
                pickinfo.num = value;
                pickinfo.picker = hero.transform;
                PickUpMoneySub.GetInstance().PickUpMoney(pickinfo);
            }

            BagSystem bagSys = ddSystem.bagMgr.GetBagSystem(hero.NetId);
            //计算钱的逻辑在服务端
            if (bagSys != null)
            {
                // Credits the full value on the server side; the client-side display is raised
                // later, one unit at a time, by GetMoneyFlyAnim.
                bagSys.AddMoneyOnServer(value, false);

                if (hero.IsOwner || owner.isHadSoulPotion)
                {
                    GetMoneyAnim moneyAnimObj = ddSystem.coinMgr.GetMoneyAnimObj();
                    // Projects the coin from the main camera to screen space, then back through
                    // the UI camera, so the animation starts where the coin was seen.
                    Vector3 move_to_money_start_pos = DDSystem.MainCamera.WorldToScreenPoint(this.transform.localPosition);
                    Vector3 pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(move_to_money_start_pos);
                    moneyAnimObj.isGetBefore = isGetBefore;
                    moneyAnimObj.transform.SetParent(UIMgr.Instance.gameUICanvas.transform);
                    moneyAnimObj.transform.position = pos;
                    moneyAnimObj.transform.localScale = Vector3.one;
                    moneyAnimObj.transform.SetAsFirstSibling();
                    // Giving the owner arms GetMoneyAnim.Update, which returns early while owner
                    // is null.
                    moneyAnimObj.SetImage(value, hero);
                }
            }

            // Achievements are counted after the coin is removed, and only on the client that owns
            // the picking hero.
            DestorySelf();

            //成就事件	
            if (owner.IsOwner)
            {
                if (value > 0)
                {
                    ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.A_Private_Coffer, value);
                }
                if (value > 0)
                {
                    ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Banker, value);
                }

            }

            return true;
        }
    }
}
