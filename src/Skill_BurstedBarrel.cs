/*
 * Spawns a fire explosion beside the skill object and softens its hit on characters. InitExtraObj
 * places the named explosion effect one unit ahead, with damage scaled from the owner hero's
 * attack. Start subscribes to character-hit events. The first hit whose attacker carries the
 * effect's name has its real damage cut to 10%, and the subscription is then dropped.
 */
using UnityEngine;

namespace Solvenex
{
    public class Skill_BurstedBarrel : ExtraObjInNet, Observer
    {
        public float atk_damage_factor;
        private string explode_effect_name = "fire_explode_effect";
        private Hero hero;

        protected override void Start()
        {
            base.Start();
            CharacterBeAttackedSub.GetInstance().addObserver(this);
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            hero = owner_net.GetComponent<Hero>();
            GameObject effect = ddSystem.effectsMgr.getEffectByName(explode_effect_name);
            Vector3 pos = transform.position;
            // One unit ahead along the facing sign, nudged 0.05 lower in z.
            pos.x += getDir();
            pos.z -= 0.05f;
            effect.transform.position = pos;
            effect.GetComponent<Entity>().changeDir(getDir());

            var damageInfo = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Without an owner hero, the effect keeps whatever damage it already had.
            if (hero != null)
            {
                damageInfo.damage = (int)(hero.propertiesInspector.attack * atk_damage_factor);
            }
            damageInfo.tag = "damage_collider";
            damageInfo.attacker_team_type = team_type;
            destroy_timer = 3;
        }

        protected override void DestroyObj()
        {
            base.DestroyObj();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            CharacterBeAttackedSub.GetInstance().removeObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            if (obEvent.type == ObEventType.CharacterBeAttacked && obEvent.obj != null)
            {
                AttackInfo atk_info = (AttackInfo)obEvent.obj;
                // Matching is by attacker name only, and real damage 57 becomes 5. Unsubscribing
                // means only the first matching hit is reduced.
                if (atk_info != null && atk_info.attacker.name.Equals(explode_effect_name))
                {
                    atk_info.real_damage = (int)(atk_info.real_damage * 0.1f);
                    ClearSelfFromSub();
                }
            }
        }
    }
}
