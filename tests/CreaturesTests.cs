using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using Xunit;

/// <summary>
/// The monster and boss bases run through the game's own code: a slime's AI finds a hero in
/// reach, turns to it and swings; a boss's death reaches the boss stage, which unlocks the boss's
/// items and its achievement.
/// </summary>
public class CreaturesTests
{
	/// <summary>
	/// The part of the persistent system object the creatures use (DDSystem with the children it
	/// looks up) and a stage with its entity layers, in a local offline room.
	/// </summary>
	static DDSystem BuildWorld()
	{
		Engine.Reset();
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("test");
		GameSettingMgr.singleton.player_num = 1;

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();

		GameObject sys = new GameObject("system");
		GameObject single = new GameObject("SingleSystem");
		single.transform.parent = sys.transform;
		GameStageCtrl stageCtrl = single.AddComponent<GameStageCtrl>();
		single.AddComponent<ManualDataMgr>();
		GameObject dataMgr = new GameObject("GameDataMgr");
		dataMgr.transform.parent = sys.transform;
		dataMgr.AddComponent<GameDataMgr>();
		GameObject achievements = new GameObject("AchievementMgr");
		achievements.transform.parent = sys.transform;
		achievements.AddComponent<AchievementMgr>();
		GameObject daily = new GameObject("DailyTaskMgr");
		daily.transform.parent = sys.transform;
		daily.AddComponent<DailyTaskMgr>();
		GameObject propsMgr = new GameObject("PropsMgr");
		propsMgr.transform.parent = sys.transform;
		PropsMgr props = propsMgr.AddComponent<PropsMgr>();
		props.passive_common_list = new List<PropsInfo>();
		props.passive_elf_list = new List<PropsInfo>();
		props.passive_treasure_list = new List<PropsInfo>();
		props.active_props_list = new List<PropsInfo>();
		GameObject equipMgr = new GameObject("EquipmentMgr");
		equipMgr.transform.parent = sys.transform;
		equipMgr.AddComponent<EquipmentMgr>();
		sys.AddComponent<PhotonView>();
		DDSystem ddSystem = sys.AddComponent<DDSystem>();

		new GameObject("UI_Root").AddComponent<UIMgr>();

		GameObject stage = new GameObject("stage");
		GameObject entity = new GameObject("entity");
		entity.transform.parent = stage.transform;
		foreach (string layer in new[] { "hero", "monster", "other", "item", "temp_objs" })
		{
			new GameObject(layer).transform.parent = entity.transform;
		}
		stageCtrl.cur_stage = stage.AddComponent<GameStage>();
		stageCtrl.isEveryClientsLoadSceneOver = true;
		return ddSystem;
	}

	/// <summary>
	/// A creature as its prefab holds it: a network view, an animator in its entry state, the
	/// body (noumenon with its hit box and damage box) and its shadow.
	/// </summary>
	static GameObject BuildBody(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<PhotonView>();
		go.AddComponent<Animator>();
		GameObject noumenon = new GameObject("noumenon");
		noumenon.transform.parent = go.transform;
		noumenon.AddComponent<BoxCollider2D>();
		GameObject damage = new GameObject("damageObject");
		damage.transform.parent = noumenon.transform;
		damage.AddComponent<DamageInfo>();
		GameObject shadow = new GameObject("shadow");
		shadow.transform.parent = go.transform;
		shadow.AddComponent<BoxCollider2D>();
		return go;
	}

	static GameObject Spawn(string name, System.Func<GameObject> build, Vector3 pos, Transform layer)
	{
		Resources.Register(name, build);
		GameObject go = PhotonNetwork.Instantiate(name, pos, Quaternion.identity, 0);
		go.transform.parent = layer;
		// the controller's entry state
		go.GetComponent<Animator>().Play("idle");
		return go;
	}

