/*
 * A powder mine from a hero skill. On init it records the owner's attack, registers itself through
 * RecordGunPowder, and starts a countdown of powderInterval. If the countdown ends first, the mine
 * disappears and plays fall; if BeHit comes first, it disappears, plays hit, and writes damageInfo
 * from the owner's attack times damageFactor. Disappear acts only once and sets destroy_timer to
 * 1.
 */
using UnityEngine;
using Solvenex;
using static Solvenex.Debuff;




namespace Solvenex
{
    /// <summary>
    /// 技能：火药（射击），图技巧术士【年年】
    /// </summary>
    public class Skill_GunPowder : ExtraObjInNet
    {

        /// <summary>
        /// 火药地雷能查看到的间隔时间
        /// </summary>
        public float    powderInterval;

        /// <summary>
        /// 造成的伤害值系数，即施法者的攻击力的乘积系数
        /// </summary>
        public float    damageFactor;




        public Skill_GunPowder()
        {

        }




        float   _powderTimer;       //间隔计时器


        /// <summary>
        /// Fallback attack value for BeHit when _owner is null at hit time.
        /// </summary>
        int _bronAtk;       //释放时的攻击力
        HeroBase _owner;    //释放者脚本






        public bool IsDisappear { get; private set; }

        /// <summary>
        /// 实例化额外网络同步物体
        /// 注：更加灵活，可以基于extra_obj实现其他功能
        /// 此处由于延迟问题，instance功能全在主机上单独实现
        /// </summary>
        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            if (owner_net == null)
            {
                return;
            }

            _owner = this.getOwner().GetComponent<HeroBase>();
            if (_owner == null)
            {
                return;
            }

            _bronAtk = _owner.propertiesInspector.attack;

            _owner.RecordGunPowder(this);

            _powderTimer = powderInterval;
            animator.Play("born");

        }




        protected override void Update()
        {
            base.Update();
            if (IsDisappear)
            {
                return;
            }

            _powderTimer -= Time.deltaTime;

            if (_powderTimer < 0)
            {
                Disappear();
                animator.Play("fall");
            }
        }




        /// <summary>
        /// 受击时被调用
        /// </summary>
        /// <param name="damage"></param>
        public void BeHit(int damage)
        {
            if (IsDisappear)
            {
                return;
            }


            // Called first, so any later hit returns at the top check.
            Disappear();

            // The passed damage is replaced by the owner's current attack, or by the attack
            // recorded at init if _owner is null. For example, attack 40 with damageFactor 1.5
            // gives 60; hard value is 0 in PVP and 10 otherwise.
            damage = this._bronAtk;
            if (this._owner != null)
            {
                damage = this._owner.propertiesInspector.attack;
            }


            
            animator.Play("hit");

            damageInfo.damage = Mathf.CeilToInt(damage * damageFactor);
            damageInfo.hard_value = (ddSystem.pvpMgr.getIsPVPMode) ? 0 : 10;
            
        }

        /// <summary>
        /// 消失地雷
        /// </summary>
        public void Disappear()
        {
            if (IsDisappear)
            {
                return;
            }
            IsDisappear = true;
            destroy_timer = 1;
        }


    }

}
