/*
 * Boots profile loading for the stage. It spawns the in-game UI, points the stage controller at
 * the scene's "stage" object, then runs a coroutine that stops online Photon, opens an offline
 * local room and waits for the profile manager to finish loading. The object survives scene loads
 * until that coroutine destroys it.
 */
using static Solvenex.GameDataPersistance;
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class LoadProfileCtrl : MonoBehaviour
    {
        private DDSystem ddSystem;

        void Start()
        {
            UITextCtrl.Instance.GetComponent<UIChangeLanguageCtrl>().SpawnUIInGameObj();
			GameStage m_gameStageObj = GameObject.Find("stage").GetComponent<GameStage>();
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();

			ddSystem.stageCtrl.setCurrentStage(m_gameStageObj);

            StartCoroutine(DelayLoadData());

            // Keeps this object, and so its running coroutine, across scene loads until the
            // Destroy at the end of DelayLoadData.
            DontDestroyOnLoad(gameObject);
        }

        IEnumerator DelayLoadData()
        {
            PunGameLobbyCtrl.StopPhoton();

            // Polls every 0.1 s of real time, ignoring timeScale, so offline mode is turned on
            // only after the disconnect has finished.
            while (PhotonNetwork.connected || PhotonNetwork.inRoom)
            {
                yield return new WaitForSecondsRealtime(.1f);
            }

            PhotonNetwork.offlineMode = true;
            // Random.Range with ints excludes the maximum, so the suffix is 0 to 9999.
            PhotonNetwork.CreateRoom("LocalRoom" + Random.Range(0, 10000));

            ddSystem.profileMgr.LoadProfile();
            while (!ddSystem.profileMgr.IsLoadEnd)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(0.5f);

            if (ddSystem.profileMgr.profileHolder.isStartChallenge)
            {
                DailyTaskMgr.Instance.ProfileStart();
            }
            Destroy(gameObject);
        }
    }
}
