using System;
using System.Linq;
using Solvenex;
using TMPro;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Commands the online jobs need: "type TEXT" types into the input field that has the focus
    /// (room names, phrases), "show PATH" prints the texts under an object (tips, lists; TextMeshPro and UI texts), since
    /// the game turns its own log off, "drop" has the server drop this client's connection, and "heroes" prints
    /// the run's heroes as this start sees them.
    /// </summary>
    static class OnlineCommands
    {
        public static void Type(string text)
        {
            foreach (TMP_InputField field in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
                if (field.isFocused)
                {
                    field.text = text;
                    return;
                }
            Console.WriteLine("[start] no input field has the focus");
        }

        /// <summary>The connection is lost: the server drops this client, which did not ask for it, so
        /// the game's own handling of a lost connection runs.</summary>
        public static void Drop()
        {
            PhotonNetwork.DropConnection();
        }

        public static void Show(string path)
        {
            GameObject target = GameObject.Find(path);
            if (target == null)
            {
                Console.WriteLine("[start] no object at " + path);
                return;
            }
            foreach (UnityEngine.UI.MaskableGraphic text in target.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>(true))
            {
                string shown = (text as TMP_Text)?.text ?? (text as UnityEngine.UI.Text)?.text;
                if (!string.IsNullOrEmpty(shown))
                    Console.WriteLine("[show] " + Path(text.transform) + (text.gameObject.activeInHierarchy ? "" : " (hidden)") + ": " + shown);
            }
            foreach (TMP_InputField field in target.GetComponentsInChildren<TMP_InputField>(true))
                Console.WriteLine("[show] " + Path(field.transform) + (field.isFocused ? " (typing)" : "") + ": " + field.text);
            foreach (UnityEngine.UI.Dropdown list in target.GetComponentsInChildren<UnityEngine.UI.Dropdown>(true))
                for (int i = 0; i < list.options.Count; i++)
                    Console.WriteLine("[show] " + Path(list.transform) + (i == list.value ? " [selected] " : " ") + i + ": " + list.options[i].text);
        }

        /// <summary>The heroes of the run as this start has them: its own or another's, where, their life, and a blow
        /// being struck or a hero down.</summary>
        public static void Heroes()
        {
            foreach (Hero hero in UnityEngine.Object.FindObjectsOfType<Hero>().OrderBy(h => h.name))
                Console.WriteLine("[hero] " + hero.name + (hero.IsOwner ? " (own)" : " (other's)") + " at " + hero.transform.position + " hp " + hero.propertiesInspector.CurrentHp
                    + (hero.GetComponent<HeroAnim>().isCommonAttack() ? " striking" : "") + (hero.IsAlive ? "" : " down"));
        }

        internal static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
