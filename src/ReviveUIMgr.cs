/*
 * Keeps one revive overlay per hero, keyed by the hero's name, creating each one from the
 * UI/Game/ReviveUI resource under this object. It also works out each overlay's drawing order from
 * where the other downed heroes stand.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class ReviveUIMgr : MonoBehaviour
    {
        /// <summary>
        /// Created in Start, so the other methods need Start to have run first.
        /// </summary>
        Dictionary<string, ReviveUI> reviveUI_list;

        void Start()
        {
            reviveUI_list = new Dictionary<string, ReviveUI>();
        }

        /// <summary>
        /// A hero whose name is already registered gets no overlay of its own.
        /// </summary>
        public void AddReviveUI(Hero hero)
        {
            string name = hero.name;
            if (reviveUI_list.ContainsKey(name))
            {
                return;
            }

            GameObject go = (GameObject)Resources.Load("UI/Game/ReviveUI");


            GameObject ui_go = GameObject.Instantiate(go);


            ui_go.transform.SetParent(transform);
            ui_go.transform.localScale = Vector3.one;
            ReviveUI ui = ui_go.GetComponent<ReviveUI>();
            ui.SetBeSaver(hero);
            reviveUI_list.Add(name, ui);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that AddReviveUI never registered.
        /// </summary>
        public ReviveUI GetReviveUI(string hero_name)
        {
            return reviveUI_list[hero_name];
        }

        /// <summary>
        /// Starts at 3 and subtracts one for every other hero that is not alive and stands lower
        /// than this one. For example, with two downed heroes below it the result is 1, which
        /// places its overlay before theirs in sibling order.
        /// </summary>
        public int GetChildIndex(Hero hero)
        {
            int s = 3;
            DDSystem ddsystem = GameObject.Find("system").GetComponent<DDSystem>();

            foreach (Hero h in ddsystem.heros)
            {
                if (h != hero)
                {
                    if (!h.IsAlive)
                    {
                        if (hero.transform.localPosition.y > h.transform.localPosition.y)
                        {
                            s--;
                        }
                    }
                }
            }

            return s;
        }


        /// <summary>
        /// Ends every overlay through ReviveSucceed, which also deactivates it.
        /// </summary>
        public void HideAll()
        {

            foreach (var v in reviveUI_list.Values)
            {
                v.ReviveSucceed();
            }


        }


    }
}
