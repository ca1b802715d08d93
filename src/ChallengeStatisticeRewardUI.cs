/*
 * Fills one reward row with its localized description and an icon that fits within a 60-unit box.
 * Weapon rewards show an instantiated copy of the reward's prefab, moved to the UI layer and
 * stripped of its scripts. Other rewards place their sprite in the row's Image. Both paths scale
 * the icon so that a side over the limit becomes 60, while the aspect ratio is kept.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class ChallengeStatisticeRewardUI : MonoBehaviour
    {
        private Transform icon_transform;
        private Image icon_image;
        private TextMeshProUGUI intro_text;
        public Material material;
        /// <summary>
        /// The divisions below mix this int with float rect sizes, so they are float divisions.
        /// </summary>
        private int iconMaxSize = 60;

        void Awake()
        {
            intro_text = transform.Find("reward_intro").GetComponent<TextMeshProUGUI>();
            icon_image = transform.Find("icon_image").GetComponent<Image>();
            icon_transform = transform.Find("Icon");
        }

        public void SetInfo(DailyTaskRewardsMgr.RewardInfo reward)
        {
            intro_text.text = reward.description[GameSettingMgr.singleton.language];
            if (reward.rewardType == DailyTaskRewardsMgr.DailyTaskRewardType.Weapon)
            {
                icon_image.enabled = false;
                Rect rect = reward.icon.rect;
                float resizeRatio = 1;
                // Example: a 120 by 90 icon has both sides over 60 and the width is larger, so
                // resizeRatio is 60 / 120 = 0.5 and the prefab gets a scale of 40. Icons within 60
                // keep ratio 1 and a scale of 80.
                if (rect.width > iconMaxSize && rect.height > iconMaxSize)
                {
                    if (rect.width > rect.height)
                    {
                        resizeRatio = iconMaxSize / rect.width;
                    }
                    else
                    {
                        resizeRatio = iconMaxSize / rect.height;
                    }
                }
                else if (rect.width > iconMaxSize)
                {
                    resizeRatio = iconMaxSize / rect.width;
                }
                else if (rect.height > iconMaxSize)
                {
                    resizeRatio = iconMaxSize / rect.height;
                }

                var itemPrefab = Resources.Load(reward.item_name) as GameObject;
                GameObject item_icon = Instantiate(itemPrefab);
                GameObjectProcessor.ChangeObjectLayer(item_icon, "UI", "UI", material, 9);
                item_icon.transform.parent = icon_transform;
                item_icon.transform.localPosition = new Vector3(0f, 0f, -1f);
                item_icon.transform.localScale = new Vector3(resizeRatio * 80f, resizeRatio * 80f, 1f);
                
                // Photon components are removed first, then every remaining MonoBehaviour,
                // including those on the root, because GetComponentsInChildren also returns the
                // object's own components. This leaves the weapon as a still display.
                Photon.MonoBehaviour[] comps = item_icon.GetComponents<Photon.MonoBehaviour>();
                foreach (Photon.MonoBehaviour comp in comps)
                {
                    Destroy(comp);
                }
                MonoBehaviour[] cc = item_icon.GetComponentsInChildren<MonoBehaviour>();
                foreach (MonoBehaviour child_comp in cc)
                {
                    Destroy(child_comp);
                }
            }
            else
            {
                icon_image.enabled = true;
                icon_image.sprite = reward.icon;
                Rect rect = reward.icon.rect;
                if (rect.width > iconMaxSize && rect.height > iconMaxSize)
                {
                    if (rect.width > rect.height)
                    {
                        // Example: a 120 by 90 sprite gets a size of 60 by 45. A 30 by 200 sprite
                        // takes the height-only branch and gets 9 by 60.
                        icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                    }
                    else
                    {
                        icon_image.rectTransform.sizeDelta = new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                    }
                }
                else if (rect.width > iconMaxSize)
                {
                    icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                }
                else if (rect.height > iconMaxSize)
                {
                    icon_image.rectTransform.sizeDelta = new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                }
                else
                {
                    // Sprites within 60 by 60 keep their native size.
                    icon_image.SetNativeSize();
                }
            }
        }
    }
}
