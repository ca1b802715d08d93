/*
 * Shows one skill slot. SetSkillIcon shows the sprite, or hides the icon when it is null, and both
 * paths empty the cooldown cover. SetSkillCD sets the cover's fill fraction directly.
 */
using UnityEngine;

public class GameUISkill : MonoBehaviour {

	UnityEngine.UI.Image icon;
	UnityEngine.UI.Image cover;

	// Use this for initialization
	void Start () {
		icon = this.transform.Find("skill_icon").GetComponent<UnityEngine.UI.Image>();
		cover = this.transform.Find("skill_cover").GetComponent<UnityEngine.UI.Image>();
	}

	public void SetSkillIcon(Sprite s) {
		if (null != s) {
			this.icon.gameObject.SetActive(true);
			this.icon.sprite = s;
			cover.fillAmount = 0f;
		}else{
			this.icon.gameObject.SetActive(false);
			cover.fillAmount = 0f;
		}
	}

	public void SetSkillCD(float deg) {
		cover.fillAmount = deg;
	}
}
