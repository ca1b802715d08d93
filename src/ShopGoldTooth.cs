/*
 * Registers itself on the owner at pickup and rolls level-based chances for shop, NPC and bandit
 * checks. Each check rolls 0–99 against a percentage taken from the current stage level; the NPC
 * and bandit checks scale that percentage down. TakeEffects takes 10 percent of max HP from the
 * owner and spawns a tooth and a flying shine effect, both destroyed after five seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class ShopGoldTooth : PropTreasure
    {
        /// <summary>
        /// Indexed by the current stage level cast to int, so it needs an entry for every level
        /// reached.
        /// </summary>
        public List<int> free_percent_by_level = new List<int>();
        public float percent_NPC_ratio = 0.7f;
        public float percent_Bandit_ratio = 0.5f;

        [SerializeField]
        private GameObject gold_tooth;
        [SerializeField]
        private GameObject gold_tooth_effect;

        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();
            props.owner.gold_tooth = this;
        }

        public bool CanFreeToGet_Shop()
        {
            // Range(0, 100) gives 0–99 and the test is <=, so a percent of 30 passes on 31 of 100
            // rolls, and even 0 passes on a roll of 0.
            int random = UnityEngine.Random.Range( 0, 100 );
            int free_percent = free_percent_by_level[( int )ddSystem.stageCtrl.cur_stage.level];
            Debug.LogWarning( "GOLDTOOTH SHOP: " + random + " " + free_percent + " " + (random <= free_percent ) );
            return random <= free_percent;
        }

        public bool CanFreeToGet_NPC()
        {
            int random = UnityEngine.Random.Range( 0, 100 );
            int free_percent = free_percent_by_level[( int )ddSystem.stageCtrl.cur_stage.level];
            // A level percent of 30 with ratio 0.7 gives 21 after truncation; the bandit ratio of
            // 0.5 gives 15.
            free_percent = ( int )(free_percent * percent_NPC_ratio);
            Debug.LogWarning( "GOLDTOOTH NPC: " + random + " " + free_percent + " " + ( random <= free_percent ) );
            return random <= free_percent;
        }

        public bool CanFreeToGet_Bandit()
        {
            int random = UnityEngine.Random.Range( 0, 100 );
            int free_percent = free_percent_by_level[( int )ddSystem.stageCtrl.cur_stage.level];
            free_percent = ( int )(free_percent * percent_Bandit_ratio);
            Debug.LogWarning( "GOLDTOOTH BANDIT: " + random + " " + free_percent + " " + ( random <= free_percent ) );
            return random <= free_percent;
        }

        public void TakeEffects()
        {
            if ( props.owner == null ) {
                Debug.LogWarning( "Gold Tooth's owner is null" );
                return;
            }

            // Ten percent of max HP, truncated: 95 max HP costs 9.
            int damage = ( int )( props.owner.propertiesInspector.maxHp * 0.1f );
            props.owner.DamageCalculate( damage );
            props.owner.DamageValueShow( -damage, props.owner.getDir(), false, Vector3.zero, Debuff.DebuffType.None );
            props.owner.BeAttacked();

            //产生金牙和物理模拟效果
            //tooth
            GameObject tooth_effect_gao = Instantiate( gold_tooth );
            tooth_effect_gao.transform.SetParent( ddSystem.stageCtrl.cur_stage.temp_objs_layer );
            tooth_effect_gao.transform.position = props.owner.transform.position + new Vector3( 0f, -0.03f, 0 );

            GameObject shine_gao = Instantiate( gold_tooth_effect );
            // The shine starts at the owner's local position, and its end point is half the
            // owner's collider height above that.
            float height = props.owner.NoumenonTransform.GetComponent<BoxCollider2D>().bounds.size.y;
            Vector3 height_pos = new Vector3( 0, height / 2, 0 );
            Vector3 start_pos = props.owner.transform.localPosition;
            Vector3 end_pos = props.owner.transform.localPosition + height_pos;
            float random_y = UnityEngine.Random.Range( -0.2f, 0.2f );
            // Rolls 0–4 (half the time) send the shine toward getDir(), 9 (one in ten) the other
            // way, and 5–8 give no x speed.
            int random_direction = UnityEngine.Random.Range( 0, 10 );
            if( random_direction < 5 ) {
                random_direction = props.owner.getDir();
            } else if( random_direction > 8 ) {
                random_direction = -props.owner.getDir();
            } else {
                random_direction = 0;
            }
            float random_z = UnityEngine.Random.Range( -5f, 5f );
            float random_x = UnityEngine.Random.Range( 3f, 6f ) * random_direction;
            Vector3 start_speed = new Vector3( random_x, random_y, random_z );
            PhysicalSimulate shine = shine_gao.GetComponent<PhysicalSimulate>();
            shine.transform.SetParent( ddSystem.stageCtrl.cur_stage.temp_objs_layer );
            shine.transform.localPosition = start_pos;
            // The last argument is true when the random y speed is negative.
            shine.Init( end_pos, start_speed, random_y < 0 );

            Destroy( tooth_effect_gao, 5f );
            Destroy( shine_gao, 5f );

        }
    }
}
