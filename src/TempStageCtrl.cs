/*
 * Sets up a stage scene: it makes this object's GameStage the current stage, stops that stage's
 * update and records the scene name in the profile. When isSyncLoadSceneMessage is set, local play
 * reports every client loaded after 0.5 s, and online play reports only this client.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
	public class TempStageCtrl : MonoBehaviour
	{
		private void Start()
		{
			DDSystem component = GameObject.Find("system").GetComponent<DDSystem>();
			GameStage component2 = GetComponent<GameStage>();
			component.stageCtrl.cur_stage = component2;
			component.stageCtrl.setCurrentStage(component2);
			component2.stopUpdate = true;
			component.profileMgr.StageName = SceneManager.GetActiveScene().name;
			if (isSyncLoadSceneMessage)
			{
				if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer)
				{
					StartCoroutine(DelayLoadSceneOverOnLocalPlay());
				}
				else
				{
					component.stageCtrl.OneClientLoadSceneOver();
				}
			}
		}

		private IEnumerator DelayLoadSceneOverOnLocalPlay()
		{
			yield return new WaitForSeconds(0.5f);
			DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			ddSystem.stageCtrl.EveryClientsLoadSceneOver();
			yield break;
		}

		/// <summary>
		/// Set this to false to skip the load-complete report entirely.
		/// </summary>
		public bool isSyncLoadSceneMessage = true;
	}
}
