/*
 * Keeps a phantom copy of the item's owner alive across stages. PickUp subscribes to the
 * EffectiveStageChange and BeforeStageChange subjects and spawns the first phantom through the
 * bornPhantom coroutine. Later effective stage changes respawn the phantom, and a coming stage
 * change makes it clear its memory. StopProducePhantom silences both event paths, and OnDestroy
 * removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
	public class CloakOfShadows : PropTreasure, Observer
	{
		public GameObject hero_phantom_prefab;
		private GameObject hero_phantom;
		
		/// <summary>
		/// Once StopProducePhantom sets this to false, onNotify returns early on every event; the
		/// public BornPhantom does not check it.
		/// </summary>
		private bool isProducing = true;
		
		protected override void Start ()
		{
			base.Start();
		}

		
		protected override void PickUp ()
		{
			base.PickUp ();
			EffectiveStageChangeSub.GetInstance().addObserver(this);
			BeforeStageChangeSub.getInstance().addObserver(this);
			StartCoroutine(bornPhantom());
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}

		public void onNotify (ObEvent obEvent)
		{
			if(!isProducing)
			{
				return;
			}

			switch (obEvent.type)
			{
				case ObEventType.EffectiveStageChange:
					if(this.props.owner == null){
						return;
					}
				    
				    string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;
				    if(sceneName.Contains ("chapter")){
				        return;
				    }
					StartCoroutine(bornPhantom());
					break;

				case ObEventType.BeforeStageChange:
					if(this.props.owner == null)
					{
						return;
					}
					// The phantom is not destroyed here, only told to clear its memory; the
					// following EffectiveStageChange replaces it.
					ClearPhantom();
					
					break;
			}
		}

		public void BornPhantom(){
            StartCoroutine(bornPhantom());
		}

		void ClearPhantom()
		{
			if(null != hero_phantom)
			{
				hero_phantom.GetComponent<Hero_Phatom>().ClearMemory();
			}
		}
		
		
		
		IEnumerator bornPhantom()
		{
			// The previous phantom is destroyed before the wait, so a respawn replaces the one
			// this field points to.
			if(null != hero_phantom)
			{
				hero_phantom.GetComponent<Entity>().DestorySelf();
			}
			
			if(SceneManager.GetActiveScene().name.Equals("LoadProfile"))
			{
				// In the LoadProfile scene the spawn waits 3.5 seconds, elsewhere 0.1, before the
				// owner's position is read.
				yield return new WaitForSeconds(3.5f);
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			hero_phantom = Instantiate(hero_phantom_prefab) as GameObject;
			hero_phantom.transform.position = this.props.owner.transform.position;

			hero_phantom.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
			hero_phantom.GetComponent<Hero_Phatom>().hero_transform = this.props.owner.transform;
			// The phantom is tied to its hero by transform and network id, and takes the hero's
			// current facing.
			hero_phantom.GetComponent<Hero_Phatom>().hero_net_id = this.props.owner.NetId;
			hero_phantom.GetComponent<Entity>().changeDir(this.props.owner.getDir());
			if (this.props.owner.IsOwner) {
				ddSystem.achievementMgr.GainAchievement (AchievementType.Another_me_in_the_mirror);
			}
		}



		public void ClearSelfFromSub()
		{
			EffectiveStageChangeSub.GetInstance().removeObserver(this);
			BeforeStageChangeSub.getInstance().removeObserver(this);
		}

		public void StopProducePhantom()
		{
			if(null != hero_phantom){
				hero_phantom.GetComponent<Entity>().DestorySelf();
			}
			
			isProducing = false;
		}
	}
}
