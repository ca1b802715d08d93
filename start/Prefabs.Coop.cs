using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The local co-op and arena screens of the main-menu root: the seats players join and the
    /// Start / Back entries.
    /// </summary>
    public static partial class Prefabs
    {
        /// <summary>The co-op screen's children: Start and Back (the label is the parent of its
        /// highlight) and four seats, each with the look of its player.</summary>
        static void LocalCoop(LocalCoopUI coop)
        {
            Transform t = coop.transform;
            Transform menu = Obj("menu_list", t).transform;
            coop.menu_list = new List<GameObject>();
            foreach (string entry in new[] { "start", "back" })
                coop.menu_list.Add(Obj("select", Text(entry, menu).transform));
            coop.player_list = new List<UI_ShowJoinedPlayer>();
            for (int i = 0; i < 4; i++)
            {
                UI_ShowJoinedPlayer seat = Obj("player_" + i, t, typeof(UI_ShowJoinedPlayer)).GetComponent<UI_ShowJoinedPlayer>();
                seat.player_obj = Obj("player", seat.transform);
                seat.player_appearance = Look(seat.player_obj.transform);
                seat.nick_name_text = Text("nick_name", seat.transform);
                seat.controller_tips = Obj("controller_tips", seat.transform);
                seat.change_face_tips = Obj("change_face_tips", seat.transform);
                seat.selected_obj = Obj("selected", seat.transform);
                seat.join_tips = Obj("join_tips", seat.transform);
                coop.player_list.Add(seat);
            }
        }

        /// <summary>A figure drawn from a seed: the body parts HumanAppearance finds by path.</summary>
        static HumanAppearance Look(Transform parent)
        {
            GameObject figure = Obj("appearance", parent);
            Transform noumenon = Obj("noumenon", figure.transform).transform;
            Transform body = Obj("body", noumenon, typeof(SpriteRenderer)).transform;
            Transform head = Obj("head", body, typeof(SpriteRenderer)).transform;
            foreach (string part in new[] { "eyes", "faceFeature", "hair", "helmet" })
                Obj(part, head, typeof(SpriteRenderer));
            Obj("shoulderArmor", body, typeof(SpriteRenderer));
            Obj("clothes", body, typeof(SpriteRenderer));
            Obj("Lweapon", Obj("Lhand", noumenon, typeof(SpriteRenderer)).transform, typeof(SpriteRenderer));
            Obj("Rweapon", Obj("Rhand", noumenon, typeof(SpriteRenderer)).transform, typeof(SpriteRenderer));
            Obj("Lfoot", noumenon, typeof(SpriteRenderer));
            Obj("Rfoot", noumenon, typeof(SpriteRenderer));
            return figure.AddComponent<HumanAppearance>();
        }
    }
}
