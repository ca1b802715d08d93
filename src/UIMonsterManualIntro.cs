/*
 * Shows the detail panel for the selected creature. SetMonster replaces the previous model with a
 * fresh copy of the prefab, scaled by scaleInIntro and animating its idle clip, and fills the
 * localized name, intro text and a kill or encounter line. A kill count of zero shows the cover
 * image and "???" instead. Models whose name contains "moleShark" also get a clipping component,
 * and a coroutine holds them off-screen until the end of the frame.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;


namespace Solvenex
{
	public class UIMonsterManualIntro : MonoBehaviour 
	{
		public TextMeshProUGUI name_text;
		public TextMeshProUGUI intro_text;
		public TextMeshProUGUI statistics_text;
		
		public Transform icon_transform;
		public Image cover_image;
		public Material material;
		public Material special_material;
		
		void Start ()
		{
			// Start looks the text fields up again by child name, replacing any inspector
			// assignment, and resets them to "???".
			name_text = transform.Find("Name").GetComponent<TextMeshProUGUI>();
			intro_text = transform.Find("Intro").GetComponent<TextMeshProUGUI>();
			statistics_text = transform.Find("Statistics").GetComponent<TextMeshProUGUI>();

			name_text.text = "???";
			intro_text.text = "???";
			statistics_text.text = "???";
		}
		
		public void SetMonster(UIMonsterManual.MonsterInfo monster_info, int killNum = 0)
		{
			// Only the first child is destroyed, as the panel holds one model at a time.
			if(icon_transform.childCount > 0)
				Destroy(icon_transform.GetChild(0).gameObject);
			
			if(killNum == 0)
			{
				cover_image.enabled = true;
				
				name_text.text = "???";
				intro_text.text = "???";
				if(statistics_text != null)
				{
					statistics_text.text = "???";
				}
			}
			else
			{
				GameObject monster_prefab = Resources.Load(monster_info.preafab_name) as GameObject;
				GameObject monster_obj = GameObject.Instantiate(monster_prefab);
				
				GameObjectProcessor.ChangeObjectLayerAddUp(monster_obj, "UI", "UI", material, 9);
				
				monster_obj.transform.parent = icon_transform;
				monster_obj.transform.localPosition = new Vector3(0, 0, -6) + monster_info.intro_offset_pos;
				Animator anim = monster_obj.GetComponent<Animator>();
				// UnscaledTime keeps the idle animation running when Time.timeScale is 0.
				anim.updateMode = AnimatorUpdateMode.UnscaledTime;
				anim.Play("idle", 0);
				monster_obj.transform.localScale = new Vector3(monster_info.scaleInIntro, monster_info.scaleInIntro, 1);
				Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				monster_obj.transform.localRotation = rotation;
				cover_image.enabled = false;
				
				if(monster_info.name != null && monster_info.name.Count > 0)
				{
					name_text.text = monster_info.name[GameSettingMgr.singleton.language];
				}
				if(monster_info.intro != null && monster_info.intro.Count > 0)
				{
					// The stored intro text uses the two characters backslash and n for line
					// breaks; they become real newlines here.
					intro_text.text = monster_info.intro[GameSettingMgr.singleton.language].Replace("\\n", "\n");
				}

				// Models that have neither an Npc nor a SceneItem component get the kill-count
				// text. The others get the encounter text, which is given the same number.
				if(monster_obj.GetComponent<Npc>() == null && monster_obj.GetComponent<SceneItem>() == null)
				{
					if(statistics_text != null)
					{
						string killNum_str = string.Format(UITextCtrl.Instance.kill_str[GameSettingMgr.singleton.language], killNum);
						statistics_text.text = killNum_str;
					}
				}
				else
				{
					if(statistics_text != null)
					{
						statistics_text.text = string.Format(UITextCtrl.Instance.meet_str[GameSettingMgr.singleton.language], killNum);
					}
				}
				
				PhotonAnimatorView pav = monster_obj.GetComponent<PhotonAnimatorView>();
				Destroy(pav);
				
				// Removes every script on the model and its children so it acts as a display only.
				// Animator is not a MonoBehaviour, so the idle animation keeps playing.
				MonoBehaviour[] scripts = monster_obj.GetComponentsInChildren<MonoBehaviour>();
				foreach(MonoBehaviour script in scripts)
				{
					Destroy(script);
				}

				if(monster_obj.name.Contains("moleShark"))
				{
					monster_obj.AddComponent<ClipSpriteWithSign>();
					monster_obj.GetComponent<ClipSpriteWithSign>().hide_sign = monster_obj.transform.Find("noumenon/groundCov");
					monster_obj.GetComponent<ClipSpriteWithSign>().hide_transform = monster_obj.transform.Find("noumenon/body");

					UIMgr ui_mgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
					monster_obj.GetComponent<ClipSpriteWithSign>().SetSpecialCamera(ui_mgr.uiCamera);
					GameObjectProcessor.ChangeObjectLayerAddUp(monster_obj, "UI", "UI", special_material, 9);

					StartCoroutine(DelaySetMoleShark(monster_obj, monster_info));
				}
			}
		}

		IEnumerator DelaySetMoleShark(GameObject monster_obj, UIMonsterManual.MonsterInfo monster_info)
		{
			// The model waits far off-screen until the end of the frame. It is then put back at
			// the same position SetMonster gave it.
			monster_obj.transform.localPosition = new Vector3(10000f, 10000f, -6);
			yield return new WaitForEndOfFrame();
			monster_obj.transform.localPosition = new Vector3(0, 0, -6) + monster_info.intro_offset_pos;
		}
	}
}