	[Fact]
	public void SlimeFindsHeroInReachTurnsAndAttacks()
	{
		DDSystem ddSystem = BuildWorld();
		GameStage stage = ddSystem.stageCtrl.cur_stage;

		GameObject slime = Spawn("Slime", () =>
		{
			GameObject go = BuildBody("Slime");
			go.AddComponent<Monster>();
			MonsterData data = go.AddComponent<MonsterData>();
			data.Name = "Slime";
			data.hp = 30;
			data.attack = 5;
			data.Speed = 100;
			data.Attack_Dis = 300;
			go.AddComponent<MonsterAnim>();
			go.AddComponent<AI_Slime>();
			return go;
		}, new Vector3(0f, 0f, 0f), stage.monster_layer);

		// a creature on the heroes' side (the hero layer holds the heroes and those who fight for
		// them), half a unit behind the slime, which faces right
		GameObject hero = Spawn("Target", () =>
		{
			GameObject go = BuildBody("Target");
			go.AddComponent<Creature>();
			return go;
		}, new Vector3(-0.5f, 0f, 0f), stage.hero_layer);

		Monster monster = slime.GetComponent<Monster>();
		MonsterAnim anim = slime.GetComponent<MonsterAnim>();
		Assert.Equal(1, monster.getDir());

		bool attacked = false;
		for (int i = 0; i < 600 && !attacked; i++)
		{
			Engine.Step();
			attacked = !anim.isNotInState("attack0");
		}

		Assert.True(attacked, "the slime never started its attack");
		Assert.Same(hero.transform, slime.GetComponent<MonsterAI>().getAttackTarget());
		Engine.Step();
		Assert.Equal(-1, monster.getDir());
	}

	[Fact]
	public void BossDieReachesBossStageWhichUnlocksItsItemsAndAchievement()
	{
		DDSystem ddSystem = BuildWorld();
		GameStage stage = ddSystem.stageCtrl.cur_stage;
		// one common prop that drops from the start, and the one this boss unlocks
		PropsInfo free = new PropsInfo { itemName = "Apple", isCanDrop = true, drop_num = 1, props_type = Props.PropsType.Passive, passive_type = Props.PassiveType.Common };
		PropsInfo locked = new PropsInfo { itemName = "Halo", isCanDrop = false, drop_num = 1, props_type = Props.PropsType.Passive, passive_type = Props.PassiveType.Common };
		ddSystem.propsMgr.passive_common_list.Add(free);
		ddSystem.propsMgr.passive_common_list.Add(locked);
		GameObject halo = Engine.BuildAsset(() => new GameObject("Halo"));
		halo.AddComponent<Props>().itemName = "Halo";

		GameObject boss = Spawn("God", () =>
		{
			GameObject go = BuildBody("God");
			Monster m = go.AddComponent<Monster>();
			m.m_isBoss = true;
			m.unLockPropsList = new List<Props> { halo.GetComponent<Props>() };
			m.unLockEquipList = new List<Equipment>();
			MonsterData data = go.AddComponent<MonsterData>();
			data.Name = "God";
			data.hp = 100;
			data.Speed = 100;
			data.Attack_Dis = 100;
			go.AddComponent<MonsterAnim>();
			go.AddComponent<AI_Boss_God>();
			return go;
		}, new Vector3(0f, 0f, 0f), stage.monster_layer);
		Monster monster = boss.GetComponent<Monster>();

		GameObject ctrlGo = new GameObject("BossStageCtrl");
		ctrlGo.AddComponent<BossStageUI>();
		BossStageCtrl ctrl = ctrlGo.AddComponent<BossStageCtrl>();
		ctrl.boss_list = new List<Monster> { monster };
		ctrl.born_gold_chest_timer = 0.5f;

		Engine.Step(5);
		Assert.True(monster.IsAlive);
		Assert.DoesNotContain(locked, ddSystem.propsMgr.GetPassPropsList(Props.PassiveType.Common));

		boss.GetComponent<BossAI>().BossDie();
		Engine.Step(60);

		Assert.False(monster.IsAlive);
		Assert.Contains(locked, ddSystem.propsMgr.GetPassPropsList(Props.PassiveType.Common));
		bool gained;
		Steamworks.SteamUserStats.GetAchievement(AchievementType.God.ToString(), out gained);
		Assert.True(gained);
	}
}
