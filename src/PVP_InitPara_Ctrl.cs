/*
 * Holds the PVP rule settings for one map and applies them to the current match. InitPara copies
 * the inspector values into the active PVPMode and points the given position manager at this
 * object's child containers. Start must have run first so the DDSystem is found, and the PVP mode
 * must already exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class PVP_InitPara_Ctrl : MonoBehaviour
    {
        /// <summary>
        /// Copied to PVPMode.isEmptyHand; the meaning of the value is left to PVPMode.
        /// </summary>
        public bool isEmptyHand;
        public PVPMode.EquipmentRulePVP armor_rule;
        public int curHP;

        //状态配置
        public int minHP = 50; //最小生命值
        public int maxHP = 120; //最大生命值
        public float melee_weapon_speed_add = 2f;//近战武器速度加成  默认为2f
        public float range_weapon_speed_add = 3f;//远程武器速度加成  默认为3f

        public bool destoyItemAtFlying = false;//攻击飞行物被销毁  默认为false

        public bool isCanBeAttackedOnGround = false;//对地面攻击  默认为false

        /// <summary>
        /// Applied only when greater than 0, so the default 0 keeps the camera's existing setting.
        /// </summary>
        public float cameraSize;

        public bool isCanCreateTreasure;//是否可以生成宝箱 默认为false
        public bool isCanDeleteItemOnGround = true;//是否可以地面物品超时删除 默认为true
        public float createTreasureInterval = 30;

        public List<GameObject> treasureList;


        public bool isCanCreateMonster;//是否可以生成怪
        public bool oneMonsterPerTime = false;//是否一次生成一只怪
        public float createMonsterInterval = 30;//创建怪的时间间隔
        public float firstCreateMonsterInterval = 10;//第一只怪生成的时间间隔
        public List<GameObject> monsterList;

        DDSystem ddsystem;

        // Use this for initialization
        void Start()
        {
            ddsystem = GameObject.Find("system").GetComponent<DDSystem>();
        }




        /// <summary>
        /// Fails if called before Start, because ddsystem is only assigned there.
        /// </summary>
        public void InitPara(PVP_PositionDataMgr positionDataMgr)
        {

            PVPMode pvpMode = ddsystem.pvpMgr.pvpMode;
            pvpMode.SetEquipmentRule(armor_rule);//配置护甲规则
            pvpMode.initCurHp = this.curHP;//配置初始生命值
            pvpMode.initMinHp = minHP;//随机最小生命值
            pvpMode.initMaxHp = maxHP;//随机最大生命值
            pvpMode.isEmptyHand = isEmptyHand;//配置允不允许空手 默认为false  允许空手攻击
            pvpMode.melee_weapon_speed_add = melee_weapon_speed_add;//近战武器速度加成  默认为2f
            pvpMode.range_weapon_speed_add = range_weapon_speed_add;//远程武器速度加成  默认为3f
            pvpMode.isCanBeAttackedOnGround = isCanBeAttackedOnGround;//配置地面允不允许吸腿  默认为false 不允许吸腿
            pvpMode.destroyItemAtFlying = destoyItemAtFlying;//配置飞行物销不销毁 默认为false 不允许销毁
            pvpMode.isCanCreateMonster = isCanCreateMonster;//是否允许产生小怪
            // Monster timing is copied only when monsters are enabled, otherwise PVPMode keeps its
            // current values.
            if (isCanCreateMonster)
            {
                pvpMode.oneMonsterPerTime = oneMonsterPerTime;//是否一次只产生一只怪
                pvpMode.create_monster_interval = createMonsterInterval;//设置产生小怪的时间间隔
                pvpMode.firstCreateMonsterTime = firstCreateMonsterInterval;
            }

            pvpMode.isCanCreateTreasure = isCanCreateTreasure;//是否允许产生宝箱
            pvpMode.isCanDeleteItemOnGround = isCanDeleteItemOnGround;
            // The treasure list is assigned by reference, so PVPMode and this object share the
            // same list.
            if (isCanCreateTreasure)
            {
                pvpMode.treasureList = treasureList;
                pvpMode.create_treature_interval = createTreasureInterval;
            }

            //初始化position的transform 参数
            if (this.transform.Find("CameraPositionList"))
                positionDataMgr.cameraPositionList = this.transform.Find("CameraPositionList");
            Debug.LogWarning(this.transform.Find("CameraPositionList") + " " + positionDataMgr.cameraPositionList);
            // These are assigned even when the child is absent, leaving the field null.
            positionDataMgr.playerBornPositionList = this.transform.Find("PlayerBornPositionList");
            positionDataMgr.playerRebornPositionList = this.transform.Find("PlayerRebornPositionList");
            positionDataMgr.treasurePositionList = this.transform.Find("TreasureBornPositionList");

            if (cameraSize > 0)
            {
                ddsystem.camCtrl.StartPVPMode_cam_size_after = cameraSize;
            }
        }
    }
}
