/*
 * Plays sound effects by category name through the shared audio manager and skips any source more
 * than 30 units from the main camera. Each method looks up DDSystem again if Start did not find
 * it. Some variants choose one of several categories packed into an underscore-separated string,
 * either by chance or by the character's sex. Another picks one of three damage sounds.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
	public class AudioEventReceiver : MonoBehaviour {
		
		private DDSystem ddSystem;

		void Start () {
			GameObject system = GameObject.Find("system");
			if (system != null) {
				ddSystem = system.GetComponent<DDSystem>();
			}
		}

		[DoNotRename]
		void playSoundEffect (string category) {
			Vector3 ownPos = this.transform.position;
			// Vector2.Distance drops z, so only the horizontal and vertical offset from the camera
			// counts toward the 30-unit limit.
			float dist = Vector2.Distance(Camera.main.transform.position, ownPos);
			if (dist > 30.0f) {
				return;
			}
			if (ddSystem == null) {
				GameObject system = GameObject.Find("system");
				if (system != null) {
					ddSystem = system.GetComponent<DDSystem>();
				}
			}
			if (ddSystem != null) {
				ddSystem.audioMgr.playSoundEffect(category, false, false, true);
			}
		}

		[DoNotRename]
		void playSoundEffectNoCover (string category) {
			Vector3 ownPos = this.transform.position;
			float dist = Vector2.Distance(Camera.main.transform.position, ownPos);
			if (dist > 30.0f) {
				return;
			}
			if (ddSystem == null) {
				GameObject system = GameObject.Find("system");
				if (system != null) {
					ddSystem = system.GetComponent<DDSystem>();
				}
			}
			if (ddSystem != null) {
				ddSystem.audioMgr.playSoundEffect(category, false, false, false);
			}
		}

		[DoNotRename]
		void playSoundEffect_choice (string category) {
			Vector3 ownPos = this.transform.position;
			float dist = Vector2.Distance(Camera.main.transform.position, ownPos);
			if (dist > 30.0f) {
				return;
			}
			if (ddSystem == null) {
				GameObject system = GameObject.Find("system");
				if (system != null) {
					ddSystem = system.GetComponent<DDSystem>();
				}
			}
			if (ddSystem != null) {
				// Options are separated by '_', so no single option's name can contain one;
				// "a_b_c" plays one of three with equal odds.
				string[] categorys = category.Split('_');
				if (categorys.Length > 0) {
					int index = UnityEngine.Random.Range(0, categorys.Length);
					ddSystem.audioMgr.playSoundEffect(categorys[index], false, false, true);
				}
			}
		}

		[DoNotRename]
		void playSoundEffect_choiceBySex (string category) {
			Vector3 ownPos = this.transform.position;
			float dist = Vector2.Distance(Camera.main.transform.position, ownPos);
			if (dist > 30.0f) {
				return;
			}
			if (ddSystem == null) {
				GameObject system = GameObject.Find("system");
				if (system != null) {
					ddSystem = system.GetComponent<DDSystem>();
				}
			}
			if (ddSystem != null) {
				// Expects "male_female" order: the first name plays for MALE and the second for
				// any other sex. Without a HumanAppearance or a second name, the first is played.
				string[] categorys = category.Split('_');
				HumanAppearance appearance = this.GetComponent<HumanAppearance>();
				if (appearance != null && categorys.Length > 1) {
					if (appearance.sex == Sex.MALE) {
						ddSystem.audioMgr.playSoundEffect(categorys[0], false, false, true);
					} else {
						ddSystem.audioMgr.playSoundEffect(categorys[1], false, false, true);
					}
				} else {
					ddSystem.audioMgr.playSoundEffect(categorys[0], false, false, true);
				}
			}
		}

		[DoNotRename]
		void playCharacterBeAttackedSound () {
			Vector3 ownPos = this.transform.position;
			float dist = Vector2.Distance(Camera.main.transform.position, ownPos);
			if (dist > 30.0f) {
				return;
			}
			if (ddSystem == null) {
				GameObject system = GameObject.Find("system");
				if (system != null) {
					ddSystem = system.GetComponent<DDSystem>();
				}
			}
			if (ddSystem == null) {
				return;
			}
			// Each of the three damage sounds has a one-in-three chance.
			int rand = UnityEngine.Random.Range(0, 3);
			if (rand == 0) {
				ddSystem.audioMgr.playSoundEffect(AudioCategory.character_damage1.ToString(), false, false, true);
			} else if (rand == 1) {
				ddSystem.audioMgr.playSoundEffect(AudioCategory.character_damage2.ToString(), false, false, true);
			} else {
				ddSystem.audioMgr.playSoundEffect(AudioCategory.character_damage3.ToString(), false, false, true);
			}
		}
	}
}
