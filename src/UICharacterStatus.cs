/*
 * Runs one player's HUD panel. Awake caches child references by path. Start needs owner already
 * assigned: it picks the owner or other bag variant, hides money and soul counters by game mode,
 * tints the outline by player index and adds a voice widget in online play. Update redraws the HP
 * bars every frame from the owner's properties. The public methods set money, soul, skill,
 * portrait and dialog display, or forward bag and properties calls to BagUI and PropertiesUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

namespace Solvenex
{
    public class UICharacterStatus : MonoBehaviour
    {
        private Transform headPortrait;
        private Image hp_bar;
        private Image white_bar;
        private TextMeshProUGUI hpText;
        private Image skill_cd_bar;
        private TextMeshProUGUI money_text;
        private Image money_image;
        private TextMeshProUGUI soul_text;
        [System.NonSerialized] public Hero owner;
        private BagUI bagUI;
        private PropertiesUI propertiesUI;
        private GameObject nightmare_obj;
        public List<Sprite> skill_bar_sprite;
        private CharacterStatusDialog characterStatusDialog;


        /// <summary>
        /// Duration in seconds of the skill-ready pulse in ScaleEntity.
        /// </summary>
        private float scaleTime = 0.4f;

        private void Awake()
        {
            headPortrait = transform.Find("status/head_portrait");
            // The portrait container is scaled by 100, so the copied head, which is given scale
            // one in ChangeheadPortrait, appears at that size.
            headPortrait.localScale = new Vector3(100, 100, 1);
            hp_bar = transform.Find("status/hp_bar").GetComponent<Image>();
            white_bar = transform.Find("status/whiteHP_bar").GetComponent<Image>();
            hpText = transform.Find("status/hp_text").GetComponent<TextMeshProUGUI>();
            skill_cd_bar = transform.Find("status/skill_cover").GetComponent<Image>();
            money_text = transform.Find("status/money_text").GetComponent<TextMeshProUGUI>();
            money_image = transform.Find("status/money_image").GetComponent<Image>();
            soul_text = transform.Find("status/soul_text").GetComponent<TextMeshProUGUI>();
            nightmare_obj = transform.Find("status/Nightmare").gameObject;
            propertiesUI = transform.Find("properties").GetComponent<PropertiesUI>();
            characterStatusDialog = transform.Find("status/Dialog").GetComponent<CharacterStatusDialog>();
        }
        private void Start()
        {
            // owner is dereferenced here with no null check, so it must be assigned before Start
            // runs.
            if (owner.IsOwner)
            {
                transform.Find("status/Bag_Owner").gameObject.SetActive(true);
                bagUI = transform.Find("status/Bag_Owner").GetComponent<BagUI>();
            }
            else
            {
                transform.Find("status/Bag_Other").gameObject.SetActive(true);
                bagUI = transform.Find("status/Bag_Other").GetComponent<BagUI>();

                // 小的版本
                bagUI.ChangeBagSize(6);
            }
            bagUI.owner = owner;
            propertiesUI.owner = owner;

            // PVE keeps both counters, PVP_Wealthy hides only the soul counter, and any other mode
            // hides both.
            if (GameSettingMgr.singleton.gameMode != GameMode.PVE)
            {
                Transform moneyimage_obj = transform.Find("status/money_image");
                Transform soulimage_obj = transform.Find("status/soul_image");

                if (GameSettingMgr.singleton.gameMode != GameMode.PVP_Wealthy)
                {
                    moneyimage_obj.gameObject.SetActive(false);
                    money_text.gameObject.SetActive(false);
                }

                soulimage_obj.gameObject.SetActive(false);
                soul_text.gameObject.SetActive(false);
            }

            Image bg_outline = transform.Find("status/bg_outline").GetComponent<Image>();
            Color temp_color = Color.white;

            // With more than one player, indexes 0 to 3 each get their own outline color and any
            // other index stays white. With a single player the outline is hidden.
            if(GameSettingMgr.singleton.player_num > 1)
            {
                switch(owner.PlayerIndex)
                {
                    case 0:
                        temp_color = new Color(1,0.235f,0.235f,1);
                        break;
                    case 1:
                        temp_color = new Color(0.317f,0.404f,1,1);
                        break;
                    case 2:
                        temp_color = new Color(1,0.882f,0,1);
                        break;
                    case 3:
                        temp_color = new Color(0.0745f,1,0,1);
                        break;
                }
            }
            else
            {
                temp_color = new Color(0.768f,0.235f,1,1);
                bg_outline.gameObject.SetActive(false);
            }

            bg_outline.color = temp_color;

            // Voice widgets are only created in online play.
            if(GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer)
            {
                AddVoiceUI();
            }
        }

        private void Update()
        {
            if (null == owner)
            {
                return;
            }
            // Redrawn every frame. UpdateHP itself skips rebuilding the label when nothing has
            // changed.
            UpdateHP(owner.propertiesInspector.CurrentHp, owner.propertiesInspector.maxHp,owner.propertiesInspector.WhiteHp);
        }

        public Vector3 MoneyImage_pos()
        {
            // Sums a fixed offset, the money image's anchored position and this panel's local
            // position.
            return new Vector3(-960,540,0)+(Vector3)money_image.rectTransform.anchoredPosition+transform.localPosition;
        }

        public void SetToNormalType()
        {
        }

        private int lastCurHP;
        private int lastMaxHP;
        private int lastWhiteHP;
        /// <summary>
        /// Fills are fractions of maxHP: 30 of 120 gives 0.25, and white HP 10 gives about 0.083.
        /// The label then reads 30/120 followed by (10) in white.
        /// </summary>
        public void UpdateHP(int currentHP, int maxHP, int whiteHP)
        {
            float percent = (float)currentHP / (float)maxHP;
            float whiteHP_percent = (float)whiteHP / (float)maxHP;
            hp_bar.fillAmount = percent;
            white_bar.fillAmount = whiteHP_percent;
            if(whiteHP <= 0)
            {
                // The string is built only when one of the three values differs from the previous
                // call, which the fields below record afterwards.
                if(currentHP != lastCurHP || lastMaxHP != maxHP || lastWhiteHP != whiteHP)
                {
                    hpText.text = currentHP + "/" + maxHP;
                }
            }
            else
            {
                if(currentHP != lastCurHP || lastMaxHP != maxHP || lastWhiteHP != whiteHP)
                {
                    hpText.text = currentHP + "/" + maxHP + "<color=white>(" + whiteHP + ")</color>";
                }
            }
            lastCurHP = currentHP;
            lastMaxHP = maxHP;
            lastWhiteHP = whiteHP;
        }

        public void UpdateSkillCD(float deg)
        {
            skill_cd_bar.fillAmount = deg;
            // A full gauge triggers a short pulse, and each call at or above 1 starts another
            // pulse coroutine.
            if (deg >= 1)
            {
                StartCoroutine(ScaleEntity(skill_cd_bar));
            }
        }

        public void ShowSkill(float deg)
        {
            // Time charging uses the first bar sprite, and the battle, damage and attack-factor
            // types use the second. Other types keep the current sprite, so the list needs two
            // entries.
            if(owner.Skill != null)
            {
                switch(owner.Skill.chargeType)
                {
                    case ActionInfo.ChargeType.Time:
                        skill_cd_bar.sprite = skill_bar_sprite[0];
                        break;
                    case ActionInfo.ChargeType.Battle:
                    case ActionInfo.ChargeType.Damage:
                    case ActionInfo.ChargeType.AttacFactor:
                        skill_cd_bar.sprite = skill_bar_sprite[1];
                        Debug.Log("damage");
                        break;
                }
            }
            // The fill is set whether or not a skill exists.
            skill_cd_bar.fillAmount = deg;
        }

        public void ChangeheadPortrait()
        {
            if (null == headPortrait)
                headPortrait = transform.Find("status/head_portrait");
            // Destroy takes effect at the end of the frame, so the old head is still a child while
            // the new one is added.
            if (headPortrait.childCount > 0)
            {
                Destroy(headPortrait.GetChild(0).gameObject);
            }
            // The head is copied from the owner's hierarchy by path, moved to the UI layer with
            // the material of the ForMetrial sprite renderer, and parented under the portrait.
            GameObject head_noumenon = owner.transform.Find("noumenon/body/head").gameObject;
            GameObject head_copy = Instantiate(head_noumenon);

            Material metrial = transform.Find("status/ForMetrial").GetComponent<SpriteRenderer>().material;
            GameObjectProcessor.ChangeObjectLayer(head_copy, "UI", "UI", metrial, 1);
            head_copy.transform.parent = headPortrait;
            head_copy.transform.localPosition = new Vector3(0, 0, -1); // 稍微靠外一点
            head_copy.transform.localScale = Vector3.one;
        }

        public void UpdateMoney(int money)
        {
            money_text.text = money.ToString();
        }

        public void AddMoney(int value, int real_money)
        {
            // Counts up from the displayed number, which must parse as an integer, and never goes
            // past real_money. For example, text 40 with value 25 and real_money 50 gives 50.
            int origin_money = int.Parse(money_text.text);
            origin_money += value;
            if(origin_money <= real_money)
            {
                money_text.text = origin_money.ToString();
            }
            else
            {
                money_text.text = real_money.ToString();
            }
        }

        public void UpdateSoul(int soul)
        {
            soul_text.text = soul.ToString();
        }

        IEnumerator ScaleEntity(Image image)
        {
            float scaleTimer = 0;
            while (true)
            {
                scaleTimer += Time.deltaTime;
                // Scale rises from 1 to 1.2 at 0.2 seconds and then falls back; at 0.1 seconds it
                // is 1 + 0.2·sin(π/4), about 1.14. The last step snaps the scale to exactly one.
                float scale = (Mathf.Sin((scaleTimer / scaleTime) * Mathf.PI)) * 0.2f + 1;
                Vector3 tarScale = new Vector3(scale, scale, 1);
                image.transform.localScale = tarScale;
                if (scaleTimer >= scaleTime)
                {
                    image.transform.localScale = Vector3.one;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        public void ChangeDifficultMode(GameDifficultyMode.DifficultyMode mode)
        {
            if(mode == GameDifficultyMode.DifficultyMode.Nightmare)
            {
                nightmare_obj.SetActive(true);
            }
            else
            {
                nightmare_obj.SetActive(false);
            }
        }

        #region Bag

        /// <summary>
        /// These forward to the bag shown by this panel. bagUI is assigned in Start, so these calls
        /// need Start to have run.
        /// </summary>
        public void UpdateBagItem_Other(List<Item> item_list, Dictionary<string, ObscuredInt> supply_stack)
        {
            bagUI.UpdateItemList_Other(item_list, supply_stack);
        }

        public void ChangeBagSize(int size)
        {
            bagUI.ChangeBagSize(size);
        }

        public void UpdateBagItem(List<Item> item_list, Dictionary<string, ObscuredInt> supply_stack)
        {
            bagUI.UpdateItemList(item_list, supply_stack);
        }
        public bool NextBagItem(List<Item> item_list, Dictionary<string, ObscuredInt> supply_stack)
        {
            return bagUI.NextItem(item_list, supply_stack);
        }
        public bool PreBagItem(List<Item> item_list, Dictionary<string, ObscuredInt> supply_stack)
        {
            return bagUI.PreItem(item_list, supply_stack);
        }
        public void ShowItemIntro(string name, string intro)
        {
            bagUI.ShowItemIntro(name, intro);
        }

        #endregion


        public void ShowPropertiesUI()
        {
            propertiesUI.ShowProperties();
        }

        public void HandleInput(InputController.KeyType input)
        {
            propertiesUI.HandleInput(input);
        }

        public void ResetItemInspector()
        {
            propertiesUI.ResetItemInspector();
        }

        public void ShowDialog(string dialog)
        {
            characterStatusDialog.ShowContent(dialog);
        }

        #region 语音UI
        /// <summary>
        /// Any earlier widget is destroyed first. The owner then gets a microphone widget keyed by
        /// the lobby's own unique id, and other players get a sound widget keyed by their user id,
        /// both placed under status at the same offset and 0.4 scale.
        /// </summary>
        private void AddVoiceUI()
        {
            if(voice_ui_obj != null)
            {
                DestroyImmediate(voice_ui_obj);
            }
            if(owner.IsOwner)
            {
                var temp = Resources.Load("UI/Voice/MicUI") as GameObject;
                voice_ui_obj = Instantiate(temp);
                // SetParent keeps the world position, but the local position and scale set next
                // override it.
                voice_ui_obj.transform.SetParent(transform.Find("status"));
                voice_ui_obj.transform.localPosition = new Vector3(115,-195,0);
                voice_ui_obj.transform.localScale = new Vector3(0.4f, 0.4f, 1);
                voice_ui_obj.GetComponent<VoiceUI>().ShowMic(NetworkMgr.gameLobbyCtrl.UniqueId);
            }
            else
            {
                var temp = Resources.Load("UI/Voice/SoundUI") as GameObject;
                voice_ui_obj = Instantiate(temp);
                voice_ui_obj.transform.SetParent(transform.Find("status"));
                voice_ui_obj.transform.localPosition = new Vector3(115,-195,0);
                voice_ui_obj.transform.localScale = new Vector3(0.4f, 0.4f, 1);
                voice_ui_obj.GetComponent<VoiceUI>().ShowSound(owner.UserUniqueID);
            }
        }

        public void DeleteVoiceUI()
        {
            if(voice_ui_obj != null)
            {
                DestroyImmediate(voice_ui_obj);
            }
        }

        /// <summary>
        /// Holds the voice widget created by AddVoiceUI so that it can be replaced or removed.
        /// </summary>
        private GameObject voice_ui_obj;
        #endregion
    }
}
