/*
 * Displays one save slot. In Start it binds its text widgets by child path and fills the fixed
 * labels in the current language. After that, RecordUI drives it through SetRecord for the slot's
 * contents, BeSelected and HideSelected for the cursor highlight, and HadBeenSelected to grey out
 * a slot another player has taken.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class RecordUnitUI : MonoBehaviour
    {
        public TextMeshProUGUI game_round_text;
        public TextMeshProUGUI level_text;
        public TextMeshProUGUI time_text;
        public Image selected_img;

        public TextMeshProUGUI nightmare_game_round_text;
        
        public TextMeshProUGUI game_round_menu_text;
        public TextMeshProUGUI level_menu_text;
        public TextMeshProUGUI new_record_text;

        public Image nightmare_game_round_menu_text;

        /// <summary>
        /// Opaque mid grey (the three-argument constructor sets alpha to 1) applied to every text
        /// by HadBeenSelected.
        /// </summary>
        private Color hadBeenSelectedColor = new Color(0.46f, 0.46f, 0.46f);
        
        // Use this for initialization
        void Start()
        {
            // These lookups replace any inspector assignments, so the child names must match these
            // paths exactly.
            game_round_text = transform.Find("round_text/round").GetComponent<TextMeshProUGUI>();
            level_text = transform.Find("level_text/Text").GetComponent<TextMeshProUGUI>();
            time_text = transform.Find("time").GetComponent<TextMeshProUGUI>();
            
            nightmare_game_round_text = transform.Find("nightmareRound_text/round").GetComponent<TextMeshProUGUI>();
            
            game_round_menu_text = transform.Find("round_text").GetComponent<TextMeshProUGUI>();
            level_menu_text = transform.Find("level_text").GetComponent<TextMeshProUGUI>();
            new_record_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();

            game_round_menu_text.text = UITextCtrl.Instance.game_round_str[GameSettingMgr.singleton.language];
            level_menu_text.text = UITextCtrl.Instance.level_str[GameSettingMgr.singleton.language];
            new_record_text.text = UITextCtrl.Instance.new_record_str[GameSettingMgr.singleton.language];

        }

        /// <summary>
        /// An empty slot shows only the new-record label and ignores the other arguments. A filled
        /// slot shows labels and values and also clears the cursor highlight image.
        /// </summary>
        public void SetRecord(string round, string level, string time, string night_round, bool isFirstTime)
        {
            if (isFirstTime)
            {
                game_round_menu_text.gameObject.SetActive(false);
                level_menu_text.gameObject.SetActive(false);
                time_text.gameObject.SetActive(false);
                nightmare_game_round_menu_text.gameObject.SetActive(false);
                new_record_text.gameObject.SetActive(true);    
            }
            else
            {
                game_round_menu_text.gameObject.SetActive(true);
                level_menu_text.gameObject.SetActive(true);
                time_text.gameObject.SetActive(true);
                nightmare_game_round_menu_text.gameObject.SetActive(true);
                new_record_text.gameObject.SetActive(false);
                
                selected_img.enabled = false;
                game_round_text.text = round;
                level_text.text = level;
                time_text.text = time;
                nightmare_game_round_text.text = night_round;
            }
        }
        
        public void BeSelected()
        {
            selected_img.enabled = true;
        }

        public void HideSelected()
        {
            selected_img.enabled = false;
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so texts hidden at this
        /// moment, such as the new-record label on a filled slot, keep their colour. SetRecord does
        /// not reset the grey.
        /// </summary>
        public void HadBeenSelected()
        {
            TextMeshProUGUI[] tests = GetComponentsInChildren<TextMeshProUGUI>();
            foreach (var test in tests)
            {
                test.color = hadBeenSelectedColor;

            }
        }
    }
}
