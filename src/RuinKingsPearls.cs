/*
 * Every 20 seconds fires one of three damage effects around the owner, with the choice kept the
 * same on every networked client. Update counts _buffCD down and calls OnTriggerEffect.
 * OnTriggerEffect seeds Unity's Random from props.Sync_Seed to draw a roll from 0 to 99, then puts
 * the global random state back. The owning client sends that roll by RPC to all clients. On each
 * client, CreateSomething starts the sword, anger or beam coroutine and restarts the countdown;
 * PickUp also restarts it at 20 seconds.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class RuinKingsPearls : PropTreasure
    {
        public GameObject _beam;
        public GameObject _sword;
        public GameObject _anger;

        /// <summary>
        /// Base damage for every effect. Swords use it as is, anger uses 1.5 times and beams 0.8
        /// times, truncated to int: with 50 that is 50, 75 and 40.
        /// </summary>
        public int damage_origin = 50;

        /// <summary>
        /// Set while a trigger is in progress. Update clears it on the frame after it is set, and
        /// CreateSomething clears it when an effect starts.
        /// </summary>
        private bool isTriggerEffect = false;
        private int random_seed = 0;
        /// <summary>
        /// Seconds left before the next effect. It starts at 20 and is reset to 20 by PickUp and by
        /// each effect, or to 5 when the stage has no monster layer.
        /// </summary>
        private float _buffCD = 20f;

        private void Update()
        {
            // The countdown runs only while no trigger is in progress, and it fires once it
            // reaches zero or below.
            if( !isTriggerEffect ) {
                _buffCD -= Time.deltaTime;
                if( _buffCD <= 0f ) {
                    OnTriggerEffect( true );
                }
            } else {
                isTriggerEffect = false;
            }
        }

        protected override void PickUp()
        {
            base.PickUp();
            isTriggerEffect = false;
            _buffCD = 20f;
        }

        private void OnTriggerEffect( bool trigger )
        {
            // Without an owner nothing happens, and the countdown stays at or below zero, so
            // Update calls again on later frames.
            if( null == props.owner ) {
                return;
            }
            if( 0 == _buffCD && isTriggerEffect ) {
                return;
            }
            // Acts only when the flag actually changes, so a second true call while already
            // triggered does nothing.
            if( isTriggerEffect != trigger ) {
                isTriggerEffect = trigger;
                Transform trans_monster = ddSystem.stageCtrl.cur_stage.monster_layer;
                // With no monster layer on the current stage, the effect is put off by 5 seconds
                // instead of firing.
                if( trans_monster == null ) {
                    _buffCD = 5f;
                    isTriggerEffect = false;
                    return;
                }
                // The global Random state is saved and restored around the seeded draws so other
                // users of Random are not shifted. Every client seeds from the same Sync_Seed and
                // so gets the same roll; the owner then stores the next seed, drawn from the same
                // sequence, for the following trigger.
                Random.State save_state = Random.state;
                Random.InitState( props.Sync_Seed );
                int random = Random.Range( 0, 100 );
                if( props.IsOwner ) {
                    props.Sync_Seed = Random.Range( -2147483647, 2147483646 );
                }
                Random.state = save_state;
                DDSystem.FuncRpcInt createOption = new DDSystem.FuncRpcInt( this.CreateSomething );
                if( props.IsOwner ) {
                    // Only the owning client sends the roll, and the RPC targets all clients, this
                    // one included, so each runs CreateSomething.
                    DDSystem.Instance.CallRpcByViewID( PhotonTargets.All, createOption, photonView.viewID, random );
                }
            }
        }

        /// <summary>
        /// 使用随机产生的三种效果
        /// </summary>
        /// <param name="random">随机值</param>
        private void CreateSomething( int random )
        {
            // Rolls 0–30 (31 of the 100 values) give the sword, 31–60 (30 values) the anger effect
            // and 61–99 (39 values) the beam. Each branch clears the trigger flag and restarts the
            // 20-second countdown.
            if( random >= 0 && random <= 30 ) {
                StartCoroutine( CreateSword_Process() );
                isTriggerEffect = false;
                _buffCD = 20f;
            } else if( random > 30 && random <= 60 ) {
                StartCoroutine( CreateAnger_Process() );
                isTriggerEffect = false;
                _buffCD = 20f;
            } else {
                StartCoroutine( CreateBeam_Process() );
                isTriggerEffect = false;
                _buffCD = 20f;
            }
        }

        /// <summary>
        /// 产生类似余震的效果，但是伤害更高
        /// </summary>
        /// <returns></returns>
        private IEnumerator CreateSword_Process()
        {
            // Four swords are spawned 0.15 seconds apart, on each side of the owner in turn: 0.75
            // above, right, below and left. Each one is tagged as a damage collider carrying
            // damage_origin.
            GameObject effect1 = Instantiate( _sword );
            effect1.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect1.transform.position = props.owner.transform.position + new Vector3( 0f, 0.75f, 0f );
            effect1.GetComponent<Animator>().Play( "ImpactLight_takeEffect" );
            effect1.transform.tag = "mDamage_collider";
            effect1.transform.Find( "noumenon/damageObject" ).tag = "mDamage_collider";
            effect1.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>().damage = this.damage_origin;
            // The owner's position is read again for each sword, so later swords follow the owner
            // if it moves.
            yield return new WaitForSeconds( 0.15f );

            GameObject effect2 = Instantiate( _sword );
            effect2.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect2.transform.position = props.owner.transform.position + new Vector3( 0.75f, 0f, 0f );
            effect2.GetComponent<Animator>().Play( "ImpactLight_takeEffect" );
            effect2.transform.tag = "mDamage_collider";
            effect2.transform.Find( "noumenon/damageObject" ).tag = "mDamage_collider";
            effect2.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>().damage = this.damage_origin;
            yield return new WaitForSeconds( 0.15f );

            GameObject effect3 = Instantiate( _sword );
            effect3.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect3.transform.position = props.owner.transform.position + new Vector3( 0f, -0.75f, 0f );
            effect3.GetComponent<Animator>().Play( "ImpactLight_takeEffect" );
            effect3.transform.tag = "mDamage_collider";
            effect3.transform.Find( "noumenon/damageObject" ).tag = "mDamage_collider";
            effect3.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>().damage = this.damage_origin;
            yield return new WaitForSeconds( 0.15f );

            GameObject effect4 = Instantiate( _sword );
            effect4.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect4.transform.position = props.owner.transform.position + new Vector3( -0.75f, 0f, 0f );
            effect4.GetComponent<Animator>().Play( "ImpactLight_takeEffect" );
            effect4.transform.tag = "mDamage_collider";
            effect4.transform.Find( "noumenon/damageObject" ).tag = "mDamage_collider";
            effect4.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>().damage = this.damage_origin;
        }

        /// <summary>
        /// 产生横向冲击类型的效果
        /// </summary>
        /// <returns></returns>
        private IEnumerator CreateAnger_Process()
        {
            // One effect just below the owner (-0.02 on y), given the owner's network id, dealing
            // 1.5 times damage_origin truncated to int.
            GameObject effect = Instantiate( _anger );
            effect.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            effect.transform.position = props.owner.transform.position + new Vector3( 0f, -0.02f, 0f );
            effect.GetComponent<Animator>().Play( "ruin_skill_net_madKingAnger_Buff_action" );

            effect.GetComponent<ExtraObjInNet>().MsgSetupOwner( props.owner.NetId );
            effect.transform.tag = "mDamage_collider";
            effect.transform.Find( "noumenon/damageObject" ).tag = "mDamage_collider";
            effect.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>().damage = ( int )( this.damage_origin * 1.5f );
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// 产生cd结束时周围攻击的小魔王的余震效果
        /// </summary>
        /// <returns></returns>
        private IEnumerator CreateBeam_Process()
        {
            int dir = props.owner.getDir();
            for( int i = 0; i < 4; i++ ) {
                GameObject effect = Instantiate( _beam );
                effect.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                effect.GetComponent<Entity>().changeDir( dir );
                // Offsets come from the unseeded global Random. x lies 0.5 to 2.5 units on the
                // side opposite the sign of getDir(), and y lies within half a unit.
                effect.transform.position = props.owner.transform.position + new Vector3( Random.Range( -2.5f, -0.5f ) * props.owner.getDir(), Random.Range( -0.5f, 0.5f ), 0f );
                effect.GetComponent<Animator>().Play( "ImpactLight_takeEffect" );
                effect.transform.tag = "mDamage_collider";
                effect.transform.Find( "noumenon/damageObject" ).tag = "mDamage_collider";
                effect.transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>().damage = (int)( this.damage_origin * 0.8f );

                // Four beams are spawned 0.3 seconds apart.
                yield return new WaitForSeconds( 0.3f );
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
