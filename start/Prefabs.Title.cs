using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>The title screen's prefabs.</summary>
    public static partial class Prefabs
    {
        /// <summary>The wishlist banner the title screen shows under its tips: the banner with its
        /// text, its button and its close button, and the store page's surface with its own close button.</summary>
        public static GameObject WishlistBanner()
        {
            GameObject root = Obj("DMR_AD", null, typeof(RectTransform));
            Transform ad = Obj("ad", root.transform, typeof(RectTransform)).transform;
            Obj("tips_text", ad, typeof(TextMeshProUGUI));
            Obj("ad_btn", ad, typeof(Image), typeof(Button));
            Obj("close_btn", ad, typeof(Image), typeof(Button));
            Transform browser = Obj("browser", root.transform, typeof(RectTransform)).transform;
            Obj("bg", browser, typeof(Image));
            Obj("close_btn", browser, typeof(Image), typeof(Button));
            root.AddComponent<DMR_AD>();
            return root;
        }
    }
}
