/*
 * Gives the owner a revenge shield. The first hit while it is ready multiplies the owner's
 * damage_factor by beAttacked_damage_percent (0.5 by default) for nine seconds and tracks the
 * damage taken. It then explodes for explode_damage_percent (2 by default) times that total.
 * CharacterBeAttackedAfter starts the shield and CharacterBeAttacked adds to the total while it is
 * on. Start and end run through the OnEventTriggerShield RPC sent by the photonView owner, and
 * after each blast Update counts the cooldown before the shield is ready again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

namespace Solvenex
{
    public class ShieldOfRevenge : PropTreasure, Observer
    {
        public float beAttacked_damage_percent = 0.5f;          // 受伤减免
        public float explode_damage_percent = 2f;               // 爆炸伤害
        public GameObject protect_effect_prefab;                // 二合一 前期防御state时为盾牌状态   之后为能量球状态
        public GameObject explode_effect_prefab;                // 爆炸特效
        public float interval = 40f;                            // 独特护盾冷却时间
        /// <summary>
        /// Explode clears this, and Update sets it again once timer reaches interval.
        /// </summary>
        private bool isCanUse = true;                           // 透特护盾是否可以使用

        /// <summary>
        /// Cooldown seconds since the last blast; it counts only while the shield is neither in use
        /// nor ready.
        /// </summary>
        private float timer = 0;
        private GameObject protect_effect_obj;
        /// <summary>
        /// Handle to the running TriggerTimer, so an early end can stop it before exploding.
        /// </summary>
        private Coroutine trigger_corotuine;
        private bool isUsing = false;
        /// <summary>
        /// Damage taken while the shield is on, divided by damage_factor as it is added; each blast
        /// resets it to zero.
        /// </summary>
        private int damage_total = 0;

        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();
            CharacterBeAttackedAfterSub.GetInstance().addObserver( this );
            CharacterBeAttackedSub.GetInstance().addObserver( this );
            this.timer = 0;
        }

        private void Update()
        {
            if( !props.isPickup ) {
                return;
            }
            if( props.owner == null ) {
                return;
            }

            // 角色死亡状态
            if( !props.owner.IsAlive && isUsing ) {
                // If the owner dies while the shield is on, the flag is cleared here and the
                // owning client makes every client explode at once.
                isUsing = false;
                if( this.photonView.isMine ) {
                    this.photonView.RPC( "OnEventTriggerShield", PhotonTargets.All, true );
                }
            }

            // 冷却时间计时
            if( !isUsing && !isCanUse ) {
                timer += Time.deltaTime;
                // With interval 40, the shield is ready again 40 seconds after a blast.
                if( timer >= interval ) {
                    isCanUse = true;
                }
            }
        }

        /// <summary>
        /// 角色受击后触发的函数
        /// </summary>
        /// <param name="obEvent"></param>
        public void onNotify( ObEvent obEvent )
        {
            // 角色还未被攻击到
            AttackInfo attack_info = ( AttackInfo )obEvent.obj;
            // Both event types carry an AttackInfo, and only hits whose injurer is this owner are
            // handled.
            if( attack_info == null ) {
                return;
            }

            if( props.owner == null ) {
                return;
            }

            // 玩家的角色不相等 则直接返回
            if( attack_info.injurer != props.owner.transform ) {
                return;
            }

            switch( obEvent.type ) {
                case ObEventType.CharacterBeAttackedAfter:
                    if( props.owner == null ) {
                        return;
                    }
                    if( isCanUse && !isUsing && props.owner.IsAlive ) { //如果不冷却并且不在使用状态 且活着
                        // The hit that starts the shield is added to the total before the shield
                        // halves the factor, as its damage was not reduced.
                        AttackInfo info = ( AttackInfo )obEvent.obj;
                        //计算攻击值
                        damage_total += ( int )( info.real_damage / props.owner.damage_factor );
                        //RPC 触发状态
                        if( this.photonView.isMine ) {
                            this.photonView.RPC( "OnEventTriggerShield", PhotonTargets.All, false );
                        }
                    }
                    break;
                case ObEventType.CharacterBeAttacked:
                    if( isUsing ) {
                        if( props.owner.IsAlive ) {
                            AttackInfo info = ( AttackInfo )obEvent.obj;
                            // With damage_factor 0.5, a real_damage of 15 adds 30 to the total.
                            damage_total += ( int )( info.real_damage / props.owner.damage_factor );
                        } else {
                            // A hit while the owner is dead ends the shield early through the
                            // owning client.
                            if( this.photonView.isMine ) {
                                this.photonView.RPC( "OnEventTriggerShield", PhotonTargets.All, true );
                            }
                        }

                    }
                    break;
            }

        }

        [PunRPC]
        protected void OnEventTriggerShield( bool isOver )
        {
            // false starts the nine-second shield; true stops that coroutine and explodes at once.
            if( !isOver ) {
                trigger_corotuine = StartCoroutine( TriggerTimer() );
            } else {
                StopCoroutine( trigger_corotuine );
                Explode();
            }
        }

        private IEnumerator TriggerTimer()
        {
            isCanUse = false;
            // Multiplied here and divided back in Explode, so each start has to pair with exactly
            // one blast or the owner's factor drifts.
            props.owner.damage_factor *= beAttacked_damage_percent;
            this.isUsing = true;
            protect_effect_obj = Instantiate( protect_effect_prefab );
            protect_effect_obj.transform.parent = props.owner.transform.Find( "noumenon" );
            protect_effect_obj.transform.localPosition = new Vector3( -0.3f, -0.3f, -0.02f );
            // Without an early end, the shield explodes after nine seconds.
            yield return new WaitForSeconds( 9f );
            Explode();
        }

        private void Explode()
        {
            if( props.owner == null ) {
                return;
            }
            if( protect_effect_obj != null ) {
                Destroy( protect_effect_obj );
            }

            GameObject explode_gao = Instantiate( explode_effect_prefab );
            explode_gao.transform.position = props.owner.transform.position;
            DamageInfo damage_info = explode_gao.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>();
            // With explode_damage_percent 2, a total of 30 gives a 60-damage blast, truncated to
            // int.
            damage_info.damage = ( int )( damage_total * explode_damage_percent );
            damage_total = 0;
            props.owner.damage_factor /= beAttacked_damage_percent;
            damage_info.attacker_team_type = props.owner.MyTeamType;
            this.isUsing = false;
            // Clearing isCanUse and timer starts the cooldown that Update counts.
            this.isCanUse = false;
            this.timer = 0f;

        }

        /// <summary>
        /// Removes this from both hit subjects; OnDestroy calls it.
        /// </summary>
        public void ClearSelfFromSub()
        {
            CharacterBeAttackedAfterSub.GetInstance().removeObserver( this );
            CharacterBeAttackedSub.GetInstance().removeObserver( this );
        }

        private void OnDestroy()
        {
            this.ClearSelfFromSub();
        }
    }
}
