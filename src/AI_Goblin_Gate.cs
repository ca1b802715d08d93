/*
 * Spawns a limited number of goblins from this gate, one at a time on a timer, and fades each one
 * in before handing it to its own AI. Only the master client runs the spawn timer. bornGoblin
 * creates each goblin over the network with its MonsterAI and body collider disabled, then
 * broadcasts its view id so every client lists it in monster_born_list. LateUpdate on each client
 * then sinks the goblin slowly while raising its sprite alpha from 0 to 1 over goblin_appear_time.
 * When the fade ends it re-enables collision and AI and aims the goblin at a random hero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex {
	public class AI_Goblin_Gate : Photon.MonoBehaviour {

		public GameObject goblin_rogue_prefab;
		public GameObject goblin_shooter_prefab;
		public GameObject goblin_berserker_prefab;
		public GameObject goblin_mage_prefab;
		public bool isNeedDiscover;
		public float discover_dist = 10;
		/// <summary>
		/// Set once a hero comes within discover_dist; spawning waits for it only when
		/// isNeedDiscover is true.
		/// </summary>
		private bool isDiscover;

		private float born_goblin_timer;
		public int born_goblin_number = 4;
		public float born_goblin_interval = 5.0f;
		private const float goblin_appear_time = 0.8f;

		private DDSystem ddSystem;
		/// <summary>
		/// View ids still fading in; the two dictionaries below use the same ids as keys, get an
		/// entry on the id's first LateUpdate pass, and lose it when the id is removed.
		/// </summary>
		private List<int> monster_born_list;
		private Dictionary<int, List<SpriteRenderer>> monster_spriteRenderer_list;
		private Dictionary<int, float> monster_spriteRenderer_alpha;

		private bool isMonsterDropThing = true;

		/// <summary>
		/// Once a berserker has spawned, bornGoblin narrows its roll so that no second one appears
		/// from this gate.
		/// </summary>
		private bool isBornBerserker = false;

		void Start () {
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			monster_born_list = new List<int>();
			monster_spriteRenderer_list = new Dictionary<int, List<SpriteRenderer>>();
			monster_spriteRenderer_alpha = new Dictionary<int, float>();
			born_goblin_timer = 2.0f;
			
			//配置刷几个怪
			if (born_goblin_number > 0) {
				// More than one hero gives one extra goblin and a 0.5 s shorter interval;
				// otherwise there is one goblin fewer, never below one, and the first spawn comes
				// 0.5 s later. With the defaults, two heroes get 5 goblins every 4.5 s, and one
				// hero gets 3 goblins with the first after 2.5 s.
				if (ddSystem.heros.Count > 1) {
					born_goblin_number ++;
					born_goblin_interval -= 0.5f;
				} else {
					born_goblin_number --;
					born_goblin_timer += 0.5f;
					if (born_goblin_number < 1) {
						born_goblin_number = 1;
					}
				}
			}

			if (GameSettingMgr.singleton.isLoadProfile && ddSystem.profileMgr.profileHolder != null) {
				// A loaded profile that reports its monsters killed turns off spawning for this
				// gate entirely.
				if (ddSystem.profileMgr.IsKillMonster) {
					born_goblin_number = 0;
				}
			}
		}

		void Update () {
			if(!PhotonNetwork.isMasterClient) return;
			if(!photonView.isActived) return;

			if (ddSystem.stageCtrl.cur_stage.isAllMonserKill) {
				return;
			}
			if (!ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				return;
			}
			// Gates at a height of 100 or above never spawn.
			if (this.transform.position.y >= 100.0f) {
                return;
            }
			
			if (isNeedDiscover && !isDiscover) {
				// The frame a hero is first found still returns, so the spawn countdown starts on
				// the next frame.
				Transform hero_trans = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer.transform, this.transform, discover_dist);
				if (hero_trans != null) {
					isDiscover = true;
				}
				return;
			}

			if (born_goblin_number > 0) {
				born_goblin_timer -= Time.deltaTime;
				// The count is decremented and the timer reset to the interval before spawning, so
				// spawns after the first are born_goblin_interval apart.
				if (born_goblin_timer < 0) {
					born_goblin_number --;
					born_goblin_timer = born_goblin_interval;
					bornGoblin();
				}
			}
		}
		
		void LateUpdate () {
			// Guards calls that arrive before Start has built the collections.
			if (monster_spriteRenderer_list == null) {
				return;
			}
			// Holds one id per frame: if several goblins finish fading in the same frame, the last
			// one found is released now and the others on later frames, since their alpha stays at
			// 1.
			int delete = -1;
			for (int i = 0; i < monster_born_list.Count; i++) {
				int id = monster_born_list[i];
				PhotonView view = PhotonView.Find(id);
				if (view != null) {
					if (!monster_spriteRenderer_list.ContainsKey(id)) {
						List<SpriteRenderer> renderer_list = new List<SpriteRenderer>();
						monster_spriteRenderer_list.Add(id, renderer_list);
						monster_spriteRenderer_alpha.Add(id, 0);
						getSpriteRendererAndSetAlpha0(id, view.transform);
						view.GetComponent<Animator>().Play("move");
					}
					Vector3 pos = view.transform.position;
					// Goblins sink 0.5 units per second while fading, which is 0.4 units over the
					// 0.8 s fade.
					pos.y -= 0.5f * Time.deltaTime;
					view.transform.position = pos;

					bool isAlphaOver = setSpriteRendererAlpha(id);
					if (isAlphaOver) {
						delete = id;
					}
				}
			}
			// -1 means that no goblin finished fading this frame.
			if (delete > 0) {
				monster_born_list.Remove(delete);
				monster_spriteRenderer_list[delete].Clear();
				monster_spriteRenderer_list.Remove(delete);
				monster_spriteRenderer_alpha.Remove(delete);
				PhotonView v = PhotonView.Find(delete);
				// Restores what bornGoblin disabled and marks the goblin as having discovered
				// heroes. When any hero exists, one is picked uniformly as its target.
				v.transform.Find("noumenon").GetComponent<BodyCollideDetector>().enabled = true;
				v.GetComponent<MonsterAI>().enabled = true;
				v.GetComponent<MonsterAI>().IsDiscover = true;
				if (ddSystem.heros.Count > 0) {
					int rand = Random.Range(0, ddSystem.heros.Count);
					Hero hero = ddSystem.heros[rand];
					v.GetComponent<MonsterAI>().setAttackTarget(hero.transform);
				}
			}
		}

		void bornGoblin ()
		{
			// Rolls 0–99: below 30 gives a rogue, 30–59 a shooter, 60–79 a mage and 80 or more a
			// berserker (30/30/20/20 percent). After a berserker the roll is 0–79, so the odds
			// become 37.5/37.5/25 with no berserker.
			int rand = Random.Range(0, 100);
			if (isBornBerserker)
			{
				rand = Random.Range(0, 80);
			}
			GameObject goblin = null;
			if (rand < 30) {
				goblin = goblin_rogue_prefab;
			} else if (rand < 60) {
				goblin = goblin_shooter_prefab;
			} else if (rand < 80)
			{
				goblin = goblin_mage_prefab;
			}
			else {
				isBornBerserker = true;
				goblin = goblin_berserker_prefab;
			}
			Vector3 pos = this.transform.position;
			pos.y += 0.15f;
			// The prefab is instantiated by name through Photon, and its position is then set
			// again to the same raised point.
			GameObject born = PhotonNetwork.Instantiate(goblin.name, pos, Quaternion.identity, 0);
			born.transform.position = pos;
			// Faces left or right with equal odds.
			if (UnityEngine.Random.Range(0, 2) == 0) {
				born.GetComponent<Entity>().changeDir(1);
			} else {
				born.GetComponent<Entity>().changeDir(-1);
			}
			// Stays inactive until LateUpdate finishes the fade-in.
			born.GetComponent<MonsterAI>().enabled = false;
			born.GetComponent<Animator>().Play("move");
			born.transform.Find("noumenon").GetComponent<BodyCollideDetector>().enabled = false;
			if (!isMonsterDropThing) {
				born.GetComponent<Monster>().m_isDropThings = false;
				born.GetComponent<Monster>().m_dropSoulNum = 0;
			}
			// Added locally first and then through the RPC to all clients, this one included;
			// OnEventAddNetId ignores the repeat.
			OnEventAddNetId(born.GetComponent<PhotonView>().viewID);
			photonView.RPC("OnEventAddNetId", PhotonTargets.All, born.GetComponent<PhotonView>().viewID);
		}

		[PunRPC]
		protected void OnEventAddNetId (int netId) {
			if (!monster_born_list.Contains(netId)) {
				monster_born_list.Add(netId);
			}
		}

		/// <summary>
		/// Recursively collects the SpriteRenderers under the goblin and zeroes their alpha. A node
		/// whose name contains effect, Effect, shadow or dialog, or is exactly hair or faceFeature,
		/// is skipped together with its whole subtree, so those parts keep their own alpha.
		/// </summary>
		void getSpriteRendererAndSetAlpha0(int netId, Transform transform) {
			if (transform.name.Contains("effect") || 
			    transform.name.Contains("Effect") ||
			    transform.name.Contains("shadow") ||
			    transform.name.Contains("dialog") ||
			    transform.name.Equals("hair") ||
				transform.name.Equals("faceFeature")) {
				return;
			}
			SpriteRenderer renderer = transform.GetComponent<SpriteRenderer>();
			if (null != renderer) {
				Color c = renderer.color;
				c.a = 0;
				renderer.color = c;
				monster_spriteRenderer_list[netId].Add(renderer);
			}
			if (transform.childCount == 0) {
				return;
			}
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				getSpriteRendererAndSetAlpha0(netId, child);
			}
		}

		/// <summary>
		/// Raises the stored alpha by deltaTime / 0.8, clamps it to 1 and applies it to every
		/// collected renderer. Returns true once the value is clamped, which takes about 48 frames
		/// at 60 fps.
		/// </summary>
		bool setSpriteRendererAlpha (int netId) {
			List<SpriteRenderer> renderers = monster_spriteRenderer_list[netId];
			float alpha = monster_spriteRenderer_alpha[netId];
			alpha += Time.deltaTime / goblin_appear_time;
			if (alpha > 1.0f) {
				alpha = 1.0f;
			}
			monster_spriteRenderer_alpha[netId] = alpha;
			for (int i = 0; i < renderers.Count; i++) {
				SpriteRenderer renderer = renderers[i];
				Color c = renderer.color;
				c.a = alpha;
				renderer.color = c;
			}
			if (alpha == 1.0f) return true;
			return false;
		}

		/// <summary>
		/// 直接刷出来一个妖精
		/// </summary>
		public void BornOneGoblin () {
			// Replaces any remaining count with one and zeroes the timer, so the next Update that
			// passes its checks spawns at once.
			born_goblin_number = 1;
			born_goblin_timer = 0.0f;
		}

		public void SetDontDropThing () {
			// Affects only goblins spawned after the call.
			isMonsterDropThing = false;
		}
	}
}
