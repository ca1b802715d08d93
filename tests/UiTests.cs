/*
 * Builds the wishlist banner for the resource path the main menu loads, starts the game from its
 * first scene, waits until the banner appears and clicks its close button through the start's
 * click command. The test passes when the banner is hidden and its two PlayerPrefs counters show
 * the close.
 */
using System;
using System.IO;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The UI stand-ins under the game's own menus: a click on a real button runs the game's handler.</summary>
    public class UiTests
    {
        /// <summary>The wishlist banner the main menu loads, as its prefab holds it.</summary>
        private static GameObject WishlistBanner()
        {
            var root = new GameObject("DMR_AD", typeof(RectTransform));
            var ad = new GameObject("ad", typeof(RectTransform));
            ad.transform.SetParent(root.transform, false);
            new GameObject("tips_text", typeof(TMPro.TextMeshProUGUI)).transform.SetParent(ad.transform, false);
            new GameObject("ad_btn", typeof(Image), typeof(Button)).transform.SetParent(ad.transform, false);
            new GameObject("close_btn", typeof(Image), typeof(Button)).transform.SetParent(ad.transform, false);
            var browser = new GameObject("browser", typeof(RectTransform));
            browser.transform.SetParent(root.transform, false);
            new GameObject("bg", typeof(Image)).transform.SetParent(browser.transform, false);
            new GameObject("close_btn", typeof(Image), typeof(Button)).transform.SetParent(browser.transform, false);
            root.AddComponent<DMR_AD>();
            return root;
        }

        /// <summary>
        /// Builds the slash path the click command takes, root first; close_btn under ad under
        /// DMR_AD gives "DMR_AD/ad/close_btn".
        /// </summary>
        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        [Fact]
        public void ClosingTheWishlistBannerHidesItAndCountsTheClose()
        {
            // A new data folder means PlayerPrefs start without the banner's keys, which the
            // default-based asserts below rely on.
            string dir = Path.Combine(Path.GetTempPath(), "ui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Start.Scenes.Register();
            // The game's load of this path now gets the hierarchy built above.
            Resources.Register("UI/DMR/DMR_AD", WishlistBanner);
            SceneManager.LoadScene(Start.Scenes.First);

            DMR_AD banner = null;
            // The banner comes only after the loading screen, so frames run until it exists, at
            // most 3000.
            for (int i = 0; i < 3000 && banner == null; i++)
            {
                Engine.Step();
                banner = Object.FindObjectOfType<DMR_AD>();
            }
            Assert.NotNull(banner);
            // One more frame lets the new banner settle before its active state is read.
            Engine.Step();
            Assert.True(banner.gameObject.activeInHierarchy);

            Start.Program.Run("click " + PathOf(banner.transform) + "/ad/close_btn");

            Assert.False(banner.gameObject.activeSelf);
            // The defaults (1 and 0) are what a missing key returns, so these values can only come
            // from the close handler writing them.
            Assert.Equal(0, PlayerPrefs.GetInt("ShowDMRAD", 1));
            Assert.Equal(1, PlayerPrefs.GetInt("CloseDMRADTime", 0));
        }
    }
}
