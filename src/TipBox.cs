/*
 * Drives one on-screen tip panel that names a nearby object, shows its description and an action
 * prompt, and can add a stat comparison against the hero's current equipment. Start caches the
 * child text and image components, loads the action strings and then deactivates the panel, so the
 * panel stays asleep until ShowTip turns it back on. ShowTip records which hero owns the panel and
 * fills the text. It also hides the compare box and the owned label, so ShowCompareBox and ShowHad
 * only take effect when called after it. HideTip hides after a half-second delay, which a new
 * ShowTip cancels through the shared m_isHide flag, while HideTipSoon hides at once.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Solvenex{
	/// <summary> 
	/// 提示框.
	/// </summary>	
	public class TipBox : MonoBehaviour
	{
		/// <summary>
		/// The numeric value of each member indexes action_list, so this order must match the order
		/// in which InitTextStr adds strings: pick, buy, use, help.
		/// </summary>
		public enum TipsType
		{
			PickUp, Buy, Use, Help
		}

		TextMeshProUGUI contentText;
		TextMeshProUGUI nameText;
		TextMeshProUGUI tipText_1;
		TextMeshProUGUI tipsText;
		Image indexImage;

		/// <summary>
		/// farPos is the off-screen parking spot used when hidden. tarPos is the shown position,
		/// but TipBoxMgr.ShowTips overwrites it right after ShowTip.
		/// </summary>
		Vector3 farPos = new Vector3(-5000, 0, 0);
		Vector3 tarPos = new Vector3(0, -400, 0);
		Transform buttom;
		List<DictionaryOfGameLanguageAndString> action_list;
		DDSystem ddSystem;
		Transform compare_box;
		TextMeshProUGUI hp_text;
		TextMeshProUGUI atk_text;
		TextMeshProUGUI def_text;
		TextMeshProUGUI speed_text;
		TextMeshProUGUI critical_text;
		TextMeshProUGUI cd_text;
		TextMeshProUGUI had_text;
		Hero owner;
		/// <summary>
		/// Indexed by Hero.PlayerIndex in ShowTip, so it needs one sprite for each player index in
		/// the multiplayer modes.
		/// </summary>
		public List<Sprite> index_sprite_list;
		//比较框颜色
		Color up_color = new Color(0f, 220f/255, 0f);
		Color down_color = new Color(241f/255, 28f/255, 28f/255);
		Color normal_color = new Color(178f/255, 178f/255, 178f/255);

		/// <summary>
		/// When set, ShowTip sizes the intro text to 320x160, and ShowCompareBox narrows it to
		/// 240x160 while the comparison is visible.
		/// </summary>
		public bool isNeedResetInfoSize = false;

		void Start()
		{
			contentText = transform.Find ("intro").GetComponent<TextMeshProUGUI> ();
			nameText = transform.Find ("name").GetComponent<TextMeshProUGUI> ();
			// tip_1, tip and key_image are optional children. Their fields stay null when a child
			// is missing, and ShowTip skips them. The other lookups have no such check and expect
			// the child to exist.
			if (transform.Find ("tip_1") != null) {
				tipText_1 = transform.Find ("tip_1").GetComponent<TextMeshProUGUI> ();
			}
			if (transform.Find ("tip") != null) {
				tipsText = transform.Find ("tip").GetComponent<TextMeshProUGUI> ();
			}
			if (transform.Find ("key_image") != null) {
				buttom = transform.Find ("key_image");
			}
			indexImage = transform.Find ("index_image").GetComponent<Image> ();
			had_text = transform.Find ("had_text").GetComponent<TextMeshProUGUI> ();

			compare_box = transform.Find ("CompareBox");
			hp_text = transform.Find("CompareBox/Hp/content").GetComponent<TextMeshProUGUI>();
			atk_text = transform.Find("CompareBox/Atk/content").GetComponent<TextMeshProUGUI>();
			def_text = transform.Find("CompareBox/Def/content").GetComponent<TextMeshProUGUI>();
			speed_text = transform.Find("CompareBox/Speed/content").GetComponent<TextMeshProUGUI>();
			critical_text = transform.Find("CompareBox/Critical/content").GetComponent<TextMeshProUGUI>();
			cd_text = transform.Find("CompareBox/CD/content").GetComponent<TextMeshProUGUI>();

			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

			m_isHide = true;
			InitTextStr();
			// Primed with an unstarted Hide so that the first HideTip has something to pass to
			// StopCoroutine.
			hideTipsIenumerator = Hide();
			gameObject.SetActive (false);
		}

		private bool isInitTextStr = false;
		/// <summary>
		/// Runs once per instance, guarded by isInitTextStr. It reads the localized tables from
		/// UITextCtrl, and ShowTip later indexes each table by the current language.
		/// </summary>
		private void InitTextStr(){
			if (isInitTextStr) {
				return;
			}
			isInitTextStr = true;
			action_list = new List<DictionaryOfGameLanguageAndString> ();
			action_list.Add (UITextCtrl.Instance.pick_str);
			action_list.Add (UITextCtrl.Instance.buy_str);
			action_list.Add (UITextCtrl.Instance.use_str);
			action_list.Add (UITextCtrl.Instance.help_str);
		}
			
		/// <summary>
		/// Shows the tip.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="content">Content.</param>
		/// <param name="type">Type.</param>
		/// <param name="h">H.</param>
		public void ShowTip(string name, string content, TipsType type, Hero h)
		{			
			gameObject.SetActive (true);
			// 更改显示物的拥有者
			owner = h;

			nameText.text = name;
			// Turns each literal backslash-n pair in the stored text into a real line break.
			string new_content = content.Replace("\\n", "\n");
			contentText.text = new_content;

			// Clearing the flag makes any pending Hide coroutine do nothing when its delay ends,
			// so re-showing within half a second keeps the panel up.
			m_isHide = false;

			// The owned label is reset on every show; ShowHad turns it back on when needed.
			had_text.enabled = false;

			// 显示对应序号
			if (owner.PlayerIndex != -1) {
				// The player badge appears only for a hero with a real index (not -1) outside
				// offline single-player. For example, PlayerIndex 1 in a two-player game uses
				// index_sprite_list[1].
				if (GameSettingMgr.singleton.gameType != GameType.OfflineSinglePlayer) {
					indexImage.enabled = true;
					indexImage.SetNativeSize ();
					indexImage.sprite = this.index_sprite_list [owner.PlayerIndex];
				} else {
					indexImage.enabled = false;
				}
			} else {
				indexImage.enabled = false;
			}

			//显示对应好的UI
			transform.localPosition = tarPos;

			//如果有tip_1的话，设置tip_1
			if (tipText_1 != null) {
				// Picks the action word by tip type and current language. For example,
				// TipsType.Buy has value 1 and so reads buy_str.
				tipText_1.text = action_list [(int)type] [GameSettingMgr.singleton.language];
			}

			//如果有tip的话，设置tip
			if (tipsText != null) {
				tipsText.text = UITextCtrl.Instance.press_str [GameSettingMgr.singleton.language];
			}
			if (buttom != null) {
				// The key icon always shows the PickUp binding, taken from the joystick map or the
				// keyboard map depending on how the owning hero is controlled.
				if (owner.isUseJoystick) {
					buttom.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.PickUp));
				} else {
					buttom.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetKeyInfo(InputController.KeyType.PickUp));
				}
			}

			//是否显示compare框
			compare_box.gameObject.SetActive (false);

			if (isNeedResetInfoSize) {
				contentText.rectTransform.sizeDelta = new Vector2 (320, 160);
			}
		}
		/// <summary>
		/// 用于武器和盔甲的装备状况
		/// </summary>
		/// <param name="h">玩家角色</param>
		/// <param name="equip">要比较的装备</param>
		public void ShowCompareBox(Hero h,Equipment equip)
		{
			compare_box.gameObject.SetActive (true);

			// The candidate is given h as owner for the length of the calculation and is released
			// again before the labels are written.
			equip.owner = h;

			// The baseline is whatever h has in the same slot: armor for armor, and the weapon for
			// every other type.
			Equipment equip_true = null;
			if (equip.type == Equipment.EquipType.ARMOR) {
				equip_true = h.Armor;
			} else {
				equip_true = h.Weapon;
			}
			// With nothing equipped in that slot there is no baseline, so the method stops after
			// showing the box and writes none of the labels.
			if (equip_true == null) {
				return;
			}

			// Each stat starts as the candidate's own value. The equipped item is read with the
			// same flags, so both sides are measured alike.
			int hp = equip.getValueForAttrType(Equipment.EquipAttributeType.HP, false, true);
			int atk = equip.getValueForAttrType(Equipment.EquipAttributeType.ATTACK, false, true);
			int def = equip.getValueForAttrType(Equipment.EquipAttributeType.DEFENCE, false, true);
			int critical = equip.getValueForAttrType (Equipment.EquipAttributeType.CRITICAL, false, true);
			int cd = equip.getValueForAttrType (Equipment.EquipAttributeType.ReductionOfCD, false, true);
			float speed = equip.getValueForAttrType (Equipment.EquipAttributeType.Speed, false, true);

			// Weapons also contribute extra attributes, computed against the hero's current weapon
			// and armor.
			if (equip.type == Equipment.EquipType.WEAPON) {
				hp += equip.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.HP, h.Weapon, h.Armor);
				atk += equip.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.ATTACK, h.Weapon, h.Armor);
				def += equip.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.DEFENCE, h.Weapon, h.Armor);
				critical += equip.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.CRITICAL, h.Weapon, h.Armor);
				cd += equip.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.ReductionOfCD, h.Weapon, h.Armor);
				speed += equip.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.Speed, h.Weapon, h.Armor);				
			}

			// Subtracting the equipped item's values leaves the difference. For example, a
			// candidate with 30 attack against an equipped 20 gives atk = 10.
			if (equip_true != null) {
				hp -= equip_true.getValueForAttrType(Equipment.EquipAttributeType.HP, false, true);
				atk -= equip_true.getValueForAttrType(Equipment.EquipAttributeType.ATTACK, false, true);
				def -= equip_true.getValueForAttrType(Equipment.EquipAttributeType.DEFENCE, false, true);
				critical -= equip_true.getValueForAttrType (Equipment.EquipAttributeType.CRITICAL, false, true);
				cd -= equip_true.getValueForAttrType (Equipment.EquipAttributeType.ReductionOfCD, false, true);
				speed -= equip_true.getValueForAttrType (Equipment.EquipAttributeType.Speed, false, true);

				if (equip_true.type == Equipment.EquipType.WEAPON) {
					hp -= equip_true.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.HP, h.Weapon, h.Armor);
					atk -= equip_true.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.ATTACK, h.Weapon, h.Armor);
					def -= equip_true.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.DEFENCE, h.Weapon, h.Armor);
					critical -= equip_true.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.CRITICAL, h.Weapon, h.Armor);
					cd -= equip_true.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.ReductionOfCD, h.Weapon, h.Armor);
					speed -= equip_true.GetWeaponAdditionAttributes (Equipment.EquipAttributeType.Speed, h.Weapon, h.Armor);					
				}
			}

			if (equip.type == Equipment.EquipType.ARMOR) {
				// Armor speed is compared through the hero and the difference is scaled by 10, so
				// a difference of 1 adds 10 to speed.
				speed += (h.GetArmorSpeed (equip) - h.GetArmorSpeed (equip_true)) * 10;
			}

			equip.owner = null;

			if (isNeedResetInfoSize) {
				contentText.rectTransform.sizeDelta = new Vector2 (240, 160);
			}

			// Each difference is shown with an explicit plus sign and green when positive, as-is
			// and red when negative, and as 0 in grey.
			if (hp > 0) {
				hp_text.text = "+" + hp;
				hp_text.color = up_color;
			} else if (hp < 0) {
				hp_text.text = hp.ToString();
				hp_text.color = down_color;
			} else {				
				hp_text.text = 0.ToString ();
				hp_text.color = normal_color;
			}

			if (atk > 0) {
				atk_text.text = "+" + atk;
				atk_text.color = up_color;
			} else if (atk < 0) {
				atk_text.text = atk.ToString();
				atk_text.color = down_color;
			} else {				
				atk_text.text = 0.ToString ();
				atk_text.color = normal_color;
			}

			if (def > 0) {
				def_text.text = "+" + def;
				def_text.color = up_color;
			} else if (def < 0) {
				def_text.text = def.ToString();
				def_text.color = down_color;
			} else {				
				def_text.text = 0.ToString ();
				def_text.color = normal_color;
			}

			if (critical > 0) {
				critical_text.text = "+" + critical + "%";
				critical_text.color = up_color;
			} else if (critical < 0) {
				critical_text.text = critical.ToString() + "%";
				critical_text.color = down_color;
			} else {				
				critical_text.text = "0%";
				critical_text.color = normal_color;
			}

			// A positive cd means more cooldown reduction, so it is shown with a minus sign and
			// counted as an improvement. For example, cd 5 shows -5% in green, and cd -3 shows +3%
			// in red.
			if (cd > 0) {
				cd_text.text = "-" + cd + "%";
				cd_text.color = up_color;
			} else if (cd < 0) {
				cd_text.text = "+" + (-cd).ToString() + "%";
				cd_text.color = down_color;
			} else {				
				cd_text.text = "0%";
				cd_text.color = normal_color;
			}

			// Speed is a float, and the (int) cast truncates toward zero, so 2.7 shows +2.
			if (speed > 0) {
				speed_text.text = "+" + ((int)speed);
				speed_text.color = up_color;
			} else if (speed < 0) {
				speed_text.text = ((int)speed).ToString();
				speed_text.color = down_color;
			} else {				
				speed_text.text = 0.ToString ();
				speed_text.color = normal_color;
			}
		}

		/// <summary>
		/// Only ever turns the owned label on; a false argument leaves it disabled, as ShowTip left
		/// it.
		/// </summary>
		public void ShowHad(bool isHad)
		{
			if (isHad) {
				had_text.enabled = true;
				had_text.text = UITextCtrl.Instance.owned_str[GameSettingMgr.singleton.language];
			}
		}

		IEnumerator hideTipsIenumerator;

		bool m_isHide = true;
		public bool IsHide{
			get{
				return m_isHide;
			}
		}

		/// <summary>提示框随着物件的隐退而隐退</summary>
		public void HideTip(Hero h)
		{
			// Only the hero that owns the panel can hide it, while a panel with no owner can be
			// hidden by any hero.
			if (owner != null && owner != h) {
				return;
			}
			if (!gameObject.activeSelf) {
				return;
			}
			// Stopping the old Hide before starting a fresh one restarts the half-second delay
			// instead of stacking coroutines.
			if (!m_isHide) {
				m_isHide = true;
				owner = null;
				StopCoroutine (hideTipsIenumerator);
				hideTipsIenumerator = Hide ();
				StartCoroutine(hideTipsIenumerator);
			}
		}

		/// <summary>
		/// After 0.5 s the panel is parked at farPos and deactivated, but only if no ShowTip has
		/// cleared m_isHide in the meantime.
		/// </summary>
		IEnumerator Hide()
		{
			yield return new WaitForSeconds(0.5f);
			if (m_isHide) {
				this.transform.localPosition = farPos;
				gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Hides immediately, skipping both the delay and the owner check.
		/// </summary>
		public void HideTipSoon()
		{
			this.transform.localPosition = farPos;
			gameObject.SetActive (false);
		}
	}
}
