/*
 * Drives the manual screen, a menu of four tabs (equipment 0, item 1, monster 2, boss 3), each
 * backed by a sub-panel component found by child name. Show starts a coroutine that displays a
 * loading tip and loads sprite data asynchronously. It then fills the panels from the DDSystem's
 * ManualDataMgr, applies the current language and shows the selected tab. Input arrives through
 * HandleInput, KeyDown and KeyUp: while isOtherCtrl is false the keys move between tabs, and when
 * it is true each key is forwarded to the panel for current_index. Hide moves the screen away,
 * deactivates it and restores the saved input layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class ManualUI : MonoBehaviour
    {
        public ManualSpriteData ManualSpriteData { get; protected set;}
        /// <summary>
        /// Must equal the number of entries in menu_list and menu_name_list; the switch statements
        /// handle indexes 0 to 3.
        /// </summary>
        private int menu_count = 4;
        private int current_index = 0;
        [System.NonSerialized]
        public bool isOtherCtrl;

        private UIMonsterManual monsterManual;
        private UIItemManual itemManual;
        private UIEquipManual equipManual;
        private UIBossManual bossManual;

        private DDSystem ddSystem;

        [System.NonSerialized]
        public InputController.InputLayer lastInputLayer;

        public List<GameObject> menu_list;
        private List<DictionaryOfGameLanguageAndString> menu_name_list;

        public Image manual_image;
        public List<Sprite> manual_image_list;

        /// <summary>
        /// The visible position and an off-screen one, set by Show and Hide alongside activating or
        /// deactivating the object.
        /// </summary>
        Vector3 tarPos = new Vector3(0f, 0f, 0f);
        Vector3 farPos = new Vector3(5000f, 5000f, 0f);

        bool isInitData;

        //------------------提示UI
        public GameObject tips_obj;
        private DictionaryOfGameLanguageAndString tips_string;



        /// <summary>
        /// Hold-to-repeat timing for KeyDown: pressed_timer accumulates real time, and pressed_time
        /// is the current repeat interval, starting at 0.2 seconds.
        /// </summary>
        float pressed_timer;
        float pressed_time = 0.2f;
        /// <summary>
        /// Scale applied to the highlighted tab.
        /// </summary>
        Vector3 selectedItemScale = new Vector3(1.2f, 1.2f, 1f);

        private bool isShow;

        void Awake()
        {
            Init();

            current_index = 0;
        }

        /// <summary>
        /// Can run more than once, because each reference is looked up only while it is null. It
        /// needs a scene object named "system" with a DDSystem, and children named
        /// Equipment_Manual, Item_Manual, Monster_Manual and Boss_Manual. Every call hides all four
        /// panels.
        /// </summary>
        private void Init()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            if (equipManual == null)
            {
                equipManual = transform.Find("Equipment_Manual").GetComponent<UIEquipManual>();
            }

            if (itemManual == null)
            {
                itemManual = transform.Find("Item_Manual").GetComponent<UIItemManual>();
            }

            if (monsterManual == null)
            {
                monsterManual = transform.Find("Monster_Manual").GetComponent<UIMonsterManual>();
            }

            if (bossManual == null)
            {
                bossManual = transform.Find("Boss_Manual").GetComponent<UIBossManual>();
            }

            equipManual.Hide();
            itemManual.Hide();
            monsterManual.Hide();
            bossManual.Hide();

            InitTextStr();
        }

        private bool isInitTextStr;

        /// <summary>
        /// Runs Init first so the panel references exist, then hands each panel its catalogue and
        /// the matching saved list from ManualDataMgr.
        /// </summary>
        private void InitData()
        {
            Init();

            ManualDataMgr mdm = ddSystem.manualDataMgr;

            monsterManual.InitData(ddSystem.manualDataMgr.monster_manual_list, mdm.monster_list);
            bossManual.InitData(ddSystem.manualDataMgr.boss_manual_list, mdm.boss_list);
            itemManual.InitData(ddSystem.manualDataMgr.item_manual_list, mdm.item_list);
            equipManual.InitData(ddSystem.manualDataMgr.equip_manual_list, mdm.equip_list);
        }

        /// <summary>
        /// Uses scaled time, so it does not advance while Time.timeScale is 0. After two seconds it
        /// hides the tip and turns input back on.
        /// </summary>
        IEnumerator WaitToLoad()
        {
            yield return new WaitForSeconds(2);
            tips_obj.SetActive(false);
            ddSystem.inputCtrl.IgnoreInput(false);//開啟鍵盤輸入交給Manual
        }


        private void ResetMenu()
        {
            current_index = 0;
            ShowSelectItem();
        }

        public void HandleInput(InputController.KeyType input)
        {
            if (isOtherCtrl)//設定為true表示鍵盤操作交由子選單控制
            {
                switch (current_index)
                {
                    case 0: equipManual.HandleInput(input); break;
                    case 1: itemManual.HandleInput(input); break;
                    case 2: monsterManual.HandleInput(input); break;
                    case 3: bossManual.HandleInput(input); break;
                }

            }
            else
            {
                switch (input)
                {
                    case InputController.KeyType.Up:
                        {
                            // Up wraps from the first tab to the last. For any other index the
                            // modulo leaves current_index - 1 unchanged; for example, 2 gives 1.
                            if (current_index == 0)
                            {
                                current_index = menu_count - 1;
                            }
                            else
                            {
                                current_index = (current_index - 1) % menu_count;//類似判斷迴圈條件的東西
                            }
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                            ShowSelectItem();
                        }
                        break;
                    case InputController.KeyType.Down:
                        {
                            // Down wraps forward: with four tabs, 3 + 1 = 4 and 4 % 4 = 0.
                            current_index = (current_index + 1) % menu_count;
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                            ShowSelectItem();
                        }
                        break;
                    case InputController.KeyType.Right:
                        {
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                            // Right hands keys over to the selected panel.
                            SetToOtherControl();
                        }
                        break;
                    case InputController.KeyType.EXIT:
                        {
                            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                            Hide();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called while a key is held, and acts only when a sub-panel has control.
        /// </summary>
        public void KeyDown(InputController.KeyType input)
        {
            if (!isOtherCtrl)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                    {
                        // Unscaled time keeps the repeat working while the game is paused. Each
                        // repeat shortens the interval by 10 percent, down to 0.05 seconds: 0.2,
                        // 0.18, 0.162 and so on, reaching the floor after fourteen repeats.
                        pressed_timer += Time.unscaledDeltaTime;
                        if (pressed_timer > pressed_time)
                        {
                            pressed_timer = 0;
                            pressed_time *= 0.9f;
                            if (pressed_time < 0.05f)
                            {
                                pressed_time = 0.05f;
                            }
                            HandleInput(input);
                        }
                    }
                    break;
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    {
                        // Holding Left or Right resets the repeat speed.
                        pressed_timer = 0;
                        pressed_time = 0.2f;
                    }
                    break;
            }
        }

        public void KeyUp(InputController.KeyType input)
        {
            if (!isOtherCtrl)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                case InputController.KeyType.Down:
                    {
                        // Releasing Up or Down resets the timer and interval, so the next hold
                        // starts slow again.
                        pressed_timer = 0;
                        pressed_time = 0.2f;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the same highlight as ShowSelectItem but does not switch panels.
        /// </summary>
        private void Test()
        {
            for (int i = 0; i < menu_count; i++)
            {
                menu_list[i].transform.localScale = Vector3.one;
                menu_list[i].transform.Find("selected").gameObject.SetActive(false);
                menu_list[i].transform.SetSiblingIndex(i);
            }
            menu_list[current_index].transform.localScale = selectedItemScale;
            menu_list[current_index].transform.SetSiblingIndex(menu_count);
            menu_list[current_index].transform.Find("selected").gameObject.SetActive(true);
        }

        private void ShowSelectItem()
        {
            // Every tab is first reset to normal scale, its marker hidden and its sibling order
            // restored, so only one tab ends up highlighted.
            for (int i = 0; i < menu_count; i++)
            {
                menu_list[i].transform.localScale = Vector3.one;
                menu_list[i].transform.Find("selected").gameObject.SetActive(false);
                menu_list[i].transform.SetSiblingIndex(i);
            }
            menu_list[current_index].transform.localScale = selectedItemScale;
            // Moving the selected tab after its siblings makes it draw on top of the others in the
            // UI.
            menu_list[current_index].transform.SetSiblingIndex(menu_count);
            menu_list[current_index].transform.Find("selected").gameObject.SetActive(true);

            // Only the panel for current_index is shown; the other three are hidden.
            switch (current_index)
            {
                case 0:
                    equipManual.Show();
                    itemManual.Hide();
                    monsterManual.Hide();
                    bossManual.Hide();
                    break;
                case 1:
                    equipManual.Hide();
                    itemManual.Show();
                    monsterManual.Hide();
                    bossManual.Hide();
                    break;
                case 2:
                    equipManual.Hide();
                    itemManual.Hide();
                    monsterManual.Show();
                    bossManual.Hide();
                    break;
                case 3:
                    equipManual.Hide();
                    itemManual.Hide();
                    monsterManual.Hide();
                    bossManual.Show();
                    break;
            }
        }

        /// <summary>
        /// Returns keys to the tab menu: the marker reappears and all four panels are told to
        /// release control, not just the selected one.
        /// </summary>
        public void SetControl()
        {
            isOtherCtrl = false;
            menu_list[current_index].transform.Find("selected").gameObject.SetActive(true);
            monsterManual.ReturnControl();
            equipManual.ReturnControl();
            itemManual.ReturnControl();
            bossManual.ReturnControl();
        }

        /// <summary>
        /// Hides the tab marker and gives control only to the panel at current_index.
        /// </summary>
        public void SetToOtherControl()
        {
            menu_list[current_index].transform.Find("selected").gameObject.SetActive(false);
            isOtherCtrl = true;//設定為true表示鍵盤操作交由子選單控制
            switch (current_index)
            {
                case 0: equipManual.SetControl(); break;
                case 1: itemManual.SetControl(); break;
                case 2: monsterManual.SetControl(); break;
                case 3: bossManual.SetControl(); break;
            }
        }


        /// <summary>
        /// Marks a sub-panel as in control without calling SetControl on any panel.
        /// </summary>
        public void HideSelected()
        {
            menu_list[current_index].transform.Find("selected").gameObject.SetActive(false);
            isOtherCtrl = true;//設定為true表示鍵盤操作交由子選單控制
        }

        /// <summary>
        /// Position and activation are set before the coroutine starts, because StartCoroutine
        /// needs an active object.
        /// </summary>
        public void Show()
        {
            this.isShow = true;
            gameObject.SetActive(true);
            transform.localPosition = tarPos;

            StartCoroutine(LoadResource());
        }

        /// <summary>
        /// Waits use real time, so loading proceeds while the game is paused. The asset at
        /// SpriteData/ManualSpriteData must be a GameObject prefab with a ManualSpriteData
        /// component; a copy is instantiated and its component kept. Panels are filled while
        /// isInitData is false, then the language text is applied, the tip hidden and the current
        /// tab shown.
        /// </summary>
        private IEnumerator LoadResource()
        {
            // The tip text comes from InitTextStr, which Awake has already run through Init.
            tips_obj.GetComponentInChildren<TextMeshProUGUI>(true).text = tips_string[GameSettingMgr.singleton.language];
            tips_obj.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.1f);

            //-------------step3-----試試異步
            var manualSpriteDataSync = Resources.LoadAsync("SpriteData/ManualSpriteData");
            // Polls every 0.1 seconds until the async load completes.
            while (!manualSpriteDataSync.isDone)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }
            this.ManualSpriteData = ((GameObject)Instantiate(manualSpriteDataSync.asset)).GetComponent<ManualSpriteData>();

            yield return new WaitForSecondsRealtime(0.1f);
            if (!isInitData)
            {
                InitData();
            }

            yield return new WaitForSecondsRealtime(0.1f);
            ChangeLanguage();

            tips_obj.gameObject.SetActive(false);

            ShowSelectItem();
        }

        public void Hide()
        {
            // This guard stops a second Hide from restoring the input layer again.
            if (!this.isShow)
            {
                return;
            }
            this.isShow = false;
            transform.localPosition = farPos;
            gameObject.SetActive(false);
            if (ddSystem != null)
            {
                ddSystem.inputCtrl.inputLayer = lastInputLayer;
            }
        }

        /// <summary>
        /// Clicking a tab selects it and returns control to the menu before showing its panel.
        /// </summary>
        public void OnClickItem(int index)
        {
            current_index = index;
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

            SetControl();
            ShowSelectItem();
        }

        void ChangeLanguage()
        {
            for (int i = 0; i < menu_count; i++)
            {
                // menu_name_list is filled in the same order as the tabs, so index i picks the
                // name for tab i in the current language.
                menu_list[i].GetComponentInChildren<TextMeshProUGUI>().text = menu_name_list[i][GameSettingMgr.singleton.language];
            }
        }

        /// <summary>
        /// Runs once, so repeated Init calls do not rebuild the lists. The order of the adds must
        /// match the tab indexes used in the switch statements.
        /// </summary>
        void InitTextStr()
        {
            if (isInitTextStr)
            {
                return;
            }
            isInitTextStr = true;

            menu_name_list = new List<DictionaryOfGameLanguageAndString>();
            menu_name_list.Add(UITextCtrl.Instance.equip_manual_str);
            menu_name_list.Add(UITextCtrl.Instance.item_manual_str);
            menu_name_list.Add(UITextCtrl.Instance.monster_manual_str);
            menu_name_list.Add(UITextCtrl.Instance.boss_manual_str);

            tips_string = UITextCtrl.Instance.record_load_str;
        }
    }
}
