/*
 * While its owner plays the run animation state, this trigger sensor smashes breakable
 * non-creature objects it touches and bounces the owner off walls. A shadow hit zeroes the item's
 * blood and passes the owner's damage collider to the item's noumenon detector as a trigger enter.
 * A wall hit plays a hit animation, knocks the owner back and spawns impact effects. Both paths
 * shake the camera and the joystick.
 */
namespace Solvenex
{
using UnityEngine;

public class RiderShadowCollideDetector:MonoBehaviour
{
	private DDSystem ddSystem;
	private Animator animator;
	private Creature my_creature;
	private DamageInfo damageInfo;

	// Use this for initialization
	void Start()
	{
		// Needs a scene object named system that carries DDSystem, and a noumenon/damageObject
		// child under the parent.
		ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

		animator = transform.parent.GetComponent<Animator>();
		my_creature = transform.parent.GetComponent<Creature>();
		damageInfo = transform.parent.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Compares the full-path hash of the base layer's run state; in any other state, all
		// contacts are ignored.
		if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.run"))
		{
			if (other.transform.name.Equals("shadow"))
			{
				BreakableEntity item = other.transform.parent.GetComponent<BreakableEntity>();
				if (item != null && item.m_isCreature == false)
				{
					BreakableEntityCollideDetector movecollider = item.transform.Find("noumenon").GetComponent<BreakableEntityCollideDetector>();

					if(movecollider == null)
					{
						Debug.LogWarning("other breakable entity collide detector is null :  "+item.transform.name);
						return;
					}

					// Blood is zeroed before the forwarded enter, so the detector already sees the
					// item at 0.
					item.m_blood = 0;

					damageInfo.GetComponent<Collider2D>().enabled = true;
					// The damage collider is enabled first, then passed as the other collider in a
					// synthetic OnTriggerEnter2D sent to that detector and its children.
					movecollider.BroadcastMessage("OnTriggerEnter2D", damageInfo.GetComponent<Collider2D>());

					ddSystem.camCtrl.Shake();
					ddSystem.joystickCtrl.ShakeJoystick(0.3f);
				}
			}
			else if (other.gameObject.CompareTag("wall"))
			{
				animator.CrossFade("beAttackedA",0.1f);
				// Knockback is opposite the facing direction: a getDir of 1 gives -0.8.
				my_creature.BroadcastMessage("KnockBack", -0.8f * my_creature.getDir());
				ddSystem.camCtrl.Shake();
				ddSystem.joystickCtrl.ShakeJoystick(0.3f);

				// beHit
				GameObject beHit = ddSystem.effectsMgr.getEffectByName("beHit");
				if(null != beHit)
				{
					Vector3 pos = my_creature.transform.position;
					pos.x += my_creature.getDir() * 0.5f;
					pos.y -= 0.05f;
					beHit.transform.position = pos;
				}

				// smallStoneEffect
				for (int i = 0; i < 6; ++i)
				{
					// pos resets on each pass, but the dust offset adds to the stone offset only
					// when a stone effect was obtained. With getDir 1 and the owner at x 0, a
					// stone lands at 0.8 and dust at 0.3 to 1.3.
					Vector3 pos = my_creature.transform.position;
					
					GameObject smallStoneEffect = ddSystem.effectsMgr.getEffectByName("smallStoneEffect");
					if(null != smallStoneEffect)
					{
						pos.x += my_creature.getDir() * 0.8f;
						smallStoneEffect.transform.position = pos;
						smallStoneEffect.GetComponent<SmallStoneEffect>().SetupStone(2.0f);
					}
					
					GameObject dustRunningEffect = ddSystem.effectsMgr.getEffectByName("runningEffect",transform.localPosition,5);
					if(null != dustRunningEffect)
					{
						pos.x += UnityEngine.Random.Range(-0.5f, 0.5f);
						pos.y += UnityEngine.Random.Range(-0.2f, 0.2f);
						dustRunningEffect.transform.position = pos;
					}
				}
			}
		}

	}
}
}
