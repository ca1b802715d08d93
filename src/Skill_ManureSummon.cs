/*
 * Repeatedly spawns summon_prefab near the point where the caster stood at init. Init records the
 * caster's position, facing and scaled attack. After init, Update waits a randomized interval and
 * picks a spawn point from a seeded random sequence. It then calls OnEventCastRockFall, which
 * instantiates the object locally, fills its DamageInfo with damage, team, a poison debuff and the
 * source creature, and triggers its HugeAxeTrap. Once cast_count casts have happened, the object
 * marks itself over and sets destroy_timer.
 */
using UnityEngine;
using static Solvenex.Debuff;



namespace Solvenex
{
    /// <summary>
    /// 技能【莱恩】施魔法使用肥料召唤怪物（追骨）
    /// </summary>
    public class Skill_ManureSummon : ExtraObjInNet
    {

        /// <summary>
        /// 召唤怪物的数量
        /// </summary>
        public float cast_count;


        /// <summary>
        /// 怪物的攻击力系数
        /// </summary>
        public float atk_damage_factor;


        /// <summary>
        /// 每一次召唤的间隔时间，为了与动画保持效果，设置上下限浮动
        /// </summary>
        public float cast_interval;



        /// <summary>
        /// 从玩家位置为坐标点，向x轴方向偏移的值
        /// </summary>
        public Vector3 cast_offset;

        /// <summary>
        /// 施法随机范围
        /// </summary>
        public float cast_range;



        /// <summary>
        /// 召唤的物体
        /// </summary>
        public GameObject summon_prefab;





        /// <summary>
        /// A float, compared against the float cast_count, so a fractional cast_count of 2.5 still
        /// allows three casts.
        /// </summary>
        float cast_counter;


        float cast_timer;


        int atk_damage;

        bool isOver;



        Vector3 raw_born_pos;

        int born_dir;





        /// <summary>
        /// 实例化额外网络同步物体
        /// 注：更加灵活，可以基于extra_obj实现其他功能
        /// 此处由于延迟问题，instance功能全在主机上单独实现
        /// </summary>
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            this.cast_timer = this.cast_interval;

            var owner = this.owner_net.GetComponent<Solvenex.Creature>();
            // The cast converts by truncation, so attack 33 with factor 1.5 gives 49.
            this.atk_damage = (int)(owner.propertiesInspector.attack * this.atk_damage_factor);

            this.raw_born_pos = this.owner_net.transform.position;
            // Position and facing are captured once here, so later casts ignore where the caster
            // moves.
            this.born_dir = this.getDir();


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



            // The count is checked before the timer, so the cast that reaches cast_count happens
            // on one frame and isOver is set on a later frame; cast_count 3 gives exactly three
            // casts.
            if (this.cast_counter >= this.cast_count)
            {
                this.isOver = true;
                this.destroy_timer = 1.0f;
            }

            this.cast_timer -= Time.deltaTime;
            if (this.cast_timer < 0)
            {
                UnityEngine.Random.InitState(this.m_seed);    //注意：同步Dd播种进行随机，确保每一次结果相同
                this.m_seed++;              //播种自增
                // The next wait is 80 to 120 percent of cast_interval.
                this.cast_timer = UnityEngine.Random.Range(0.8f, 1.2f) * this.cast_interval;        //应用重置计时器



                Vector3 pos = this.raw_born_pos;
                pos += this.born_dir * this.cast_offset;
                // The spawn point is cast_offset flipped by facing plus a vector of length
                // cast_range. Its three random components are each 0 to 1, so this spread only
                // points toward positive x, y and z.
                pos += this.cast_range * (new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value).normalized);

                this.cast_counter++;        //施法次数自增

                this.OnEventCastRockFall(pos, this.born_dir);     //法术施放


            }

        }




        /// <summary>
        /// 召唤一个怪物
        /// </summary>
        void OnEventCastRockFall(Vector3 pos, int dir)
        {
            pos.y -= 0.01f;
            var obj = GameObject.Instantiate(this.summon_prefab);
            obj.transform.position = pos;
            obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            obj.GetComponent<Entity>().changeDir(dir);

            var damage_info = obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage_info.damage = this.atk_damage;
            damage_info.attacker_team_type = this.team_type;

            // The poison strength uses integer division of the damage by 5, so damage 49 gives 9.
            var debuff = DebuffInfo.GetDebuffInfoByType(DebuffType.Poisoned, damage_info.damage / 5, 2.0f, -1.0f);
            damage_info.debuff_obj = debuff;


            // 消除无主BUG
            if (this.damageSourceInfo != null)
            {
                // Without a damageSourceInfo, the creature field keeps whatever the prefab holds.
                damage_info.creature = this.damageSourceInfo.owner;
            }

            var trap = obj.GetComponent<HugeAxeTrap>();
            trap.triggerTrap();
        }


    }


}
