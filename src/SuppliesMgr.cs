/*
 * Holds the supply catalogue and spawns network supplies from it. Random spawning depends on index
 * order: entries 0 to 3 are treated as apple, banana, chicken and dumpling. It picks among the
 * first three by the three weight fields, and uses the dumpling slot instead of the chicken when
 * isDropDumping is set. The other methods look entries up by itemName. Every spawn uses
 * PhotonNetwork.Instantiate at born_pos and strips "(Clone)" from the name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class SuppliesMgr : MonoBehaviour
    {
        public List<SupplyInfo> supplies;

        public int apple_drop_prop = 50;
        public int banana_drop_prop = 30;
        public int chicken_drop_prop = 20;
        private Vector3 born_pos = new Vector3(-50, -50, 0);
        [System.NonSerialized]
        public bool isDropDumping;          // 掉落元宵

        void Start()
        {
            // The solar day and month are read first and then replaced by the lunar date's values.
            int _day = System.DateTime.Now.Day;
            int _month = System.DateTime.Now.Month;
            isDropDumping = false;
            //日期转换为农历 重新赋值
            LunarDate _lunarDate = new LunarDate(System.DateTime.Now);
            _day = _lunarDate.Day;
            _month = _lunarDate.Month;
            //非年月则不掉落
            if (_month > 1 && _month < 12)
            {
                // Lunar months 2 to 11, month 12 before day 29 and month 1 after day 15 each clear
                // the flag.
                isDropDumping = false;
            }
            if (_month == 12 && _day < 29)
            {
                isDropDumping = false;
            }
            if (_month == 1 && _day > 15)
            {
                isDropDumping = false;
            }
        }

        public string GetDumplingItemNameForShow()
        {
            // Returns entry 3's display name for the current language index, so the catalogue
            // needs at least four entries.
            return supplies[3].itemNameForShow[GameSettingMgr.singleton.language];
        }

        public Supply getSupplyColneByRandom()
        {
            // The weights are summed into one range. With 50/30/20, results 0–49 give apple, 50–79
            // banana, and 80–99 chicken or dumpling.
            int count = apple_drop_prop + banana_drop_prop + chicken_drop_prop;

            int result = Random.Range(0, count);

            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DinosaurMaster))
            {
                // Doubling spreads the results over 0–198 in steps of 2, which favours the last
                // slot. With the defaults, apple falls to 25%, banana to 15%, and chicken rises to
                // 60%.
                result *= 2;
            }

            Supply s_supply = null;

            if (result < apple_drop_prop)
            {
                s_supply = PhotonNetwork.Instantiate(supplies[0].itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
            }
            else if (result < apple_drop_prop + banana_drop_prop)
            {
                s_supply = PhotonNetwork.Instantiate(supplies[1].itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
            }
            else
            {
                if (!isDropDumping)
                {
                    s_supply = PhotonNetwork.Instantiate(supplies[2].itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
                }
                else
                {
                    s_supply = PhotonNetwork.Instantiate(supplies[3].itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
                }
            }

            // The spawn is activated and renamed without a null check, so every catalogue entry
            // used here must carry a Supply component.
            s_supply.gameObject.SetActive(true);
            s_supply.transform.name = s_supply.transform.name.Replace("(Clone)", string.Empty);

            return s_supply;
        }

        /// <summary>
        /// 根据名字获取指定的补给
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Supply GetSupplyCloneByName(string name)
        {
            //isDropDumping 如果true 且是鸡不掉
            if (isDropDumping && name == "Chicken")
            {
                name = "Dumpling";
            }

            Supply _supply = null;
            // A linear search spawns the first entry whose itemName equals name. The result is
            // activated after the loop, so the name must be present in the catalogue.
            for (int i = 0; i < supplies.Count; i++)
            {
                if (supplies[i].itemName.Equals(name))
                {

                    _supply = PhotonNetwork.Instantiate(supplies[i].itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
                    _supply.transform.name = _supply.transform.name.Replace("(Clone)", string.Empty);
                    break;
                }
            }

            _supply.gameObject.SetActive(true);
            return _supply;
        }
        /// <summary>
        /// 获取指定名称num个补给
        /// </summary>
        /// <param name="item_name"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public List<Item> GetAllSupplyByName(string item_name, int num)
        {
            // An unknown name, or num of zero or less, returns an empty list. Each of the num
            // items is its own network object, activated and renamed. Unlike GetSupplyCloneByName,
            // this method does not swap Chicken for Dumpling.
            List<Item> result = new List<Item>();

            ItemInfo info = null;
            foreach (var item in this.supplies)
            {
                if (item.itemName.Equals(item_name))
                {
                    info = item;
                    break;
                }
            }
            if (info != null)
            {
                for (int i = 0; i < num; i++)
                {
                    Supply s_supply = PhotonNetwork.Instantiate(info.itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
                    s_supply.gameObject.SetActive(true);
                    s_supply.transform.name = s_supply.transform.name.Replace("(Clone)", string.Empty);
                    result.Add(s_supply);
                }
            }
            return result;
        }


        #region 猎活测试 掉鸡

        /// <summary>
        /// 必出鸡补给
        /// </summary>
        /// <returns></returns>
        public Supply GetChicken()
        {
            // Returns null when no entry is named Chicken. The spawn is renamed but not activated
            // here, and isDropDumping is not checked.
            Supply supply = null;
            for (int i = 0; i < supplies.Count; i++)
            {
                if (supplies[i].itemName.Equals("Chicken"))
                {
                    supply = PhotonNetwork.Instantiate(supplies[i].itemName, born_pos, Quaternion.identity, 0).GetComponent<Supply>();
                    supply.transform.name = supply.transform.name.Replace("(Clone)", string.Empty);
                    break;
                }
            }
            return supply;
        }

        #endregion

    }
}
