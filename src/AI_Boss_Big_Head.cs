/*
 * Drives a stationary boss that, once woken, spawns bramble attackers, plant shooters and bullet
 * bursts on timers, and opens two bramble ways when it dies. Start scales the three spawn
 * intervals and, on a loaded profile where the monster is already killed, replays an instant
 * death. Update runs death handling on every client, but the Ready-to-Battle switch and the spawn
 * timers run only on the master client, which creates brambles and shooters through
 * PhotonNetwork.Instantiate. Bullet bursts work the other way: the master broadcasts one random
 * seed by RPC and each client replays the same seeded burst locally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
	public class AI_Boss_Big_Head : BossAI
	{
		public Transform born_PlantShooter_pos1;
		public Transform born_PlantShooter_pos2;
		public Transform born_PlantShooter_pos3;
		public Transform born_PlantShooter_pos4;
		public GameObject BrambleAttacker_prefab;
		public GameObject PlantShooter_prefab;
		public GameObject PlantMine_prefab;
		public GameObject boss_bullet_prefab;
		public GameObject boss_bullet_s_prefab;
		public Boss_BigHead_BrambleWay bramble_way_1;
		public Boss_BigHead_BrambleWay bramble_way_2;
		private Monster monster;
		private MonsterAnim monsterAnim;
		private DDSystem ddSystem;
		private bool isBossDied;
		/// <summary>
		/// Starts at Ready, the enum default; Update moves it to Battle, where the three spawners
		/// run.
		/// </summary>
		private AI_Boss_Big_Head.BigHeadState m_state;
		/// <summary>
		/// Scratch list, refilled on each shooter spawn with the free slots among the four
		/// positions.
		/// </summary>
		private List<Transform> suit_bornShooterPos_list;
		/// <summary>
		/// Each timer counts down in seconds from 0, so the first Battle frame spawns at once;
		/// after firing, it resets to its interval times a random 0.8–1.2, e.g. 7 s becomes 5.6–8.4
		/// s.
		/// </summary>
		private float born_bramble_timer;
		private float born_bramble_interval;
		private float born_shooter_timer;
		private float born_shooter_interval;
		private float born_bullet_timer;
		private float born_bullet_interval;

		protected override void Start()
		{
			base.Start();
			this.monster = base.GetComponent<Monster>();
			this.monsterAnim = base.GetComponent<MonsterAnim>();
			this.ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			this.suit_bornShooterPos_list = new List<Transform>();
			// Base intervals in seconds, then scaled by the global CD_Interval; with CD_Interval 1
			// on Nightmare the bramble interval is 7 × 0.85 = 5.95 s.
			this.born_bramble_interval = 7f;
			this.born_shooter_interval = 11f;
			this.born_bullet_interval = 5f;
			this.born_bramble_interval *= GameSettingMgr.singleton.CD_Interval;
			this.born_shooter_interval *= GameSettingMgr.singleton.CD_Interval;
			this.born_bullet_interval *= GameSettingMgr.singleton.CD_Interval;
			if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
			{
				this.born_bramble_interval *= 0.85f;
			}
			// Only the master, in a non-multiplayer game type, replays a death already recorded in
			// the loaded profile.
			if (GameSettingMgr.singleton.isLoadProfile && this.ddSystem.profileMgr.IsKillMonster && GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer && GameSettingMgr.singleton.gameType != GameType.LanMutilPlayer && PhotonNetwork.isMasterClient)
			{
				base.StartCoroutine(this.DalayDeadOnLoadProfile());
			}
		}

		/// <summary>
		/// Replays the boss's death for a loaded profile. Extra one-second waits are added while
		/// not every client has loaded the scene. The die clip starts at 90% so it reaches its end
		/// pose quickly, and the bramble ways open on all clients last.
		/// </summary>
		private IEnumerator DalayDeadOnLoadProfile()
		{
			yield return new WaitForSeconds(0.1f);
			if (!this.ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
			{
				yield return new WaitForSeconds(1f);
			}
			this.monster.IsAlive = false;
			// Setting isBossDied here makes Update return early, so its kill-every-monster branch
			// does not run for this replayed death.
			this.isBossDied = true;
			this.monster.BodyCollider.enabled = false;
			this.monsterAnim.animator.Play("die", 0, 0.9f);
			if (!this.ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
			{
				yield return new WaitForSeconds(1f);
			}
			if (!this.ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
			{
				yield return new WaitForSeconds(1f);
			}
			this.photonView.RPC("OnEventOpenBrambleWay", PhotonTargets.All, new object[0]);
			yield break;
		}

		public override void StartAnim()
		{
			base.StartAnim();
			this.monsterAnim.animator.CrossFade("attack0", 0.1f);
		}

		protected override void OnEventBossDieOnLocal()
		{
			base.OnEventBossDieOnLocal();
			this.OnEventOpenBrambleWay();
		}

		private void Update()
		{
			if (!this.photonView.isActived)
			{
				return;
			}
			if (this.isBossDied)
			{
				return;
			}
			// Runs on every client: on the first frame the monster is dead, it opens the ways and
			// kills each still-living monster under the current stage; isBossDied keeps this to
			// once.
			if (!this.monster.IsAlive)
			{
				this.isBossDied = true;
				this.OnEventOpenBrambleWay();
				Monster[] stageMonsters = this.ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<Monster>();
				for (int i = 0; i < stageMonsters.Length; i++)
				{
					if (stageMonsters[i] != null)
					{
						if (stageMonsters[i].IsAlive)
						{
							stageMonsters[i].IsAlive = false;
							stageMonsters[i].die();
						}
					}
				}
				return;
			}
			// Everything below drives spawning and runs only on the master client.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			if (this.ddSystem.isHerosDie())
			{
				return;
			}
			// Wakes when any hero is within 12 units on x, or when the boss has lost any HP.
			if (this.m_state == AI_Boss_Big_Head.BigHeadState.Ready)
			{
				for (int j = 0; j < this.ddSystem.heros.Count; j++)
				{
					if (Mathf.Abs(this.ddSystem.heros[j].transform.position.x - base.transform.position.x) < 12f)
					{
						this.m_state = AI_Boss_Big_Head.BigHeadState.Battle;
						return;
					}
				}
				if (this.monster.propertiesInspector.CurrentHp < this.monster.propertiesInspector.maxHp)
				{
					this.m_state = AI_Boss_Big_Head.BigHeadState.Battle;
				}
				return;
			}
			if (this.m_state == AI_Boss_Big_Head.BigHeadState.Battle)
			{
				this.UpdateBornBramble();
				this.UpdateBornShooter();
				this.UpdateBornBullet();
			}
			else if (this.m_state == AI_Boss_Big_Head.BigHeadState.Angry)
			{
			}
		}

		public override void BossDie()
		{
			base.BossDie();
			this.monster.die();
		}

		/// <summary>
		/// The countdown speeds up by half again for each living hero within 6.2 units on x; with
		/// two such heroes it runs at double speed.
		/// </summary>
		private void UpdateBornBramble()
		{
			this.born_bramble_timer -= Time.deltaTime;
			for (int i = 0; i < this.ddSystem.heros.Count; i++)
			{
				if (this.ddSystem.heros[i] != null)
				{
					if (this.ddSystem.heros[i].IsAlive)
					{
						float distance = Mathf.Abs(this.ddSystem.heros[i].transform.position.x - base.transform.position.x);
						if (distance < 6.2f)
						{
							this.born_bramble_timer -= Time.deltaTime * 0.5f;
						}
					}
				}
			}
			if (this.born_bramble_timer < 0f)
			{
				this.born_bramble_timer = this.born_bramble_interval * UnityEngine.Random.Range(0.8f, 1.2f);
				Vector3 bornPos = Vector3.zero;
				// Tries up to 10 random world positions and keeps the first one within 4 units of
				// a hero, measured by MyMath.DistanceYHalf; if none qualifies, the tenth candidate
				// is used.
				for (int j = 0; j < 10; j++)
				{
					Vector3 candidatePos = Vector3.zero;
					candidatePos.x = UnityEngine.Random.Range(-14f, -7f);
					candidatePos.y = UnityEngine.Random.Range(-4.5f, -2.5f);
					bornPos = candidatePos;
					bool isNearHero = false;
					for (int k = 0; k < this.ddSystem.heros.Count; k++)
					{
						float heroDistance = MyMath.DistanceYHalf(this.ddSystem.heros[k].transform.position, candidatePos);
						if (heroDistance < 4f)
						{
							isNearHero = true;
							break;
						}
					}
					if (isNearHero)
					{
						break;
					}
				}
				GameObject bramble = PhotonNetwork.Instantiate(this.BrambleAttacker_prefab.name, bornPos, Quaternion.identity, 0);
				// Position and parent are set after the networked instantiate, so the bramble sits
				// under the stage's monster layer.
				bramble.transform.position = bornPos;
				bramble.transform.parent = this.ddSystem.stageCtrl.cur_stage.monster_layer;
				bramble.GetComponent<Animator>().Play("born");
			}
		}

		/// <summary>
		/// A slot is free while its Transform has no children. The timer only runs while at least
		/// one of the four slots is free, and each spawn picks a random free slot.
		/// </summary>
		private void UpdateBornShooter()
		{
			if (this.born_PlantShooter_pos1.childCount != 0 && this.born_PlantShooter_pos2.childCount != 0 && this.born_PlantShooter_pos3.childCount != 0 && this.born_PlantShooter_pos4.childCount != 0)
			{
				return;
			}
			this.born_shooter_timer -= Time.deltaTime;
			if (this.born_shooter_timer < 0f)
			{
				this.suit_bornShooterPos_list.Clear();
				if (this.born_PlantShooter_pos1.childCount == 0)
				{
					this.suit_bornShooterPos_list.Add(this.born_PlantShooter_pos1);
				}
				if (this.born_PlantShooter_pos2.childCount == 0)
				{
					this.suit_bornShooterPos_list.Add(this.born_PlantShooter_pos2);
				}
				if (this.born_PlantShooter_pos3.childCount == 0)
				{
					this.suit_bornShooterPos_list.Add(this.born_PlantShooter_pos3);
				}
				if (this.born_PlantShooter_pos4.childCount == 0)
				{
					this.suit_bornShooterPos_list.Add(this.born_PlantShooter_pos4);
				}
				if (this.suit_bornShooterPos_list.Count > 0)
				{
					this.born_shooter_timer = this.born_shooter_interval * UnityEngine.Random.Range(0.8f, 1.2f);
					int index = UnityEngine.Random.Range(0, this.suit_bornShooterPos_list.Count);
					Transform bornPos = this.suit_bornShooterPos_list[index];
					// The shooter starts under the monster layer with changeDir(-1); the coroutine
					// later reparents it into the slot, and that is what marks the slot as taken.
					GameObject shooter = PhotonNetwork.Instantiate(this.PlantShooter_prefab.name, bornPos.position, Quaternion.identity, 0);
					shooter.transform.parent = this.ddSystem.stageCtrl.cur_stage.monster_layer;
					shooter.transform.position = bornPos.position;
					shooter.GetComponent<Entity>().changeDir(-1);
					shooter.GetComponent<Animator>().Play("born");
					base.StartCoroutine(this.To_PS_Born_Pos_Delay(bornPos, shooter.transform));
				}
			}
		}

		/// <summary>
		/// Reparents the shooter to its slot at 1, 2 and 5 seconds after spawning, each time only
		/// if the shooter still exists.
		/// </summary>
		private IEnumerator To_PS_Born_Pos_Delay(Transform born_pos, Transform shooter)
		{
			yield return new WaitForSeconds(1f);
			if (shooter != null)
			{
				shooter.parent = born_pos;
			}
			yield return new WaitForSeconds(1f);
			if (shooter != null)
			{
				shooter.parent = born_pos;
			}
			yield return new WaitForSeconds(3f);
			if (shooter != null)
			{
				shooter.parent = born_pos;
			}
			yield break;
		}

		/// <summary>
		/// Only starts the attack0 animation; no bullet is created in this method.
		/// </summary>
		private void UpdateBornBullet()
		{
			this.born_bullet_timer -= Time.deltaTime;
			if (this.born_bullet_timer < 0f)
			{
				this.born_bullet_timer = this.born_bullet_interval * UnityEngine.Random.Range(0.8f, 1.2f);
				this.monsterAnim.attack0();
			}
		}

		/// <summary>
		/// On the master, broadcasts one random seed to all clients, itself included, so every
		/// client runs BornBulletProcess with the same seed.
		/// </summary>
		[DoNotRename]
		private void EvtBornBullet()
		{
			if (PhotonNetwork.isMasterClient)
			{
				this.photonView.RPC("OnEventBornBullet", PhotonTargets.All, new object[]
				{
					UnityEngine.Random.Range(-2147483647, 2147483646)
				});
			}
		}

		/// <summary>
		/// Seeding UnityEngine.Random makes the counts, angles and speeds depend only on the seed,
		/// so clients given the same seed fire the same pattern. A burst has 2–3 big and 5–7 small
		/// bullets, plus 1–2 and 2–3 more on Nightmare.
		/// </summary>
		private IEnumerator BornBulletProcess(int seed)
		{
			UnityEngine.Random.InitState(seed);
			int number_big = UnityEngine.Random.Range(2, 4);
			int number_small = UnityEngine.Random.Range(5, 8);
			if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
			{
				number_big += UnityEngine.Random.Range(1, 3);
				number_small += UnityEngine.Random.Range(2, 4);
			}
			// Kept at least one above the bullet count, so the angle list, which loses one entry
			// per bullet, never runs out; at the Nightmare maximum of 5 + 10 bullets it becomes
			// 16.
			int temp_a_num = 15;
			if (temp_a_num < number_big + number_small + 1)
			{
				temp_a_num = number_big + number_small + 1;
			}
			List<float> angle_list = new List<float>();
			// Odd-step angles from -temp_a_num to +temp_a_num degrees, converted to radians; with
			// 15 that is -15, -13, …, 15, giving 16 entries.
			for (int j = -temp_a_num; j < temp_a_num + 1; j += 2)
			{
				angle_list.Add((float)j * 0.017453292f);
			}
			List<float> speed_list = new List<float>();
			// Speeds from 3 to 6 in steps of 3 / temp_a_num, e.g. steps of 0.2 when temp_a_num is
			// 15.
			for (float speed_random = 3.0f; speed_random <= 6.0f; speed_random += 3.0f / (float)temp_a_num)
			{
				speed_list.Add(speed_random);
			}
			int temp_big_timer = 0;
			int temp_small_timer = 0;
			for (int i = 0; i < number_big + number_small; i++)
			{
				bool isBigBullet = false;
				// Reseeding with seed + i gives each bullet its own reproducible draw.
				UnityEngine.Random.InitState(seed + i);
				int random = UnityEngine.Random.Range(0, 100);
				// A roll under 35 asks for a big bullet while the big quota lasts. Other rolls
				// give a small one until that quota is used, then fall back to big.
				if (random < 35)
				{
					if (temp_big_timer >= number_big)
					{
						isBigBullet = false;
					}
					else
					{
						isBigBullet = true;
						temp_big_timer++;
					}
				}
				else if (temp_small_timer >= number_small)
				{
					isBigBullet = true;
				}
				else
				{
					isBigBullet = false;
					temp_small_timer++;
				}
				int random_index = UnityEngine.Random.Range(0, angle_list.Count);
				float angle = angle_list[random_index];
				// Removing the chosen angle and speed puts every bullet in a burst on a distinct
				// angle and speed.
				angle_list.RemoveAt(random_index);
				Vector2 move_dir = Vector2.zero;
				// The negative cosine sends bullets toward -x, and the sine spreads them up or
				// down.
				move_dir.x = -Mathf.Cos(angle);
				move_dir.y = Mathf.Sin(angle);
				random_index = UnityEngine.Random.Range(0, speed_list.Count);
				float move_speed = speed_list[random_index];
				speed_list.RemoveAt(random_index);
				// Steeper shots are slowed slightly: at 15° (0.262 rad) the speed drops by about
				// 0.026.
				move_speed -= Mathf.Abs(angle) / 10f;
				this.BornBullet(move_dir, move_speed, isBigBullet);
				yield return new WaitForSeconds(0.05f);
			}
			yield break;
		}

		/// <summary>
		/// Spawns a non-networked bullet at the boss position offset by (-1.5, -0.05); each client
		/// creates its own bullets because the RPC runs the burst everywhere.
		/// </summary>
		private void BornBullet(Vector2 move_dir, float move_speed, bool isBigBullet)
		{
			GameObject bullet = null;
			if (isBigBullet)
			{
				bullet = UnityEngine.Object.Instantiate<GameObject>(this.boss_bullet_prefab);
			}
			else
			{
				bullet = UnityEngine.Object.Instantiate<GameObject>(this.boss_bullet_s_prefab);
			}
			Vector3 position = base.transform.position;
			position.x -= 1.5f;
			position.y -= 0.05f;
			bullet.transform.position = position;
			bullet.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			DamageInfo damageInfo = bullet.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damageInfo.tag = "eDamage_collider";
			if (isBigBullet)
			{
				// Damage is attack × attack0's damage_factor, truncated to an int, and small
				// bullets get 80% of it; attack 100 with factor 1.5 gives 150 for big and 120 for
				// small.
				damageInfo.damage = (int)((float)this.monster.propertiesInspector.attack * this.monster.GetActionDataByAction("attack0").damage_factor);
			}
			else
			{
				damageInfo.damage = (int)((float)this.monster.propertiesInspector.attack * this.monster.GetActionDataByAction("attack0").damage_factor * 0.8f);
			}
			Anim_Throwing_Bullet anim_Throwing_Bullet = bullet.GetComponent<Anim_Throwing_Bullet>();
			anim_Throwing_Bullet.move_dir = move_dir;
			anim_Throwing_Bullet.speed = move_speed;
		}

		/// <summary>
		/// Throws out one pooled fragment per entry in the BreakableEntity's break list. Each gets
		/// a random offset and a vertical speed of 1.5–2.5, used for both acceleration and
		/// velocity. getDir() shifts the spawn point by 0.8 and sets the sign of the horizontal
		/// speed.
		/// </summary>
		[DoNotRename]
		private void born_BH_Fragments()
		{
			BreakableEntity breakable = base.GetComponent<BreakableEntity>();
			foreach (GameObject fragmentPrefab in breakable.m_breakFragmentList)
			{
				float offsetX = UnityEngine.Random.Range(-1f, 2f);
				float speedY = UnityEngine.Random.Range(1.5f, 2.5f);
				float offsetY = UnityEngine.Random.Range(-0.1f, 0.2f);
				Vector3 spawnPos = base.transform.position + new Vector3(offsetX + (float)this.monster.getDir() * 0.8f, offsetY, 0f);
				Vector3 init_accel = new Vector3(0f, speedY, 0f);
				Vector3 init_v = new Vector3(UnityEngine.Random.Range((float)this.monster.getDir() * 1f, (float)this.monster.getDir() * 3f), speedY, UnityEngine.Random.Range(-0.6f, 0.6f));
				PhysicalSimulate fragment = this.ddSystem.fragmentMgr.GetFragment(fragmentPrefab.name);
				fragment.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
				fragment.transform.position = spawnPos;
				fragment.Init(init_accel, init_v, speedY < 0f);
			}
		}

		[PunRPC]
		protected void OnEventBornBullet(int seed)
		{
			base.StartCoroutine(this.BornBulletProcess(seed));
		}

		/// <summary>
		/// Reached by RPC from the profile replay and called directly from Update and from the
		/// local boss-death event; starts the fade on both bramble ways.
		/// </summary>
		[PunRPC]
		protected void OnEventOpenBrambleWay()
		{
			this.bramble_way_1.BossDie();
			this.bramble_way_2.BossDie();
		}

		private enum BigHeadState
		{
			Ready,
			Battle,
			Angry
		}
	}
}
