/*
 * Drives the startup load into the main menu. The first Update starts DelaySudioAnim, which sets
 * up logging, saved data, audio, IME and quality, plays the studio logo and starts LoadScene.
 * LoadScene adds the Loading2MainMenu scene, waits for DDSystem to report IsSyncLoadEnd, then
 * loads MainMenu with activation held back. LoadAnimEnd shows the loading screen and starts a
 * 2-second minimum, and Update lets MainMenu activate only once that time is up and progress
 * reaches 1.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

namespace Solvenex
{

	public class SyncSceneLoad : MonoBehaviour
	{
		AsyncOperation scene_async;
		bool isInit;

		public VersionData versionData;

		public GameObject progress_obj;
		public TextMeshProUGUI progress_text;
		public Image progress_iamge;

		DDSystem ddSystem;

		void Start()
		{
			Application.targetFrameRate = 58;
			PlayerPrefs.SetInt("ShowDMRAD", 1); //DailyMissionRefreshAD...
		}
		IEnumerator DelaySudioAnim()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			UnityEngine.Debug.logger.logEnabled = false;
			GameDataPersistance.LoadData();
			AudioListener.volume = 1;
			Input.imeCompositionMode = IMECompositionMode.Off;
			try
			{
				// If turning off the IME fails, the error is logged and loading goes on.
				Win32Help.SetImeEnable(false);
			}
			catch (Exception ex)
			{
				Debug.LogError("Set IME Error , " + ex);
			}

			loading_anim.GetComponent<Animator>().CrossFade("studioLogo", 0.1f);

			QualitySettings.SetQualityLevel(3);
			StartCoroutine(LoadScene());


			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			Input.imeCompositionMode = IMECompositionMode.Off;

		}

		IEnumerator LoadScene()
		{
			yield return SceneManager.LoadSceneAsync("Loading2MainMenu", LoadSceneMode.Additive);
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			while (!ddSystem.IsSyncLoadEnd)
			{
				yield return 0;
			}
			// Activation stays off so the loading screen decides when MainMenu appears.
			scene_async = SceneManager.LoadSceneAsync("MainMenu");
			scene_async.allowSceneActivation = false;

			if (loadingTimer == 2)
			{
				isShowProgress = true;
			}
		}


		public void ReadChinaServerAddress()
		{
			// Overrides the Photon name server host for the cn region with a fixed host.
			PhotonNetwork.networkingPeer.NameServerHost_cn = "203.0.113.10";
		}

		public GameObject loading;
		public GameObject loading_anim;
		bool isCanLoadScene;

		float loadingTimer;

		bool isShowProgress;
		float cur_show_progress; //current progress
		float sync_progress; //synchronous progress

		/// <summary>
		/// 异步加载前的进度
		/// </summary>
		float preload_progress = 0.8f;
		void Update()
		{
			if (!isInit)
			{
				isInit = true;
				StartCoroutine(DelaySudioAnim());
			}
			//loading
			if (isShowProgress)
			{
				// Counts down the 2 seconds set in LoadAnimEnd.
				loadingTimer -= Time.deltaTime;
				if (loadingTimer <= 0)
				{
					isCanLoadScene = true;
				}

				ShowProgress();

				if (isCanLoadScene && sync_progress >= 1)
				{
					scene_async.allowSceneActivation = true;
				}
			}
		}

		[DoNotRenameAttribute]
		void LoadAnimEnd()
		{
			loading_anim.transform.localPosition = new Vector3(1000, 1000, 0);
			loading.SetActive(true);
			loading.GetComponent<Animator>().Play("loading");

			loadingTimer = 2;
			isCanLoadScene = false;
			isShowProgress = true;
		}

		void ShowProgress()
		{
			if (scene_async == null)
			{
				// Before MainMenu starts, each sync load step adds 0.1. After that, the scene's
				// progress fills the last 0.2 above preload_progress.
				sync_progress = ddSystem == null ? 0 : ddSystem.syncLoadEnd_count * 0.1f;
			}
			else
			{
				//loading未进行进度统计
				sync_progress = scene_async.progress * 0.2f + preload_progress;
			}


			// The shown value climbs 0.01 per frame toward the target and never passes it.
			if (cur_show_progress < sync_progress)
				cur_show_progress += 0.01f;
			else
				cur_show_progress = sync_progress;

			//保证进度条，渐变从上一级到新的进度
			if (cur_show_progress > sync_progress)
			{
				cur_show_progress = sync_progress;
			}

			progress_obj.transform.localPosition = Vector3.zero;
			// 628 is the full width, so 0.5 gives 314, and anything under 50 is held at 50.
			float targetSize = cur_show_progress * 628;
			if (targetSize < 50)
				targetSize = 50;

			// With activation held, Unity stops async progress at 0.9, giving 0.9 × 0.2 + 0.8 =
			// 0.98. This branch snaps that to full so Update can activate the scene.
			if (isCanLoadScene && sync_progress >= 0.98f)
			{
				//最后一段进度
				cur_show_progress = 1;
				sync_progress = 1;
				targetSize = 628;
			}

			progress_text.text = Mathf.CeilToInt(cur_show_progress * 100) + "%";
			progress_iamge.rectTransform.sizeDelta = new Vector2(targetSize, 38);

		}
	}
}
