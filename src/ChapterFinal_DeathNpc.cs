/*
 * A summoned NPC whose sprites start fully transparent and fade in or out under timed coroutines,
 * plus an attack that spawns one energy ball per hero. Start hides the whole sprite hierarchy and
 * records this object's name as a killed boss. beginSummon and BeginHideMonster each notify the
 * main camera's Chapter0_Camera, play the portal sound and run a fade loop that drives
 * setMonsterAlpha every fixed update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{

public class ChapterFinal_DeathNpc : Npc 
{
	public GameObject energy_ball;
	// Use this for initialization
	protected override void Start () 
	{
        base.Start();
		setMonsterAlpha(transform, 0f);
		ddSystem.manualDataMgr.AddKilledBoss(this.name);
	}
	
	private IEnumerator SummonTimer()
	{
		float m_timer = 0f;
		while (m_timer < 4f)
		{
			// Alpha is m_timer / 1.5, so it reaches 1 after 1.5 seconds. The loop keeps writing
			// values above 1 until 4 seconds have passed.
			setMonsterAlpha(transform, m_timer / 1.5f);
			m_timer += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
	
	public void beginSummon()
	{
		Camera.main.GetComponent<Chapter0_Camera>().SummonMonster();
		GameObject.Find("system").GetComponent<DDSystem>().audioMgr.playSoundEffect("portal_summon");
		StartCoroutine(SummonTimer());
		
		// Runs alongside the fade: the background music switches 2 seconds after the fade begins.
		StartCoroutine(playTerribleHappenSound());
	}
	
	private IEnumerator playTerribleHappenSound()
	{
		yield return new WaitForSeconds(2f);
		GameObject.Find("system").GetComponent<DDSystem>().audioMgr.playBkgMusic("terrible_happen");
	}
	
	/// <summary>
	/// Recurses through every descendant, so sprites on child objects fade together. A transform
	/// without a SpriteRenderer is skipped, but its children are still visited.
	/// </summary>
	private void setMonsterAlpha(Transform t, float alpha)
	{
		SpriteRenderer renderer1 = t.GetComponent<SpriteRenderer>();
		if (renderer1 != null)
		{
			Color c = renderer1.color;
			c.a = alpha;
			renderer1.color = c;
		}
		
		for (int i = 0; i < t.childCount; ++i)
		{
			setMonsterAlpha(t.GetChild(i), alpha);
		} 
	}
	
	[DoNotRename]
	void BornBall()
	{
		// One ball per hero, all spawned at the damageObject child's position. Each ball is told
		// its target hero's NetId and is parented to the current stage's other layer.
		var pos = this.entity.NoumenonTransform.Find("damageObject").position;
		for (int i = 0; i < ddSystem.heros.Count; ++i)
		{
			var obj = (GameObject)Instantiate(energy_ball);
			obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
			obj.BroadcastMessage("MsgSetupAttackTarget", ddSystem.heros[i].NetId);
			obj.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
			obj.transform.position = pos;
		}
	}
	
	public void BeginHideMonster()
	{
		Camera.main.GetComponent<Chapter0_Camera>().HideMonster();
		GameObject.Find("system").GetComponent<DDSystem>().audioMgr.playSoundEffect("portal_summon");
		StartCoroutine(HideMonsterTimer());
	}
	
	private IEnumerator HideMonsterTimer()
	{
		float m_timer = 4f;
		while (m_timer >= 0f)
		{
			// Starts at 4 / 1.5 ≈ 2.67, so the visible fade only begins once the timer drops below
			// 1.5, about 2.5 seconds in.
			setMonsterAlpha(transform, m_timer / 1.5f);
			m_timer -= Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
}

} // namespace
