/*
 * Shows one cell of the creature list: its index label, its name, and either a sprite icon or a
 * frozen copy of the creature's prefab. UIMonsterManual fills a cell with the public SetMonster
 * and sets broadcast_obj to itself. A click sends the cell's list index back as an ItemBeSelected
 * message, and a wheel scroll sends the delta as OnMouseScroll. Until the entry has at least one
 * kill, only a cover image and "???" are shown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Solvenex
{
	public class UIMonsteManualUnit : MonoBehaviour,IScrollHandler
	{
		public Transform icon_transform;
		public int iconMaxSize = 60;
		/// <summary>
		/// Found by child name in Start or on the first SetMonster, whichever runs first.
		/// </summary>
		TextMeshProUGUI name_text;
		TextMeshProUGUI num_text;
		public Image cover_image;
		public Image icon_image;
		public Material material;
		public Material special_material;
		
		[System.NonSerialized]
		public GameObject broadcast_obj;
		/// <summary>
		/// The list index this cell currently shows; it starts as the sibling index and is replaced
		/// on every fill.
		/// </summary>
		protected int real_index;

		[System.NonSerialized]
		public UIMonsterManual.MonsterInfo cur_monster;
		
		void Start()
		{
			real_index = transform.GetSiblingIndex();
			name_text = transform.Find("name_text").GetComponent<TextMeshProUGUI>();
			num_text = transform.Find("num_text").GetComponent<TextMeshProUGUI>();
		}
		
		void SetMonster(UIMonsterManual.MonsterInfo monster_info, int killNum)
		{
			// Clears the model from the previous fill. Unity defers Destroy to the end of the
			// frame, so childCount stays the same and indexing by i reaches every child.
			for(int i = 0; i < icon_transform.childCount; i++)
			{
				Destroy(icon_transform.GetChild(i).gameObject);
			}
			
			cur_monster = monster_info;
			if(monster_info == null || killNum == 0)
			{
				cover_image.enabled = true;
				icon_image.enabled = false;
				name_text.text = "???";
			}
			else
			{
				// Here the entry counts as known, so its name is shown in the current game
				// language.
				name_text.text = monster_info.name[GameSettingMgr.singleton.language];
				// Entries without an icon name get a live copy of their prefab, made static for
				// display.
				if(!monster_info.IsHadIcon())
				{
					GameObject monster_prefab = Resources.Load(monster_info.preafab_name) as GameObject;
					if(monster_prefab == null) Debug.LogError(monster_info.preafab_name);
					GameObject monster_obj = GameObject.Instantiate(monster_prefab);
					
					GameObjectProcessor.ChangeObjectLayerAddUp(monster_obj, "UI", "UI", material, 9);
					
					monster_obj.transform.parent = icon_transform;
					// The model sits at the entry's own offset, with z fixed at -6, and is scaled
					// by scaleInUnit on x and y only.
					monster_obj.transform.localPosition = new Vector3(monster_info.offset_pos.x, monster_info.offset_pos.y, -6);
					monster_obj.transform.localScale = new Vector3(monster_info.scaleInUnit, monster_info.scaleInUnit, 1);
					Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 0));
					monster_obj.transform.localRotation = rotation;
					cover_image.enabled = false;
					icon_image.enabled = false;

					Transform shadow_obj = monster_obj.transform.Find("shadow");
					if(shadow_obj != null) shadow_obj.gameObject.SetActive(false);

					PhotonAnimatorView pav = monster_obj.GetComponent<PhotonAnimatorView>();
					Destroy(pav);

					// Only components on the root object are removed here; child scripts stay. The
					// ClipSpriteWithSign added below comes after this array is taken, so the loop
					// does not remove it.
					MonoBehaviour[] scripts = monster_obj.GetComponents<MonoBehaviour>();
					foreach(MonoBehaviour script in scripts)
					{
						Destroy(script);
					}
					
					Light[] lights = monster_obj.GetComponentsInChildren<Light>();
					foreach(Light light in lights)
					{
						Destroy(light);
					}

					// Models whose name contains "moleShark" get a clipping component wired to
					// their groundCov and body parts and the UI camera, then a second layer pass
					// with special_material.
					if(monster_obj.name.Contains("moleShark"))
					{
						monster_obj.AddComponent<ClipSpriteWithSign>();
						monster_obj.GetComponent<ClipSpriteWithSign>().hide_sign = monster_obj.transform.Find("noumenon/groundCov");
						monster_obj.GetComponent<ClipSpriteWithSign>().hide_transform = monster_obj.transform.Find("noumenon/body");

						UIMgr ui_mgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
						monster_obj.GetComponent<ClipSpriteWithSign>().SetSpecialCamera(ui_mgr.uiCamera);
						GameObjectProcessor.ChangeObjectLayerAddUp(monster_obj, "UI", "UI", special_material, 9);
					}
					
					Animator anim = monster_obj.GetComponent<Animator>();
					// A speed of 0 freezes the Animator, so the cell shows a still pose.
					anim.speed = 0;
				}
				else
				{
					icon_image.enabled = true;
					icon_image.sprite = monster_info.icon;
					Rect rect2d = monster_info.icon.rect;
					// The sprite is fitted into an iconMaxSize square with its aspect kept. With
					// the default 60, a 120x80 sprite gets (60, 40) and a 50x90 sprite gets about
					// (33.3, 60). Sprites no larger than 60 on either side keep their native size.
					if(rect2d.width > iconMaxSize && rect2d.height > iconMaxSize)
					{
						if(rect2d.width > rect2d.height)
						{
							icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize,
							                                                 rect2d.height * iconMaxSize / rect2d.width);
						}
						else
						{
							icon_image.rectTransform.sizeDelta = new Vector2(rect2d.width * iconMaxSize / rect2d.height,
							                                                 iconMaxSize);
						}
					}
					else if(rect2d.width > iconMaxSize)
					{
						icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize,
						                                                 rect2d.height * iconMaxSize / rect2d.width);
					}
					else if(rect2d.height > iconMaxSize)
					{
						icon_image.rectTransform.sizeDelta = new Vector2(rect2d.width * iconMaxSize / rect2d.height,
						                                                 iconMaxSize);
					}
					else
					{
						icon_image.SetNativeSize();
					}
					cover_image.enabled = false;
				}
			}
		}
		
		public void SetMonster(UIMonsterManual.MonsterInfo monster_info, int child_index, int killNum)
		{
			// The cached lookups are repeated because this can be called before Start has run on
			// the cell.
			if(name_text == null)
				name_text = transform.Find("name_text").GetComponent<TextMeshProUGUI>();

			if(num_text == null)
				num_text = transform.Find("num_text").GetComponent<TextMeshProUGUI>();

			// Stores the list index rather than the pooled sibling index, so clicks report the
			// right entry after the cell wraps.
			real_index = child_index;
			
			num_text.text = monster_info.indexStr;
			SetMonster(monster_info, killNum);
		}

		/// <summary>
		/// Refills the cell with the entry it already holds and a new kill count; the index label
		/// is left as it is.
		/// </summary>
		public void ResetMonster(int killNum = 0)
		{
			SetMonster(cur_monster, killNum);
		}
		
		public void IsShowMonster(bool isShow)
		{
			icon_transform.gameObject.SetActive(isShow);
		}
		
		public void MouseClick()
		{
			// BroadcastMessage also reaches the children of broadcast_obj. UIMonsterManual handles
			// it in ItemBeSelected.
			broadcast_obj.BroadcastMessage("ItemBeSelected", real_index, SendMessageOptions.DontRequireReceiver);
		}
		
		public void OnScroll(PointerEventData eventData)
		{
			broadcast_obj.SendMessage("OnMouseScroll", eventData.scrollDelta, SendMessageOptions.DontRequireReceiver);
		}
	}
}
