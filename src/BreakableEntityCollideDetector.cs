/*
 * Turns trigger contacts on a breakable object's body collider into hits on the BreakableEntity
 * found on its parent. A damage collider that misses the vertical range check on entry is
 * remembered and re-tested every stay frame until it lands or leaves. A Monster that has fallen
 * down breaks the object on contact, and in PVP mode a Hero that has fallen down does too. A
 * landed hit plays effects and then either detonates a BombBarrel or passes damage and a hit point
 * to the entity. On the master client a hit may also open a Chest for the attacking hero. Every
 * handler does nothing before Start, or while the parent entity is flagged as a creature.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
	public class BreakableEntityCollideDetector : MonoBehaviour {
		
		private BreakableEntity breakableEntity;
		private DDSystem ddSystem;
        private BoxCollider2D m_body_collider;
		/// <summary>
		/// Damage colliders that entered but missed the range check. OnTriggerStay2D retries them
		/// and drops each one once it lands, and OnTriggerExit2D drops one when it leaves.
		/// </summary>
		private List<Collider2D> other_damage_list = new List<Collider2D>();
        /// <summary>
        /// Heroes whose shadow or body collider entered. Each is kept until it leaves or breaks
        /// this object, so OnTriggerStay2D can keep checking whether it has fallen down.
        /// </summary>
        private List<Hero> pvp_hero_list = new List<Hero>();
        /// <summary>
        /// Stays false until Start has cached the components, so trigger callbacks that arrive
        /// earlier are ignored.
        /// </summary>
        private bool isStart;

        void Start() {
            isStart = true;
            other_damage_list = new List<Collider2D>();
            breakableEntity = transform.parent.GetComponent<BreakableEntity>();
            // Needs a scene object named system that carries DDSystem, because the effects manager
            // and PVP settings are read from it.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            m_body_collider = GetComponent<BoxCollider2D>();
            pvp_hero_list = new List<Hero>();
        }

        /// <summary>
        /// Routes by the other collider's tag: eBody_collider goes to BeAttackedByEntity,
        /// hero_shadow or mBody_collider goes to the PVP path, and the three damage tags go to
        /// BeAttacked.
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            if (!isStart) return;

            // Colliders without a rigidbody are ignored, because ShowEffect reads the attacker
            // through it.
            if (other.attachedRigidbody == null)
            {
                return;
            }


            if (null != breakableEntity)
            {
                if (breakableEntity.m_isCreature)
                {
                    return;
                }
            }
            if (other.gameObject.CompareTag ("eBody_collider"))
			{
                BeAttackedByEntity (other);
			}
			else if(other.gameObject.CompareTag ("hero_shadow") || other.gameObject.CompareTag ("mBody_collider"))
			{
                // A Hero on the collider's parent is recorded only once, even if both its shadow
                // and its body collider enter.
                if (other.transform.parent.GetComponent<Hero>() && !pvp_hero_list.Contains(other.transform.parent.GetComponent<Hero>()))
                {
                    pvp_hero_list.Add(other.transform.parent.GetComponent<Hero>());
                }
                BeAttackedByHeroPVP(other);
            }
			else if(other.gameObject.CompareTag ("mDamage_collider") ||
              other.gameObject.CompareTag ("eDamage_collider") ||
              other.gameObject.CompareTag ("damage_collider"))
			{
                // A collider already waiting for a retry in OnTriggerStay2D does not hit again on
                // a second entry callback.
                if (other_damage_list.Contains(other))
                    return;

                // A false result (skipped, or out of range) puts the collider on the retry list. A
                // true result means the hit has already been applied.
                bool isColider = BeAttacked(other);
                if (!isColider)
                {
                    other_damage_list.Add(other);
                }

            }

        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (!isStart) return;

            if (null != breakableEntity)
            {
                if (breakableEntity.m_isCreature)
                {
                    return;
                }
            }

            // Recorded heroes are re-checked every frame, so a hero that falls down while already
            // overlapping still breaks the object.
            if (pvp_hero_list.Count > 0 && other.transform.parent != null && other.transform.parent.GetComponent<Hero>() && pvp_hero_list.Contains(other.transform.parent.GetComponent<Hero>()))
            {
                BeAttackedByHeroPVP(other);
            }

            // Only colliders that missed on entry are retried. One that hit on entry is not in the
            // list, so it does not hit again during the same overlap.
            if (!other_damage_list.Contains(other))
                return;

            if (other.gameObject.CompareTag ("mDamage_collider") || 
				other.gameObject.CompareTag ("eDamage_collider") || 
				other.gameObject.CompareTag ("damage_collider"))
			{
				bool isColider = BeAttacked(other);
				if (isColider) 
				{
					other_damage_list.Remove(other);
				}
			}
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (!isStart) return;

            if (null != breakableEntity)
            {
                if (breakableEntity.m_isCreature)
                {
                    return;
                }
            }

            if (other_damage_list.Contains(other))
            {
                other_damage_list.Remove(other);
                // List.Remove drops only the first match, so this clears at most one null entry
                // left by a destroyed collider.
                other_damage_list.Remove(null);
            }

            // The same cleanup is done for a hero leaving the trigger, again removing at most one
            // null entry.
            if (other.transform.parent != null && other.transform.parent.GetComponent<Hero>() && pvp_hero_list.Contains(other.transform.parent.GetComponent<Hero>()))
            {
                pvp_hero_list.Remove(other.transform.parent.GetComponent<Hero>());
                pvp_hero_list.Remove(null);
            }
        }



		/// <summary>
		/// Applies a damage collider's hit and returns true. It returns false without side effects
		/// for an eDamage_collider whose rigidbody carries a FlyingObj, or when the attacker's
		/// height misses the body. The attacker is taken to be the damage collider's grandparent
		/// transform.
		/// </summary>
		private bool BeAttacked(Collider2D other)
		{
			if(other.gameObject.CompareTag ("eDamage_collider") 
				&& other.attachedRigidbody.GetComponent<FlyingObj>() != null)
			{
				return false;
			}


            DamageInfo damageInfo = other.gameObject.GetComponent<DamageInfo>();

            Transform attackerObj = other.transform.parent.parent;

            bool isAttackedRect = IsAttacked(attackerObj, damageInfo.damage_width);

			if(isAttackedRect)
			{
                //particle
                if (! damageInfo.attack_effect.Equals(string.Empty))
                {
					// A custom attack_effect replaces the default beHit. The extra attackImpact
					// effect is shown only with the default, and only when hard_value is 2 or
					// more.
					ShowEffect (other,damageInfo.attack_effect,1);

				}
                else
                {
					ShowEffect (other,"beHit",1);
                    if (damageInfo.hard_value >= 2)
                    {
                        ShowEffect(other, "attackImpact",1);
                    }
                }

                // Half of all hits show SE_Clank and half show SE_Crack. The direction is 1 when
                // the attacker is left of this object and -1 otherwise.
                if (Random.Range(0, 100) < 50)
                {
                    if (attackerObj.position.x < this.transform.position.x)
                        ShowEffect(other, "SE_Clank",1);
                    else
                        ShowEffect(other, "SE_Clank",-1);
                }
                else
                {
                    if (attackerObj.position.x < this.transform.position.x)
                        ShowEffect(other, "SE_Crack",1);
                    else
                        ShowEffect(other, "SE_Crack",-1);
                }

                // A bomb barrel detonates and breaks outright with force 100. The direction is -1
                // when the attacker is to the right and 1 otherwise.
                if (breakableEntity.GetComponent<BombBarrel>() != null)
                {
                    breakableEntity.GetComponent<BombBarrel>().Bomb();
                    breakableEntity.Break(attackerObj.position.x > this.transform.position.x ? -1 : 1, 100);
                }
                else
                {
                    // The hit point is the midpoint of the two collider centres, made relative to
                    // the entity. For example, centres (2,1) and (0,1) give (1,1), and with the
                    // entity at (0.5,0) the entity receives (0.5,1).
                    Vector3 otherCenter = other.bounds.center;
                    Vector3 bodyColliderCenter = GetComponent<BoxCollider2D>().bounds.center;
                    Vector3 lastPos = new Vector3((otherCenter.x + bodyColliderCenter.x) / 2, (otherCenter.y + bodyColliderCenter.y) / 2, 0);
                    
                    lastPos -= breakableEntity.transform.position;

                    breakableEntity.BeAttacked(damageInfo, attackerObj,lastPos);
                }

				// Tells every component under the attacker that its attack connected, and does not
				// require any receiver.
				attackerObj.BroadcastMessage ("attackCollided",SendMessageOptions.DontRequireReceiver);

                // Chest opening runs only on the Photon master client, and only for
                // mDamage_collider hits.
                if (PhotonNetwork.isMasterClient)
                {
                    if (other.gameObject.CompareTag ("mDamage_collider"))
					{
						if(breakableEntity.GetComponent<Chest>() != null)
						{
							Chest chest_script = breakableEntity.GetComponent<Chest>();
							Transform chest_interactive_master = null;
							
                            // The opener is resolved to a hero. A FlyingObj attacker gives its
                            // owner, an ExtraObjInNet named with Wallet_Atk gives its owner, and
                            // any other attacker stands for itself. If the result carries no Hero,
                            // the local player's NetId is used instead.
                            if (chest_script.isCanOpenByAttack && chest_script.IsCanInteraction())
                            {
								if(attackerObj.GetComponent<FlyingObj>() != null)
								{
									if(attackerObj.GetComponent<FlyingObj>().GetOwner())
									{
										chest_interactive_master = attackerObj.GetComponent<FlyingObj>().GetOwner();
									}
								}
                                else if(attackerObj.GetComponent<ExtraObjInNet>()!= null)
                                {
                                    if(attackerObj.name.Contains("Wallet_Atk") )
                                    {
                                        chest_interactive_master = attackerObj.GetComponent<ExtraObjInNet>().getOwner();
                                    }else{
                                        chest_interactive_master = attackerObj;
                                    }
                                }
								else
								{
									chest_interactive_master = attackerObj;
								}
								
								if(chest_interactive_master != null && chest_interactive_master.GetComponent<Hero>() != null)
								{
									chest_script.Interaction(chest_interactive_master.GetComponent<Hero>().NetId);
								}
								else
								{
									chest_script.Interaction(ddSystem.GetLocalPlayer().NetId);
								} 
								
							}
						}
					}
				}
				
				return true;
			}
			else
			{
                return false;
            }
        }

        /// <summary>
        /// Vertical overlap test between the entity's band (its y ± BodySize.z/2) and the
        /// attacker's band (its y ± attackWidth/2). For example, an entity at y 0 with BodySize.z 1
        /// spans -0.5 to 0.5, and an attacker at y 0.8 with width 0.4 spans 0.6 to 1.0; since 0.5
        /// &lt; 0.6 the result is false. Bands whose edges just touch count as a hit.
        /// </summary>
        private bool IsAttacked(Transform other, float attackWidth)
        {
            if (breakableEntity == null || other == null) return false;

            float thisPosY = breakableEntity.transform.position.y;
            float thisHalfHeight = breakableEntity.BodySize.z / 2;

            float otherPosY = other.position.y;

            if ((thisPosY + thisHalfHeight < otherPosY - attackWidth / 2) || (thisPosY - thisHalfHeight > otherPosY + attackWidth / 2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the named effect from the effects manager and places it at this object's parent
        /// x, shifted by 0.15 times the attacker rigidbody's z scale, and 0.1 below the entity's y.
        /// Every child not named shadow is raised to the body collider's centre plus a tenth of its
        /// height. A dir of 1 faces the effect right; any other value mirrors it with z scale -1
        /// and a 180 degree Y rotation.
        /// </summary>
        private void ShowEffect(Collider2D other,string effectName, int dir = 1)
		{
			Transform attackerObj = other.attachedRigidbody.transform;
            // blood_spread_effect is shown only if this object itself carries a Creature.
            if (effectName.Equals("blood_spread_effect"))
            {
                Creature creatureTemp = this.GetComponent<Creature>();
                if (creatureTemp == null)
                {
                    return;
                }
            }
			GameObject effectObj = ddSystem.effectsMgr.getEffectByName(effectName);
            Vector3 pos = Vector3.zero;
            pos.x= this.transform.parent.position.x;
            pos.x -=  attackerObj.transform.localScale.z * 0.15f;
            pos.y = breakableEntity.transform.position.y;
            pos.y -= 0.1f;
            effectObj.transform.position = pos;
            Vector3 childPos = pos;
            childPos.y = m_body_collider.bounds.center.y + m_body_collider.bounds.size.y / 10;
            for (int i = 0; i < effectObj.transform.childCount; ++i)
            {
                Transform child = effectObj.transform.GetChild(i);

                if (!child.name.Equals("shadow"))
                {
                    child.position = childPos;
                }
            }
            if (dir == 1)
            {
                Vector3 scale = effectObj.transform.localScale;
                scale.z = 1;
                effectObj.transform.localScale = scale;
                Quaternion quaRight = Quaternion.Euler(new Vector3(0, 0, 0));
                effectObj.transform.localRotation = quaRight;

                effectObj.GetComponent<Entity>().changeDir(1);
            }
            else
            {
                Vector3 scale = effectObj.transform.localScale;
                scale.z = -1;
                effectObj.transform.localScale = scale;
                Quaternion quaRight = Quaternion.Euler(new Vector3(0, 180, 0));
                effectObj.transform.localRotation = quaRight;

                effectObj.GetComponent<Entity>().changeDir(-1);
            }
        }


		/// <summary>
		/// Breaks or damages the object when a Monster that has fallen down touches it within the
		/// vertical band, using the monster's BodySize.z as the attack width. Colliders whose
		/// parent has no Monster are ignored.
		/// </summary>
		public void BeAttackedByEntity(Collider2D other)
		{

            Entity em = other.transform.parent.GetComponent<Monster>();
            bool isFell = false;
            if (null != em)
            {
                isFell = (em as Monster).IsFellDown;
            }
            else
            {
                isFell = false;
                return;
            }

            Vector3 entitySize = em.BodySize;
            if (isFell && IsAttacked(em.transform, entitySize.z))
            {
                if (breakableEntity.GetComponent<BombBarrel>() != null)
                {
                    breakableEntity.GetComponent<BombBarrel>().Bomb();

                    breakableEntity.Break(em.transform.position.x > this.transform.position.x ? -1 : 1, 100);
                }
                else
                {
                    Vector3 otherCenter = other.bounds.center;
                    Vector3 bodyColliderCenter = GetComponent<BoxCollider2D>().bounds.center;
                    Vector3 lastPos = new Vector3((otherCenter.x + bodyColliderCenter.x) / 2, (otherCenter.y + bodyColliderCenter.y) / 2, 0);
                    lastPos -= breakableEntity.transform.position;
                    // The direction points away from the monster: -1 when it is right of this
                    // object, 1 otherwise.
                    int dir = em.transform.position.x > this.transform.position.x ? -1 : 1;
                    breakableEntity.BeAttackedByEntity(dir, lastPos);
                }
            }
        }

        /// <summary>
        /// Runs only in PVP mode with destroyItemAtFlying enabled. It acts only for a Hero that has
        /// fallen down and is inside the wider band of IsAttackedPVP.
        /// </summary>
        public void BeAttackedByHeroPVP(Collider2D other)
        {

            if (!ddSystem.pvpMgr.getIsPVPMode) return;
            if (!ddSystem.pvpMgr.pvpMode.destroyItemAtFlying) return;

            Entity em = other.transform.parent.GetComponent<Hero>();
            bool isFell = false;
            if (null != em)
            {
                isFell = (em as Hero).IsFellDown;
            }
            else
            {
                isFell = false;
                return;
            }

            Vector3 entitySize = em.BodySize;
            if (isFell && IsAttackedPVP(em.transform, entitySize.z))
            {
                // The hero is dropped from the list so OnTriggerStay2D does not break the object
                // again during the same overlap.
                if (other.transform.parent.GetComponent<Hero>() && pvp_hero_list.Contains(other.transform.parent.GetComponent<Hero>()))
                {
                    pvp_hero_list.Remove(other.transform.parent.GetComponent<Hero>());
                    pvp_hero_list.Remove(null);
                }

                if (breakableEntity.GetComponent<BombBarrel>() != null)
                {
                    breakableEntity.GetComponent<BombBarrel>().Bomb();

                    breakableEntity.Break(em.transform.position.x > this.transform.position.x ? -1 : 1, 100);
                }
                else
                {
                    int dir = em.transform.position.x > this.transform.position.x ? -1 : 1;
                    // A non-bomb object breaks only when m_isCanBreaken is set, and with force 4
                    // rather than the 100 used for bombs.
                    if (breakableEntity.m_isCanBreaken)
                    {
                        breakableEntity.Break(dir, 4);
                    }
                }
            }
        }

        /// <summary>
        /// The same overlap test as IsAttacked, but the entity's band is BodySize.z/1.5 on each
        /// side instead of /2. For example, BodySize.z 1.2 gives ±0.8 instead of ±0.6, so heroes
        /// farther away vertically still count.
        /// </summary>
        private bool IsAttackedPVP(Transform other, float attackWidth)
        {
            float thisPosY = breakableEntity.transform.position.y;
            float thisHalfHeight = breakableEntity.BodySize.z / 1.5f;

            float otherPosY = other.position.y;

            if ((thisPosY + thisHalfHeight < otherPosY - attackWidth / 2) || (thisPosY - thisHalfHeight > otherPosY + attackWidth / 2))
            {
                return false;
            }

            return true;
        }

    }

}
