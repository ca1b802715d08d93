/*
 * Fires a projectile that spawns an explosion effect when it hits a wall head-on or strikes a
 * target. The explosion faces the same way as the projectile and receives a stronger copy of the
 * projectile's damage. When isDestroyWhenHit is set, the projectile drops a random reward and
 * removes itself after either kind of hit. The wall path and the attack path repeat the same
 * spawn-and-copy steps, except that the attack path shifts the explosion forward.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_FireBallForXMASPuppy : Anim_PenetratingArrow
    {
        public string explosion_name;
        public bool isDestroyWhenHit;
        /// <summary>
        /// Only four cases spawn an explosion: a side wall, or a ceiling or floor the projectile is
        /// moving toward. A floor touched while rising, for example, does nothing here.
        /// </summary>
        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);

            if (null != animator)
            {
                if (collide_dir == DIR.LEFT || collide_dir == DIR.RIGHT ||
                    (collide_dir == DIR.UP && speed_vec.y > 0) || (collide_dir == DIR.DOWN && speed_vec.y < 0))
                {
					GameObject explosion_obj = ddSystem.effectsMgr.getEffectByName(explosion_name);
					// The explosion lands exactly on the projectile, with no forward offset,
					// unlike in attackCollided.
					explosion_obj.transform.position = transform.position;
					explosion_obj.GetComponent<Entity>().changeDir(m_ent.getDir());

					DamageInfo dmg_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

					// copy damage info
					DamageInfo dmg_info_target = explosion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
					dmg_info_target.tag = dmg_info.tag;
					// The damage is cast to int, which truncates: 10 gives 12, and 7 gives 8 (8.4
					// truncated).
					dmg_info_target.damage = (int)(dmg_info.damage * 1.2f);
                    if (isDestroyWhenHit)
                    {
                        // The drop has to run before Destroy, because it reads this object's
                        // transform position.
                        AnimEvt_BornPresent();
						Destroy(gameObject);
                    }
                }
            }
        }

		protected override void attackCollided()
		{
			base.attackCollided();

			GameObject explosion_obj = ddSystem.effectsMgr.getEffectByName(explosion_name);
			Vector3 effect_pos = transform.position;
			// This shifts the explosion half a unit per unit of facing value, so it appears in
			// front of the struck target and not at the projectile's centre.
			effect_pos.x += m_ent.getDir() * 0.5f;
			explosion_obj.transform.position = effect_pos;
			explosion_obj.GetComponent<Entity>().changeDir(m_ent.getDir());

			DamageInfo dmg_info = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

			// copy damage info
			DamageInfo dmg_info_target = explosion_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			dmg_info_target.tag = dmg_info.tag;
			dmg_info_target.damage = (int)(dmg_info.damage * 1.2f);
            if (isDestroyWhenHit)
            {
                AnimEvt_BornPresent();
				Destroy(gameObject);
            }
		}

        public void AnimEvt_BornPresent()
        {
            // Only the Photon master client rolls and spawns drops, so networked clients don't
            // each create their own copy.
            if (!PhotonNetwork.isMasterClient) return;
            Vector3 pos = transform.position;

            // The integer overload of Random.Range returns 0 to 99. Each bucket below therefore
            // maps to a percentage: 25 each for Boomerang, Dagger and two apples, 3 each for the
            // six items from MagicOrb through SpellBook, 4 for SummonSkull and 3 for WeirdBlood.
            int random = Random.Range(0, 100);
            if (random < 25)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.Boomerang);
            }
            else if (random < 50)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.Dagger);
            }
            else if (random < 75)
            {
                DDSystem.Instance.itemDropSys.supply_dropSys.GetSupplyApple(pos);
                DDSystem.Instance.itemDropSys.supply_dropSys.GetSupplyApple(pos);
            }
            else if (random < 78)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.MagicOrb);
            }
            else if (random < 81)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.MagicPendantTypeA);
            }
            else if (random < 84)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.MagicPendantTypeB);
            }
            else if (random < 87)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.ScareCrowDoll);
            }
            else if (random < 90)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.SlimeBomb);
            }
            else if (random < 93)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.SpellBook);
            }
            else if (random < 97)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.SummonSkull);
            }
            else if (random < 100)
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos, Props.ActiveCategory.WeirdBlood);
            }
        }
    }
}
