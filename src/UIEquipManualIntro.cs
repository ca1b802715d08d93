/*
 * Fills the detail panel for one equipment entry. When the entry is not collected, it shows ???
 * texts and the cover image. When it is collected, it shows the entry's name, effect and manual
 * texts, plus a preview built from the Resources prefab named after the item. Behaviours on the
 * preview are destroyed so it only displays.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Solvenex;

namespace Solvenex
{
    public class UIEquipManualIntro : MonoBehaviour
    {
        TextMeshProUGUI name_text;
        TextMeshProUGUI effect_text;
        TextMeshProUGUI intro_text;

        public Transform icon_transform;
        public Image cover_image;

        public Material material;

        /// <summary>
        /// SetEquip depends on the texts cached here, and they start as ??? until the first
        /// selection.
        /// </summary>
        private void Start()
        {
            name_text = transform.Find("Name").GetComponent<TextMeshProUGUI>();
            intro_text = transform.Find("Intro").GetComponent<TextMeshProUGUI>();
            effect_text = transform.Find("Effect").GetComponent<TextMeshProUGUI>();
            name_text.text = "???";
            intro_text.text = "???";
            effect_text.text = "???";
        }

        public void SetEquip(EquipmentInfo equip, bool isHadKill = false)
        {
            // Only the first child is destroyed, which covers the single preview each call adds.
            if (icon_transform.childCount > 0)
            {
                Destroy(icon_transform.GetChild(0).gameObject);
            }
            if (!isHadKill)
            {
                cover_image.enabled = true;
                name_text.text = "???";
                intro_text.text = "????";
                effect_text.text = "????";
            }
            else
            {
                // The prefab path is the item name itself.
                Object obj = Resources.Load(equip.itemName);
                GameObject equip_unit = (GameObject)Instantiate(obj);
                GameObjectProcessor.ChangeObjectLayer(equip_unit, "UI", "UI", material, 8);
                equip_unit.transform.parent = icon_transform;
                equip_unit.transform.localPosition = new Vector3(0, 0, -6);
                equip_unit.transform.localScale = new Vector3(100, 100, 1);
                cover_image.enabled = false;

                name_text.text = equip.GetItemNameForShow();
                string effectStr = equip.GetIntro();
                // Removes the literal "({0})" placeholder from the effect text.
                effectStr = effectStr.Replace("({0})", string.Empty);
                effect_text.text = effectStr;
                intro_text.text = equip.GetManualIntro();
                // Destroys Photon behaviours on the root, then every MonoBehaviour in the
                // hierarchy, so the preview runs no game logic.
                Photon.MonoBehaviour[] disableComponent = equip_unit.GetComponents<Photon.MonoBehaviour>();
                foreach (Photon.MonoBehaviour componnet in disableComponent)
                {
                    Destroy(componnet);
                }
                MonoBehaviour[] otherComponnenr = equip_unit.GetComponentsInChildren<MonoBehaviour>();
                foreach (MonoBehaviour componnet in otherComponnenr)
                {
                    Destroy(componnet);
                }
            }
        }

    }
}
