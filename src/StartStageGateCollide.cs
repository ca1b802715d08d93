/*
 * Tracks heroes whose hero_shadow collider is inside this gate trigger. When the rule for the game
 * type is met, it broadcasts an RPC asking every client to move heroes out through room_index. In
 * story and online play each hero that enters makes a request, which only the hero's owner sends.
 * In local co-op the request waits until every player is inside.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	public class StartStageGateCollide : MonoBehaviour
	{
		private void Start()
		{
			hero_list = new List<Hero>();
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			if (!other.gameObject.CompareTag("hero_shadow"))
			{
				return;
			}
			Hero component = other.attachedRigidbody.GetComponent<Hero>();
			if (!hero_list.Contains(component))
			{
				hero_list.Add(component);
			}
			if (!isBeginTranslate)
			{
				if (GameSettingMgr.singleton.gameType != GameType.LocalMutilPlayer)
				{
					// Repeats for each hero that enters until an owner's request sets
					// isBeginTranslate.
					RpcTranslateToHall(component.IsOwner, component.NetId);
				}
				else if (hero_list.Count == GameSettingMgr.singleton.player_num)
				{
					isBeginTranslate = true;
					RpcTranslateToHall(true, component.NetId);
				}
			}
		}

		/// <summary>
		/// Handles local co-op when the last hero is already inside as the count reaches
		/// player_num, with no new entry event.
		/// </summary>
		private void OnTriggerStay2D(Collider2D other)
		{
			if (other.gameObject.CompareTag("hero_shadow"))
			{
				Hero component = other.attachedRigidbody.GetComponent<Hero>();
				if (!hero_list.Contains(component))
				{
					hero_list.Add(component);
				}
				if (!isBeginTranslate && GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer && hero_list.Count == GameSettingMgr.singleton.player_num)
				{
					isBeginTranslate = true;
					RpcTranslateToHall(true, component.NetId);
				}
			}
		}

		private void OnTriggerExit2D(Collider2D other)
		{
			if (other.gameObject.CompareTag("hero_shadow"))
			{
				Hero component = other.attachedRigidbody.GetComponent<Hero>();
				hero_list.Remove(component);
			}
		}

		/// <summary>
		/// Ends every hero's dialog on each call, even when the caller is not the owner; only an
		/// owner sets the flag and broadcasts the request.
		/// </summary>
		private void RpcTranslateToHall(bool isOwner, int hero_id)
		{
			using (List<Hero>.Enumerator enumerator = ddSystem.heros.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.EndTalking();
				}
			}
			if (!isOwner)
			{
				return;
			}
			isBeginTranslate = true;
			ddSystem.photonView.RPC("RpcStartStageTranslateToHall", PhotonTargets.All, new object[]
			{
				room_index,
				hero_id
			});
		}

		public StartStageCtrl startStageCtrl;

		public int room_index;

		private bool isBeginTranslate;

		private DDSystem ddSystem;

		private List<Hero> hero_list;
	}
}
