/*
 * After pickup, listens for hits on the owner and runs a roll shared by all clients to decide
 * whether coins drop. When the roll passes, the master client spawns the coins at the owner, and
 * the owner's client reports the passive trigger.
 */
using UnityEngine;

namespace Solvenex{
	public class PriceOfBlood : PropTreasure, Observer {
		public int coin_drop_rate=30;
		public float coin_num = 1;

		protected override void PickUp (){
			base.PickUp ();
			CharacterBeAttackedSub.GetInstance().addObserver(this);
		}

		public void onNotify(ObEvent obEvent){		//监听'角色受击后'驱动者反馈的消息
			ObEventType type = obEvent.type;
			switch (type) {
			case ObEventType.CharacterBeAttacked:
				AttackInfo attackInfo = (AttackInfo)obEvent.obj;
				DropMoney(attackInfo);
				break;
			}
		}

		void OnDestroy(){
			ClearSelfFromSub ();
		}

		//解除监听者与驱动者的关系
		public void ClearSelfFromSub(){
			CharacterBeAttackedSub.GetInstance().removeObserver(this);			
		}

		protected void DropMoney(AttackInfo attackInfo){
			if(!attackInfo.injurer.name.Equals(props.owner.transform.name))
				return;

			// Seeding from props.Sync_Seed gives every client the same roll, and only the prop
			// owner advances the seed. The saved state is then restored so other users of Random
			// are unaffected.
			Random.State temp = Random.state;
			Random.InitState (props.Sync_Seed);
			int sync_rdValue = Random.Range (0,100);
			if(props.IsOwner)
				props.Sync_Seed = Random.Range (-2147483647,2147483646);
			Random.state = temp;

			// Range(0,100) yields 0 to 99, so with coin_drop_rate 30 the values 0 to 30 pass, 31
			// in 100.
			if(sync_rdValue <= coin_drop_rate){		
				for(int i=0;i<coin_num;i++){
					if(PhotonNetwork.isMasterClient){
						ddSystem.itemDropSys.coin_dropSys.GetCoin(attackInfo.injurer.localPosition);
					}
				}
				//如果是本地创建的购物品就执行被动道具触发事件
				if(props.owner.IsOwner){
					PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
				}
			}
		}
	}
}
