/*
 * Spawns random potions on the master client and throws each out from a point with a random
 * velocity. EnemyKilled adds a drop-chance roll before spawning, while GetPotion and
 * GetPositivePotion always spawn, from all potions or from positive ones. Each hands the potion to
 * DropItem for placement and launch and returns it, or returns null on other clients.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class PotionDropSys : MonoBehaviour
    {
        //管理器

        DDSystem ddSystem;

        /**
         * 怪物药剂掉落概率
         * 
         */
        public int soul_drop_prob_forEnemy = 10;    
        #region Mono

        void Start()
        {
            // Finds the object named "system" at start; every drop method depends on it.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        #endregion
        #region method
        /// <summary>
        /// mv supplies only the drop position.
        /// </summary>
        public Potion EnemyKilled(MonsterValue mv)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }

            // 计算蹦出货物的几率 掉货率
            int drop_prop = Random.Range(0, 100);
            // Roll is 0 to 99 and drops when it is at most soul_drop_prob_forEnemy, so a value of
            // 10 drops on 11 of 100 rolls.
            if (drop_prop > soul_drop_prob_forEnemy)
            {
                return null;
            }
            Potion resPotion = ddSystem.potionMgr.GetAllPotionByRandom();

            //完成掉这件货物。
            if (null != resPotion)
            {
                DropItem(resPotion, mv.position);
            }
            return resPotion;
        }

        public Potion GetPotion(Vector3 pos)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }

            Potion resPotion = ddSystem.potionMgr.GetAllPotionByRandom();

            //完成掉这件货物。
            if (null != resPotion)
            {
                DropItem(resPotion, pos);
            }
            return resPotion;
        }

        public Potion GetPositivePotion(Vector3 pos)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }

            Potion resPotion = ddSystem.potionMgr.GetAllPositivePotionByRandom();

            //完成掉这件货物。
            if (null != resPotion)
            {
                DropItem(resPotion, pos);
            }
            return resPotion;
        }

        /// <summary>
        /// 掉落一个Item（怪物死亡、打开箱子、钱币、食物掉落的时候调用）
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pos"></param>
        [DoNotRenameAttribute]
        void DropItem(Item item, Vector3 pos)
        {
            //从池中获取对象并放置到指定位置.
            item.transform.localPosition = pos;
            item.gameObject.SetActive(true);
            DropEntity de = item.GetComponent<DropEntity>();

            // Random.Range's int overload gives 60 to 299, folded into a launch angle: 60 becomes
            // 30, 90 becomes 0, 180 becomes -90 and 299 becomes 151.
            float angle = Random.Range(60, 300);//求cos+-=1的角度
            //角度变弧度
            if (angle <= 90)
            {
                angle = 90 - angle;
            }
            else if (angle >= 270)
            {
                angle = 180 - (angle - 270);
            }
            else
            {
                angle = -(angle - 90);
            }
            // Speed 1 to 3 is split by the angle, e.g. angle 30 and speed 2 give vx ≈ 1.73 and vy
            // = 1.
            float v = Random.Range(1.0f, 3.0f); //速度
            float vx = v * Mathf.Cos(angle * Mathf.Deg2Rad);
            float vy = v * Mathf.Sin(angle * Mathf.Deg2Rad);

            de.Drop(vx, vy, pos);
        }
        #endregion
    }
}
