/*
 * Runs a machine that, for a price, gives the player a new random look. Interaction checks the
 * hero's money on the calling client and takes the price. It then sends an RPC so every client
 * plays a color burst, locks the hero's input and, after a short delay, rerolls the appearance and
 * refreshes the portrait before unlocking input.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
	public class FacialMachine : SceneItem
	{
		public int price = 1;
		
		/// <summary>
		/// Fills the price into the intro text for the current language.
		/// </summary>
		public override string GetItemIntro(string player_name)
		{
			return string.Format(itemIntro[GameSettingMgr.singleton.language], price);
		}
		
		public override void Interaction(int playerId)
		{
			base.Interaction(playerId);
			
			Hero player = PhotonView.Find(playerId).GetComponent<Hero>();
			
			BagSystem bag = ddSystem.bagMgr.GetBagSystem(player.NetId);
			
			int original_money = bag.GetMoney();
			
			// When the player has too little money, nothing is taken and the hero says so.
			if(original_money >= price)
			{
				bag.AddMoneyOnServer(-price, true);

				base.Interaction(playerId);

				photonView.RPC("OnEventChangeFacial", PhotonTargets.All, playerId);
			}
			else
			{
				player.NotEnoughMoneyTalk();
			}
		}
		
		[PunRPC]
		protected void OnEventChangeFacial(int playerId)
		{
			Hero player = PhotonView.Find(playerId).GetComponent<Hero>();
			// Input stays locked until ChangeFacialTimer finishes, about one second later.
			player.IgnoreInput(true);
			
			//播放颜色爆炸效果，
			GameObject go = ddSystem.effectsMgr.getEffectByName("colorExplodeEffect");
			go.transform.parent = ddSystem.stageCtrl.cur_stage.effect_layer;
			
			Vector3 v3 = player.transform.position;
			v3.y -= 0.1f;
			
			go.transform.position = v3;
			
			StartCoroutine(ChangeFacialTimer(player));
		}
		
		IEnumerator ChangeFacialTimer(Hero hero)
		{
			yield return new WaitForSeconds(0.5f);
			
			hero.GetComponent<HumanAppearance>().ResetAppearent(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
			
			yield return new WaitForSeconds(0.5f);
			
			// Sent with DontRequireReceiver, so heroes without a portrait handler give no error.
			hero.SendMessage("ChangeheadPortrait", SendMessageOptions.DontRequireReceiver);
			
			hero.IgnoreInput(false);
		}
	}
}
