/*
 * Runs a melee monster's AI: it picks a hero target, moves around it in randomly chosen patterns
 * and starts a dash attack when the target is close and roughly level. During a dash it steers
 * vertically toward the target, stops near the stored dash target, and sends the dash state to
 * other Photon clients. An animation event on the master client spawns evil explosions on all
 * clients, each carrying the monster's attack value as damage.
 */
using UnityEngine;
using System;

namespace Solvenex
{
public class AI_Maggot : MonsterAI 
{

	private Transform dashAtk_target = null;
	private bool _sync_dash_info_flag = false;

	//生命周期

	protected override void Start()
	{
		base.Start();

		monster.born();
		monsterAnim.born();

		// Assigned after base.Start(), so it replaces any value set during base start-up.
		attack_rate = 1.8f;
	}

	protected override void Update ()
	{
		base.Update ();

		// Checked every frame, so the death animation is requested on each frame while HP stays at
		// or below zero.
		if(monster.propertiesInspector.CurrentHp <= 0)
		{
			monster.IsAlive = false;
			monsterAnim.die();
		}
	}

    protected override void resetTarget()
    {
        base.resetTarget();

        // With no target it takes the nearest hero within 10; otherwise it tries a random
        // discovered hero within 5 and keeps the current target if none is found.
        if (null == attack_target)
        {
			attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 10);
        }
        else 
        {
            Transform newTarget = MyAI.getRandomTransformDiscovered(hero_layer.transform, this.transform, 5f);
            if (newTarget != null)
            {
                attack_target = newTarget;
            }
        }		
    }

	protected override void move()
	{
		base.move();

		// A new pattern is chosen only when m_moveType is 0. randomNum 0 rests (10%); otherwise
		// distance under 1 backs away; else 1–4 circles, 5–7 and 8–9 take the two side patterns;
		// e.g. randomNum 6 at distance 3 gives the one-side pattern.
		if(m_moveType == 0)
		{			
			int randomNum = UnityEngine.Random.Range (0, 10);

			if (randomNum == 0) 
			{
				beginRest (UnityEngine.Random.Range (0.5f, 1.5f));
			} 
			else if(dist_2_target < 1f)
			{
				beginMoveAwayTargetXAwayYNear (UnityEngine.Random.Range (0.5f, 3f));
			} 
			else if(randomNum < 5) 
			{                
				beginMoveToAround (1f, UnityEngine.Random.Range (1f, 2f), UnityEngine.Random.Range(2f, 10f));
			} 
			else if(randomNum < 8)
			{
				beginMoveAroundForTargetOneSideAnotherWay (1f, UnityEngine.Random.Range (3f, 10f), UnityEngine.Random.Range(0f, 0.15f));
			} 
			else 
			{
				beginMoveAroundForTargetAnotherSide (3f, UnityEngine.Random.Range (3f, 10f), UnityEngine.Random.Range(0f, 0.15f));
			}
		}

		// Checked after the pattern choice, so a blocked move overrides whatever was just started.
		if (monster.moveHandler.isBlock ()) 
		{
			beginBlockMove (UnityEngine.Random.Range (1f, 2f));
		}
	}

	protected override void attack()
	{
		base.attack();

		// doAttack is cleared so one attack fires per grant, and the target is stored so the dash
		// keeps chasing it even if attack_target changes.
		if(doAttack && dist_2_target < monster.AttackDis
			&& monsterAnim.isCanAtk() && diff_y_abs < 0.5f)
		{
			doAttack = false;
			monsterAnim.attack0 ();

			turnToTarget();

			dashAtk_target = attack_target;
		}

		// While dashing, x follows the facing direction and y the vertical offset to the current
		// attack target.
		if (attack_target != null && dashAtk_target != null && monster.isDashFont) {
			Vector2 dash_dir = Vector2.zero;
			dash_dir.x = monster.getDir ();
			dash_dir.y = attack_target.position.y - this.transform.position.y;

			monster.dash_dir = dash_dir;

			float dis = MyMath.Distance (transform.position, dashAtk_target.transform.position);

			// Within 0.8 units the dash stops; the RPC goes out only while speed is nonzero, so
			// others are told once.
			if (dis < 0.8f) {				
				if (monster.dashFront_speed != 0) {
					photonView.RPC ("RpcSetDashFrontSpeed", PhotonTargets.Others, new object[]{ 0f});
				}

				monster.dashFront_speed = 0;
			}

			// The flag is set on every frame outside a dash, so the direction is sent once, on the
			// first dash frame.
			if (_sync_dash_info_flag) {
				_sync_dash_info_flag = false;
				monster.photonView.RPC ("RpcSetDashDirInDashFront",
					PhotonTargets.Others,
					new object[]{ monster.dash_dir });	
			}
		} 
		else 
		{
			_sync_dash_info_flag = true;
		}		
	}

    #region animation event
    [OPS.Obfuscator.Attribute.DoNotRename]
    public void SoulErosionAtkEvilExplode()
    {
        // Only the master picks the four random offsets (up to 1.2 in x and y); sending to All
        // makes every client spawn at identical positions.
        if (!PhotonNetwork.isMasterClient)
            return;

        if (m_isSoulErosion)
        {
            for (int i = 0; i < 4; ++i)
            {
                Vector3 born_p = this.transform.position;
                born_p.x += UnityEngine.Random.Range(-1.2f, 1.2f);
                born_p.y += UnityEngine.Random.Range(-1.2f, 1.2f);
                photonView.RPC("OnEventBornEvilExplosion", PhotonTargets.All, new object[] { born_p });
            }
        }
    }
#endregion

    [PunRPC]
	protected void OnEventBornEvilExplosion(Vector3 born_p)
	{
		BornEvilExplosion (born_p);
	}

	/// <summary>
	/// The Vector3 from the RPC becomes a Vector2, so the effect is placed with z set to 0.
	/// </summary>
	private void BornEvilExplosion(Vector2 born_pos)
	{
		GameObject obj = ddSystem.effectsMgr.getEffectByName ("evil_explode_effect");
		obj.transform.position = (Vector3)born_pos;

		DamageInfo damageInfo = obj.transform.Find ("noumenon/damageObject").GetComponent<DamageInfo> ();
		damageInfo.damage = monster.propertiesInspector.attack;
		damageInfo.tag = "eDamage_collider";
	}
}

}
