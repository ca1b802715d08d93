/*
 * Turns the owner into a wolf or a dog and then removes the potion, without running the base
 * drink. Only the owner's client rolls, and the roll is unseeded: with become_wolf_percent 85,
 * rolls 0..84 out of 0..99 give the wolf. Each transform coroutine waits 1.2 s, transforms the
 * owner, waits 1.2 s, lets a living owner speak, waits 1 s and then destroys the potion.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    /// <summary>
    /// 凶狠药剂（药剂之间缺少关键词关联所以只能动态加载其它药剂的动态对白过来了……）
    /// </summary>
    public class FerityPotion : Potion
    {
        public int become_wolf_percent = 85;       //变身为狼的概率

        /// <summary>
        /// 喝药
        /// </summary>
        protected override void DrinkPotion(int seed)
        {
            ShowEffect();

            if (owner.IsOwner)
            {
                int rand = Random.Range(0, 100);
                if (rand < become_wolf_percent)
                {
                    StartCoroutine(BecomeWolf());
                }
                else
                {
                    StartCoroutine(BecomeDog());
                }

                ShowDrinkTips();
            }
        }

        //变身为狼
        private IEnumerator BecomeWolf()
        {
            yield return new WaitForSeconds(1.2f);
            owner.becomeWerewolf();
            yield return new WaitForSeconds(1.2f);

            //狼形态说话
            if (owner.IsAlive)
            {
                string dialogText = GetUseDialog();
                // The use dialog needs at least one '/', and each part needs a ')'. The wolf line
                // is the text after the first ')' of the first part, up to any next ')'; for
                // example, '(a)x/(b)y' gives 'x'.
                string result = dialogText.Split('/')[0].Split(')')[1];
                owner.Talking(result, true, false, false);
            }

            yield return new WaitForSeconds(1f);
            PotionDestorySelf();
        }

        //变身为狗
        private IEnumerator BecomeDog()
        {
            yield return new WaitForSeconds(1.2f);
            owner.becomeAnimal(CharaAnimType.CharaDog);
            yield return new WaitForSeconds(1.2f);

            //狗形态说话
            if (owner.IsAlive)
            {
                string dialogText = GetUseDialog();
                // The dog line takes the second part in the same way, for example 'y' from
                // '(a)x/(b)y'.
                string result = dialogText.Split('/')[1].Split(')')[1];
                owner.Talking(result, true, false, false);
            }
   
            yield return new WaitForSeconds(1f);
            PotionDestorySelf();
        }
    }
}
