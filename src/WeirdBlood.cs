/*
 * Attaches a werewolf effect to the owner on every client, and then the master rolls once and
 * sends the result to all clients. Each client waits one second and turns the owner into a
 * werewolf on success, or into a dog otherwise. The prop is consumed two seconds after that.
 */
using UnityEngine;
using System.Collections;


namespace Solvenex
{
	public class WeirdBlood : PropActive 
	{
		public int success_percent = 80;

		public override void Use()
		{
			base.Use();

			GameObject wolfBlood = ddSystem.effectsMgr.getEffectByName("skill_werewolfEffect");
			wolfBlood.transform.parent = this.props.owner.transform;
			wolfBlood.transform.localPosition = Vector3.zero;
			wolfBlood.transform.localScale = Vector3.one;
			wolfBlood.transform.localRotation = Quaternion.identity;
			if (PhotonNetwork.isMasterClient)
			{
				int random = UnityEngine.Random.Range(0, 100);
				// With success_percent 80, rolls from 0 to 79 out of 0 to 99 succeed.
				if (random < success_percent)
				{
					photonView.RPC("OnEventOwnerBecomeAnimal", PhotonTargets.All, true);
				} 
				else
				{
					photonView.RPC("OnEventOwnerBecomeAnimal", PhotonTargets.All, false);
				}
			}
		}

		[PunRPC]
		protected void OnEventOwnerBecomeAnimal(bool isWolf)
		{
			base.StartCoroutine(BecomeWerewolfDelay(isWolf));
		}

		IEnumerator BecomeWerewolfDelay(bool isWolf)
		{
			yield return new WaitForSeconds(1f);
			Hero hero = this.props.owner.GetComponent<Hero>();
			if(isWolf)
			{
				hero.becomeWerewolf();
			}else
			{
				hero.becomeAnimal(CharaAnimType.CharaDog);
			}
			yield return new WaitForSeconds(2f);
			this.props.DestorySelf();
		}
	}
}
