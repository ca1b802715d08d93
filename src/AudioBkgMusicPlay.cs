/*
 * Plays this object's background track, first loading it from Resources when the audio manager has
 * no clip for it yet.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex {
	public class AudioBkgMusicPlay : MonoBehaviour {
		public string bkgMusic_str;

		void Start () {
			StartCoroutine(SyncLoadAuido());
		}

		private IEnumerator SyncLoadAuido() {
			DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			// bkgMusic_str must match an AudioCategory name exactly; Enum.Parse throws otherwise.
			AudioCategory category = (AudioCategory) System.Enum.Parse(typeof(AudioCategory), bkgMusic_str);
			if (ddSystem.audioMgr.clip_dict_values[(int)category] == null) {
				ResourceRequest request = Resources.LoadAsync("Audio/AudioSyncLoad_" + bkgMusic_str);
				// Wait until we are done
				while (!request.isDone) {
					yield return new WaitForEndOfFrame();
				}
				if (request.asset != null) {
					GameObject.Instantiate(request.asset);
				}
			}

			// These waits run whether or not anything was loaded, so playback always starts at
			// least two frames after Start.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			ddSystem.audioMgr.playBkgMusic(bkgMusic_str);
		}
	}
}
