/*
 * Keeps the owning hero's weapon imbued with imbue_type for duration seconds. After init, each
 * frame advances a timer, and whenever the hero is not imbued but has a left- or right-hand weapon
 * imbue, imbueWeapon is called again. When the timer passes duration, the skill marks itself over
 * and sets destroy_timer to 1, which ends the re-imbuing.
 */
using UnityEngine;
using Solvenex;
using static Solvenex.Debuff;




namespace Solvenex
{
    /// <summary>
    /// 技能：武器附魔（射击），图技巧术士【铁印】
    /// </summary>
    public class Skill_WeaponImbue : ExtraObjInNet
    {

        /// <summary>
        /// 附魔类型
        /// </summary>
        public WeaponImbue.WeaponImbueType   imbue_type;


        /// <summary>
        /// 附魔维持时间
        /// </summary>
        public float duration;



        public Skill_WeaponImbue()
        {

        }




        HeroBase        hero;


        /// <summary>
        /// 是否已消失
        /// </summary>
        bool isOver;

        float duration_timer;






        /// <summary>
        /// 实例化额外网络同步物体
        /// 注：更加灵活，可以基于extra_obj实现其他功能
        /// 此处由于延迟问题，instance功能全在主机上单独实现
        /// </summary>
        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            this.hero = this.owner_net.GetComponent<HeroBase>();

        }






        protected override void Update()
        {
            base.Update();
            if (!this.IsInitOver)
            {
                return;
            }

            if (this.isOver)
            {
                return;
            }

            // The frame that passes duration still runs one re-imbue check below before isOver
            // stops later frames.
            this.duration_timer += Time.deltaTime;
            if (this.duration_timer > this.duration)
            {
                isOver = true;
                destroy_timer = 1;
            }


            // 始终去重复触发
            if (!this.hero.IsImbueElement)
            {
                // Re-imbuing needs at least one hand's weaponImbue to be present; with neither,
                // nothing is applied.
                if (this.hero.weaponImbue_lHand != null || this.hero.weaponImbue_rHand != null)
                {
                    this.hero.imbueWeapon(imbue_type);
                }
            }


        }







    }

}
