/*
 * Decides when supply items drop and scatters them on the floor. Start raises both drop
 * percentages by the number of heroes. EnemyKilled and EntityBreak roll against a percentage,
 * while GetSupply, GetSupplyApple and GetSupplyDumpling drop without a roll. Every public method
 * returns null on non-master clients, so only the master spawns supplies through
 * ddSystem.supplyMgr. Each spawned supply passes through DropItem, which places it and launches it
 * with a random direction and speed.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
namespace Solvenex
{
    public class SuppliesDropSys : MonoBehaviour
    {
        DDSystem ddSystem;

        public int supply_drop_prob_forEnemy = 20;      //补给道具掉落的概率
        public int supply_drop_prob_forBreakEntity = 20;    //补给道具掉落的概率（破坏场景物体）

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // With 2, 3 or 4 heroes, both percentages rise by 2, 4 or 6; for example, 3 heroes
            // turn the default 20 into 24. Other hero counts leave both unchanged.
            if (ddSystem.heros.Count==2)
            {
                supply_drop_prob_forEnemy += 2;
                supply_drop_prob_forBreakEntity += 2;
            }else if (ddSystem.heros.Count == 3)
            {
                supply_drop_prob_forEnemy += 4;
                supply_drop_prob_forBreakEntity += 4;
            }
            else if (ddSystem.heros.Count == 4)
            {
                supply_drop_prob_forEnemy += 6;
                supply_drop_prob_forBreakEntity += 6;
            }
        }

        public Supply EnemyKilled(MonsterValue mv)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }
            // While the IamVampair daily task is active, enemies drop no supply.
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair))
            {
                Debug.LogWarning("DailyTaskType.IamVampair   don't drop supply");
                return null;
            }
            else
            {
                int randomValue = Random.Range(0, 100);
                // randomValue is an integer from 0 to 99, and the drop happens when it is at most
                // the percentage. A percentage of 20 therefore lets 21 of 100 values drop.
                if (randomValue > supply_drop_prob_forEnemy)
                {
                    return null;
                }
                else
                {
                    // The supply may be null; it is dropped only when present, but the caller gets
                    // it back either way.
                    Supply sup = ddSystem.supplyMgr.getSupplyColneByRandom();
                    if (null != sup)
                    {
                        DropItem(sup, mv.position);
                    }
                    return sup;
                }
            }
        }

        public Supply EntityBreak(Vector3 pos, int dropProp)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair))
            {
                Debug.LogWarning("DailyTaskType.IamVampair   don't drop supply");
                return null;
            }
            else
            {
                int randomValue = Random.Range(0, 100);
                // dropProp comes from the caller, and this strict test gives exactly dropProp
                // chances in 100: 0 never drops and 100 always does.
                if (randomValue >= dropProp)
                {
                    return null;
                }
                else
                {
                    Supply sup = ddSystem.supplyMgr.getSupplyColneByRandom();
                    if (null != sup)
                    {
                        DropItem(sup, pos);
                    }
                    return sup;
                }
            }
        }

        public Supply GetSupply(Vector3 pos)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }
            // No roll and no IamVampair check; the master-client test is the only condition before
            // a random supply is dropped.
            Supply sup = ddSystem.supplyMgr.getSupplyColneByRandom();
            if (null != sup)
            {
                DropItem(sup, pos);
            }

            return sup;
        }
        /// <summary>
        /// 指定掉苹果
        /// </summary>
        public Supply GetSupplyApple(Vector3 pos)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }
            Supply sup = ddSystem.supplyMgr.GetSupplyCloneByName("Apple");
            if (null != sup)
            {
                DropItem(sup, pos);
            }

            return sup;
        }
        /// <summary>
        /// 指定掉元宵
        /// </summary>
        public Supply GetSupplyDumpling(Vector3 pos)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return null;
            }
            Supply sup = ddSystem.supplyMgr.GetSupplyCloneByName("Dumpling");
            if (null != sup)
            {
                DropItem(sup, pos);
            }
            return sup;
        }

        [DoNotRenameAttribute]
        void DropItem(Item item, Vector3 pos)
        {
            // The position is assigned as localPosition, so pos is read in the item's parent
            // space.
            item.transform.localPosition = pos;
            item.gameObject.SetActive(true);
            DropEntity de = item.GetComponent<DropEntity>();
            // The integer Range overload gives 60 to 299, which is remapped to an angle in
            // degrees. Values 60 to 90 become 30 to 0, values 270 to 299 become 180 to 151, and
            // values 91 to 269 become -1 to -179. Upward launches therefore stay within 30° of
            // horizontal, while downward ones cover almost the whole lower half.
            float dir = UnityEngine.Random.Range(60, 300);
            if (dir <= 90)
            {
                dir = 90 - dir;
            }
            else if (dir >= 270)
            {
                dir = 180 - (dir - 270);
            }
            else
            {
                dir = -(dir - 90);
            }
            float drop_value = UnityEngine.Random.Range(1f, 3f);
            float x1 = drop_value * Mathf.Cos(dir * Mathf.Deg2Rad);
            // The speed of 1 to 3 is split into components; for example, angle 30 and speed 2 give
            // x≈1.73 and y=1, which go to DropEntity.Drop with the start position.
            float y1 = drop_value * Mathf.Sin(dir * Mathf.Deg2Rad);
            de.Drop(x1, y1, pos);
        }
    }
}
