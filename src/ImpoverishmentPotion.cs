/*
 * A seeded roll against the resist percent decides whether the potion works. If it is not
 * resisted, any active poverty and wealth potions in the owner's bag are cleared. A companion is
 * then spawned half a unit against the owner's facing, and the base drink begins the ticks. Each
 * tick draws a new interval, and with money_drop_prob percent chance it removes drop_money_prob
 * percent of the money plus one.
 */
using UnityEngine;

namespace Solvenex{
	//贫穷药水   随机丢钱包中的钱
	public class ImpoverishmentPotion : Potion {
		public int drop_money_prob = 10;
		public GameObject GodOfPoor_prefab;
		private GameObject godOfPoorObj;
		public int money_drop_prob = 50;
		private float takeEffectInterVal = 3f;
		protected override void Start ()
		{
			base.Start ();
		}
		
		protected override void DrinkPotion (int seed)
		{
            if (owner == null) return;
			Random.State state = Random.state;
			Random.InitState(seed);
			int p = Random.Range(0,100);
			Random.state = state;
			if(p < owner.badPotionResistPercent){
                ShowResistDrinkTips();
			}else{
				isUsing = false;
                //解决贫穷药水和大富翁滴药水效果的冲突
                ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(Potion.PotionType.Potion_of_Impoverishment);
                ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(Potion.PotionType.Strong_Impoverishment_potion);
                ddSystem.bagMgr.GetBagSystem(owner.NetId).CleanUsingPotionByType(Potion.PotionType.Weatlthy_Potion);

				isUsing = true;
				if(owner.IsAlive)
					owner.Talking(GetUseDialog(),true,false,false);
				godOfPoorObj = GameObject.Instantiate(GodOfPoor_prefab) as GameObject;
				Vector3 pos = owner.transform.position;
				pos.x -= owner.getDir() * 0.5f;
				godOfPoorObj.transform.position = pos;
				godOfPoorObj.GetComponent<GodOfWeathCtrl>().owner = owner;
				base.DrinkPotion (seed);
			}
		}
		
		[OPS.Obfuscator.Attribute.DoNotRename]
		protected override void TakeEffect ()
		{
			if (owner.Update_To_Next_Stage) {
				return;				
			}

			Random.State state = Random.state;
			Random.InitState(Sync_Seed);
			// The interval is drawn between 1.8 and 3 seconds. Only the owner advances Sync_Seed,
			// so the next tick's draws follow the new seed.
			takeEffect_interval = Random.Range(0.6f * takeEffectInterVal, takeEffectInterVal);
			int p = Random.Range(0,100);
			if(IsOwner){
				Sync_Seed = Random.Range(int.MinValue+1,int.MaxValue-1);
			}
			Random.state = state;
			BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(owner.NetId);
			int money_count = bagSystem.GetMoney ();
			// With 250 money and 10 percent, 26 drops. With 0 money the amount would be 1, so the
			// check below skips the drop.
			int money_drop_count = money_count * drop_money_prob/100 + 1;
			if(money_count >=  money_drop_count){  //单次最多掉我所拥有的钱的 drop_money_prob%
				if(p < money_drop_prob){  // money_drop_prob% 几率掉钱
					bagSystem.AddMoneyOnServer (-money_drop_count);
					OnEventDropMoney ();
				}
			}
			if(owner!=null && owner.IsOwner){
				ddSystem.achievementMgr.GainAchievement (AchievementType.Give_Me_the_Money_Back);
			}
		}
		
		private void OnEventDropMoney(){
            ShowEffect();
        }
        
        protected override void StopEffect ()
		{
			if(!IsUsing){
				return;
			}
			base.StopEffect();
			if(godOfPoorObj != null){
				godOfPoorObj.GetComponent<GodOfWeathCtrl>().Disappear();
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// Reverts only for a picked-up potion that still has an owner, so destroying an
			// unpicked potion adds nothing.
			if(isPickup && owner != null){
				StopEffect();
			}
		}
	}
}
