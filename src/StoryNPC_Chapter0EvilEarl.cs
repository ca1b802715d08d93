/*
 * Drives the evil earl's scripted dialogue. Each PickUp press, StartTalk call or timed recheck
 * advances m_defaultDialog by one localised line. Once every line has been spoken and the dialog
 * box has finished, the next trigger ends the talk both here and on the Chapter0_EvilEarl
 * component. StartTalkChecking keeps a single pending recheck, so the dialogue carries on if the
 * player does nothing. CastFailedTalking separately speaks every cast-fail line four seconds apart
 * and then ends talking.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Solvenex
{
	public class StoryNPC_Chapter0EvilEarl : StoryNPC 
	{
		public List<DictionaryOfGameLanguageAndString> m_defaultDialog; //默认对话
		private int m_currentDialogIndex = 0;

		private Animator animator;
		private Chapter0_EvilEarl chapter0_EvilEarl;


		public List<DictionaryOfGameLanguageAndString> castFailDialog; //施法失败的对话
		private int m_currentCastFailDialogIndex = 0;
		IEnumerator DelayCheckTalkingIEnumerator;

		public StoryNPC_Chapter0EvilEarl() : base() { }

		/// <summary>
		/// Post-increments the index, so callers check IsEndDialog first; the entry is looked up by
		/// the current game language.
		/// </summary>
		public string NextSentence () {
			return m_defaultDialog[m_currentDialogIndex++][GameSettingMgr.singleton.language];
		}
		public bool IsEndDialog () {
			if (m_currentDialogIndex >= m_defaultDialog.Count) {
				return true;
			}
			return false;
		}

		public bool IsHasDialog () {
			return m_defaultDialog.Count > 0;
		}

		public string NextCastFailSentence() {
			return castFailDialog [m_currentCastFailDialogIndex++] [GameSettingMgr.singleton.language];
		}

		public bool IsEndCastFailDialog() {
			if (m_currentCastFailDialogIndex >= castFailDialog.Count) {
				return true;
			}
			return false;
		}

		public bool IsHasCastFailDialog() {
			return castFailDialog.Count>0;
		}
			
		protected override void Start()
		{
			base.Start ();
			animator = GetComponent<Animator> ();
			chapter0_EvilEarl = GetComponent<Chapter0_EvilEarl> ();
		}
			
		protected override void ButtomPressed(InputController.KeyType key)
		{
			base.ButtomPressed (key);
			if (key == InputController.KeyType.PickUp) {
				CastStartTalk ();
			}
		}

		protected void CastStartTalk()
		{
			if (IsHasDialog ()) {
				if (IsEndDialog() && dialogBox.isTalkingEnd) {
					if (DelayCheckTalkingIEnumerator != null) {
						StopCoroutine (DelayCheckTalkingIEnumerator);
						DelayCheckTalkingIEnumerator = null;
					}
					EndTalking ();
					chapter0_EvilEarl.EndTalking ();
				} else {
					animator.CrossFade ("talking", LastFlyEndInertia_time);
					if (null==dialogBox) {
						Talking (NextSentence (), false, isUseJoystick, false);
						StartTalkChecking (10f);
					} else if (dialogBox.isTalkingEnd) {
						Talking (NextSentence (), false, isUseJoystick, false);
						// The laugh plays right after the final line, because NextSentence has
						// already advanced the index to the end.
						if (IsEndDialog ())
							ddSystem.audioMgr.playSoundEffect ("evil_laugh", false, false, true);
						StartTalkChecking (10f); // 10秒后检查玩家有没有起身，没有的话自动说话
					} else {
						// If a line is still being shown, this press only finishes it instead of
						// advancing to the next one.
						dialogBox.EndTaking ();
						StartTalkChecking (5f); // 已经有在说话的情况下，5秒后检查玩家有没有起身，没有的话自动说话
					}
				}
			}
		}



		private void StartTalkChecking(float waitTime)
		{
			if (DelayCheckTalkingIEnumerator != null) {
				// Stopping the previous coroutine before storing the new one ensures that only one
				// recheck is ever pending.
				StopCoroutine (DelayCheckTalkingIEnumerator);
			}
			DelayCheckTalkingIEnumerator = DelayCheckTalking (waitTime);
			StartCoroutine (DelayCheckTalkingIEnumerator);
		}

		private IEnumerator DelayCheckTalking(float waitTime)
		{
			// 隔一段时间后，检测如果玩家原地不动，就说话
			yield return new WaitForSeconds (waitTime);
			CastStartTalk ();
		}

		public override void PlayerCtrl ()
		{
			base.PlayerCtrl ();
		}
			
		public void StartTalk()
		{
			CastStartTalk ();
		}

		public void CastFailedTalking ()
		{
			if (IsHasCastFailDialog()) {
				animator.CrossFade ("talking", LastFlyEndInertia_time);
				StartCoroutine (CastFailedTalkingTimer ());
			}
		}

		private IEnumerator CastFailedTalkingTimer()
		{
			while (!IsEndCastFailDialog()) {
				animator.CrossFade ("talking", LastFlyEndInertia_time);
				Talking (NextCastFailSentence (),true,isUseJoystick,false);
				yield return new WaitForSeconds (4f);
			}
			EndTalking ();
		}
	}


}
