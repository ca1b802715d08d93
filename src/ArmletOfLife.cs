/*
 * Gives the owner a single revive when they die outside any scene whose name contains "chapter".
 * On death it blocks game over, freezes input and unsubscribes, then chains two coroutines. After
 * 2s, Reborn marks the revive as ended, reports the trigger and shows the revive effect. After
 * another 2s, RebornAnim hides the effect, restores HP on the owner's client, re-enables input and
 * removes the item from the bag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


namespace Solvenex{
	public class ArmletOfLife: PropTreasure, Observer{
		private bool isUsed = false;
		private bool isUsedEnd = false;
		public float revive_hp_percent=1.0f;
		
		/// <summary>
		/// Returns isUsedEnd, so this stays false during the first 2s after death even though
		/// isUsed is already true.
		/// </summary>
		public bool IsUsed
		{
			get
			{
				return this.isUsedEnd;
			}
		}
		
		protected override void PickUp()
		{
			base.PickUp();
			
			CharacterBeAttackedAfterSub.GetInstance().addObserver(this);
			CharacterDeadSub.GetInstance().addObserver(this);
		}
		
		void OnDestroy()
		{
			ClearSelfFromSub();
		}
		
		public void ClearSelfFromSub()
		{
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);
			CharacterDeadSub.GetInstance().removeObserver(this);
		}
		
		public void onNotify(ObEvent obEvent)
		{
			// Once a revive has begun, all further events are ignored.
			if (this.isUsed)
			{
				return;
			}
			ObEventType eType = obEvent.type;
			switch (eType)
			{
				case ObEventType.CharacterDead:
				{
					if (this.props.owner == null)
					{
						return;
					}
					CharacterDeadInfo info = (CharacterDeadInfo)obEvent.obj;
					this.BeAttacked(info.theDead);
					break;
				}
			}
		}
		
		private void BeAttacked(Transform character)
		{
			if(isUsed)
			{
				return;
			}
			
			string scene = SceneManager.GetActiveScene().name;
			// Any scene whose name contains "chapter" gets no revive.
			if (scene.Contains("chapter"))
			{
				return;
			}
			
			// The dead character is matched to the owner by transform name.
			if(!character.name.Equals(this.props.owner.transform.name))
			{
				return ;
			}
			
			isUsed=true;
			// This is cleared before any waiting, so the owner's death does not end the game
			// during the 4s revive.
			this.props.owner.isCanGameOver = false;
			// The revive UI is only looked up when more than one hero is present.
			if (this.ddSystem.heros.Count > 1)
			{
				UIMgr.Instance.reviveUIMgr.GetReviveUI(this.props.owner.transform.name).ReviveSucceed();	
			}
			this.props.owner.IgnoreInput(true);
			
			// Unsubscribing here, together with isUsed, makes the revive one-shot.
			CharacterBeAttackedAfterSub.GetInstance().removeObserver(this);	
			CharacterDeadSub.GetInstance().removeObserver(this);
			StartCoroutine (Reborn ());
			
		}
		
		IEnumerator Reborn ()
		{
			yield return new WaitForSeconds (2f);
			Debug.Log("reborn");
			isUsedEnd = true;
			if(props.owner.IsOwner)
			{
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(this.props);
			}
			props.owner.ShowReviveEffect(true);
			StartCoroutine (RebornAnim ());
		}
		
		//play anim
		IEnumerator RebornAnim ()
		{		
			yield return new WaitForSeconds (2f);
			props.owner.ShowReviveEffect(false);
			if (this.props.owner.IsOwner)
			{
				// Only the owning client applies the HP restore; the default 1.0 is passed as the
				// percent argument.
				props.owner.Reborn(this.revive_hp_percent);
			}
			props.owner.IgnoreInput(false);
			props.owner.RebornWithProps();
			// The armlet leaves the bag and the drop count for its item name drops by one after
			// use.
			ddSystem.bagMgr.GetBagSystem(props.owner.NetId).RemoveProps(props);
			ddSystem.propsMgr.AddDropPropsNumByName(this.props.itemName,-1);
			Debug.LogWarning("reborn anim end");
			
			//コレクター実績：死者蘇生
			if (this.props.owner != null && this.props.owner.IsOwner)
			{
				this.ddSystem.achievementMgr.GainAchievement(AchievementType.Raise_Dead);
			}
		}
		
	}
}
