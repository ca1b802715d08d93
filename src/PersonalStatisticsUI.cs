/*
 * Fills one player's panel on the statistics screen. Awake caches the six value labels by child
 * path. Show repeats those lookups, writes numbers from the data stored by SetPersonalData, sets
 * the six captions in the current language and toggles the nightmare badge. SetData writes values
 * from an underscore-joined string instead, and Hide parks and disables the panel. Show reads the
 * stored data directly, so SetPersonalData must first have received a non-null value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex {
    public class PersonalStatisticsUI : MonoBehaviour
    {
        public int chara_index = 0;
        private StatisticsData.PersonalStatisticsData _personalStatisticsData;
        private TextMeshProUGUI kill_monster_num_text;
        private TextMeshProUGUI money_text;
        private TextMeshProUGUI souls_text;
        private TextMeshProUGUI damage_text;
        private TextMeshProUGUI received_damage_text;
        private TextMeshProUGUI time_text;
        private Image nightmare_image;
        private Image index_image;
        private List<TextMeshProUGUI> name_text_list;

        private void Awake()
        {
            // Each lookup runs only while its field is still null, so later lookups in Show find
            // the labels already cached.
            if (kill_monster_num_text == null)
            {
                kill_monster_num_text = transform.Find("kill_monster/kill_monster").GetComponent<TextMeshProUGUI>();
            }
            if (money_text == null)
            {
                money_text = transform.Find("money/money").GetComponent<TextMeshProUGUI>();
            }
            if (souls_text == null)
            {
                souls_text = transform.Find("souls/souls").GetComponent<TextMeshProUGUI>();
            }
            if (damage_text == null)
            {
                damage_text = transform.Find("damage/damage").GetComponent<TextMeshProUGUI>();
            }
            if (received_damage_text == null)
            {
                received_damage_text = transform.Find("received_damage/received_damage").GetComponent<TextMeshProUGUI>();
            }
            if (time_text == null)
            {
                time_text = transform.Find("time/time").GetComponent<TextMeshProUGUI>();
            }
        }

        /// <summary>
        /// Looks up the index badge on each call and disables only its Image, leaving the object
        /// active.
        /// </summary>
        public void HideIndexImage()
        {
            index_image = transform.Find("index_image").GetComponent<Image>();
            index_image.enabled = false;
        }

        public void SetPersonalData(StatisticsData.PersonalStatisticsData data)
        {
            // A null argument is ignored, keeping any previously stored data.
            if (data != null)
            {
                _personalStatisticsData = data;
            }
        }

        public void Show(Vector3 pos, bool isNightmareMode = false)
        {
            gameObject.SetActive(true);
            transform.localPosition = pos;
            // If the object had never been active, SetActive above runs Awake first. These checks
            // then find every field already set.
            if (kill_monster_num_text == null)
            {
                kill_monster_num_text = transform.Find("kill_monster/kill_monster").GetComponent<TextMeshProUGUI>();
            }
            if (money_text == null)
            {
                money_text = transform.Find("money/money").GetComponent<TextMeshProUGUI>();
            }
            if (souls_text == null)
            {
                souls_text = transform.Find("souls/souls").GetComponent<TextMeshProUGUI>();
            }
            if (damage_text == null)
            {
                damage_text = transform.Find("damage/damage").GetComponent<TextMeshProUGUI>();
            }
            if (received_damage_text == null)
            {
                received_damage_text = transform.Find("received_damage/received_damage").GetComponent<TextMeshProUGUI>();
            }
            if (time_text == null)
            {
                time_text = transform.Find("time/time").GetComponent<TextMeshProUGUI>();
            }


            StatisticsData.PersonalStatisticsData data = _personalStatisticsData;
            kill_monster_num_text.text = data.kill_monster_num.ToString();
            money_text.text = data.pick_money.ToString();
            souls_text.text = data.pick_soul.ToString();
            damage_text.text = data.total_damage.ToString();
            received_damage_text.text = data.received_damage.ToString();
            // Time shows the run total shared through StatisticsData, not a per-player value.
            time_text.text = StatisticsData.Instance.GetTotalTimeString();

            // The caption list is rebuilt on every Show. Indices 0 to 5 follow the order of the
            // Add calls, which the assignments below rely on.
            name_text_list = new List<TextMeshProUGUI>();
            name_text_list.Add(transform.Find("kill_monster/kill_monster_text").GetComponent<TextMeshProUGUI>());
            name_text_list.Add(transform.Find("money/money_text").GetComponent<TextMeshProUGUI>());
            name_text_list.Add(transform.Find("souls/souls_text").GetComponent<TextMeshProUGUI>());
            name_text_list.Add(transform.Find("damage/damage_text").GetComponent<TextMeshProUGUI>());
            name_text_list.Add(transform.Find("received_damage/received_damage_text").GetComponent<TextMeshProUGUI>());
            name_text_list.Add(transform.Find("time/time_text").GetComponent<TextMeshProUGUI>());

            // Each caption table is indexed by the language enum's integer value, so every table
            // needs an entry for each language.
            name_text_list[0].text = UITextCtrl.Instance.kill_monster_str[(int)GameSettingMgr.singleton.language];
            name_text_list[1].text = UITextCtrl.Instance.gold_str[(int)GameSettingMgr.singleton.language];
            name_text_list[2].text = UITextCtrl.Instance.souls_str[(int)GameSettingMgr.singleton.language];
            name_text_list[3].text = UITextCtrl.Instance.total_damage_str[(int)GameSettingMgr.singleton.language];
            name_text_list[4].text = UITextCtrl.Instance.received_damage_str[(int)GameSettingMgr.singleton.language];
            name_text_list[5].text = UITextCtrl.Instance.time_str[(int)GameSettingMgr.singleton.language];

            // The badge is looked up by path on each Show and enabled only in nightmare mode.
            nightmare_image = transform.Find("nightmare_image").GetComponent<Image>();
            if (isNightmareMode)
            {
                nightmare_image.enabled = true;
            }
            else
            {
                nightmare_image.enabled = false;
            }
        }

        public void SetData(string data_str)
        {
            // Needs at least five '_'-separated fields: kills, money, souls, damage and received
            // damage. For example, "12_340_5_9000_150" sets kills to 12 and received damage to
            // 150. Extra fields are ignored, and fewer throw an index error. The labels must
            // already be cached by Awake or Show.
            string[] strs = data_str.Split('_');
            kill_monster_num_text.text = strs[0];
            money_text.text = strs[1];
            souls_text.text = strs[2];
            damage_text.text = strs[3];
            received_damage_text.text = strs[4];
            time_text.text = StatisticsData.Instance.GetTotalTimeString();
        }

        public void Hide()
        {
            // Moved far off screen before disabling, so it stays out of view if re-enabled before
            // Show sets a position.
            transform.localPosition = new Vector3(-10000, -10000, 0);
            gameObject.SetActive(false);
        }
    }

    
}
