/*
 * Shows a curse effect at the owner on every client, and after 0.4 seconds the master client
 * rolls. A roll below success_percent turns the eligible monsters into frogs. Otherwise an RPC to
 * all clients turns the owner into a frog. The prop is consumed two seconds later.
 */
using System;
using UnityEngine;
using System.Collections;


namespace Solvenex
{
	/// <summary>
	/// 魔法书.
	/// </summary>
	public class SpellBook : PropActive 
	{
		public int success_percent = 80;

		public override void Use()
		{
			base.Use();

			GameObject bookEffect = ddSystem.effectsMgr.getEffectByName("curse_effect");
			if (bookEffect != null)
			{
				bookEffect.transform.position = this.props.owner.transform.position;
			}
			if (PhotonNetwork.isMasterClient)
			{
				base.StartCoroutine(CastCurseDelay());
			}
		}

		IEnumerator CastCurseDelay()
		{
			yield return new WaitForSeconds(0.4f);
			// Range(0, 100) yields 0 to 99, so a success_percent of 80 succeeds on 80 of the 100
			// values.
			int random = UnityEngine.Random.Range(0, 100);
			if (random < success_percent)
			{
				Transform monster_pool = ddSystem.stageCtrl.cur_stage.monster_layer;
				for (int i = 0; i < monster_pool.childCount; ++i)
				{
					MonsterAI _ai = monster_pool.GetChild(i).GetComponent<MonsterAI>();
					if (null != _ai && _ai.gameObject.activeSelf)
					{
						if (_ai.transform.position.y < 100f)
						{
							MonsterAnim _monsterAnim = _ai.GetComponent<MonsterAnim>();
							// Monsters still in the born or unactivated state, and any without a
							// MonsterAnim, are skipped, as are the four AI types listed below.
							if (null != _monsterAnim && _monsterAnim.isNotInState("born") && _monsterAnim.isNotInState("unactivated"))
							{
								if (!(_ai is AI_Worm) && !(_ai is AI_MoleShark) && !(_ai is AI_Spider_Egg) && !(_ai is AI_Spider_Egg_InScene))
								{
									_ai.becomeAnimals(MonsterAI.AnimalType.Frog);
								}
							}
						}

					}
				}
			}
			else
			{
				photonView.RPC("OnEventOwnerGetCurse", PhotonTargets.All);
			}
			
			yield return new WaitForSeconds(2f);
			props.DestorySelf();
		}

		[PunRPC]
		protected void OnEventOwnerGetCurse()
		{
			props.owner.becomeAnimal(CharaAnimType.CharaFrog);
		}
		
	}
}
