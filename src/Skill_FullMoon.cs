/*
 * Attaches the werewolf effect to the owner at its local origin and sets destroy_timer to 3. On
 * the owner's own client, one second later, it turns a Hero into a werewolf or a dog. A Teammate
 * with a TeammateAI becomes a wolf or a dog instead.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_FullMoon : ExtraObjInNet
    {
        public int success_percent;

        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            var werewolf_effect = ddSystem.effectsMgr.getEffectByName ("skill_werewolfEffect");
            werewolf_effect.transform.parent = owner_net.transform;
            werewolf_effect.transform.localPosition = Vector3.zero;
            werewolf_effect.transform.localScale = Vector3.one;
            werewolf_effect.transform.localRotation = Quaternion.identity;
            if (owner_net.isMine) {
                StartCoroutine (BecomeWerewolfDelay ());
            }
            destroy_timer = 3;
        }

        IEnumerator BecomeWerewolfDelay ()
        {
            yield return new WaitForSeconds (1);
            // Random.Range(0, 100) yields 0 to 99, so with 100 every roll succeeds. A value of 30
            // would succeed only on rolls 0 to 29.
            success_percent = 100; //石化狼人的时候，会换成固定成功率
            var random = UnityEngine.Random.Range (0, 100);
            var c = owner_net.GetComponent<Creature> ();

            if (c is Hero) {
                var h = (Hero)c;
                if (random < success_percent) {
                    h.becomeWerewolf ();
                } else {//变异狗
                    h.becomeAnimal (CharaAnimType.CharaDog);
                }
            } else if (c is Teammate) {
                var mate = c.GetComponent<TeammateAI> ();
                if (mate != null) {
                    if (random < success_percent) {
                        mate.BecomeWolf ();
                    } else {
                        mate.becomeAnimals (TeammateAI.AnimalType.Dog);
                    }
                }
            }
        }


    }
}
