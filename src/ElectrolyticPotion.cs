/*
 * Drinking shows the effect, and each tick drops a thunder strike at a random point near the owner
 * half a second later. The interval and the offset are drawn from Sync_Seed, so clients that share
 * the seed place strikes in the same spots. The strike's damage is set from the owner's max HP and
 * defence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class ElectrolyticPotion : Potion
    {
        public float radio = 2f;

        protected override void Start()
        {
            base.Start();
        }

        #region DrinkPotion
        protected override void DrinkPotion(int seed)
        {
            base.DrinkPotion(seed);
            ShowEffect();
        }
        #endregion

        #region TakeEffect
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected override void TakeEffect()
        {
            base.TakeEffect();

            Random.State state = Random.state;

            Random.InitState(Sync_Seed);
            // The draws must stay in this order on every client: the interval (1.2 to 2.0
            // seconds), then the x and y offsets within ±radio. With radio 2, strikes land in a 4
            // by 4 square centred on the owner.
            float oldVal = Random.Range(1.2f, 2.0f);

            float randomX = Random.Range(-radio, radio);
            float randomY = Random.Range(-radio, radio);

            // Only the owner advances the seed, after the interval and offset are drawn from the
            // same seed on every client.
            if (IsOwner) Sync_Seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);

            Random.state = state;
            takeEffect_interval = oldVal;

            Vector3 pos = owner.transform.position + new Vector3(randomX, randomY, 0f);

            StartCoroutine(Thunder(pos));
        }

        private IEnumerator Thunder(Vector3 pos)
        {
            yield return new WaitForSeconds(0.5f);

            GameObject thunder_obj = ddSystem.effectsMgr.getEffectByName("thunder");
            Transform thunder_damageObj = thunder_obj.transform.Find("noumenon/damageObject");

            if (thunder_damageObj != null)
            {
                DamageInfo info = thunder_damageObj.GetComponent<DamageInfo>();
                // Damage is 10% of max HP plus 80% of defence, truncated; maxHp 200 and defence 10
                // give 28. If the damage child is not found, the strike is neither configured nor
                // moved.
                info.damage = (int)(owner.propertiesInspector.maxHp * 0.1f + owner.propertiesInspector.defence * 0.8f);
                info.hard_value = 1;
                info.attacker_team_type = owner.MyTeamType;
                thunder_obj.transform.position = pos;
            }
        }
        #endregion
    }
}
