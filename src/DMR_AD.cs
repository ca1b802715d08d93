/*
 * Runs a promotional panel that shows a store page inside the game through Steam's offscreen HTML
 * surface when it can be initialised, and falls back to the system browser when it cannot. Start
 * reads two PlayerPrefs keys to decide whether to show the panel at all, localises the tip text
 * and wires the three buttons. Clicking the ad creates a browser whose ready call result stores
 * the handle, sizes the page and loads it. Each paint callback copies the BGRA pixels into a
 * texture and a sprite on the bg Image. Update and the pointer handlers forward mouse movement,
 * wheel and button events while _browser holds a valid handle.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine.EventSystems;

namespace Solvenex
{
    public class DMR_AD : MonoBehaviour, IScrollHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Pixel size requested for the offscreen page.
        /// </summary>
        private const int BrowserWidth = 1280;
        private const int BrowserHeight = 720;
        /// <summary>
        /// Subtracted from the screen mouse position to get page coordinates. They equal the
        /// margins that center a 1280x720 area on a 1920x1080 screen: (1920-1280)/2 and
        /// (1080-720)/2.
        /// </summary>
        private const int OffSetWidth = 320;
        private const int OffSetHeight = 180;
        private float _lastClickTime = 0f;

        /// <summary>
        /// Invalid means no live browser, and Update and the scroll and press handlers return early
        /// in that state.
        /// </summary>
        private HHTMLBrowser _browser = HHTMLBrowser.Invalid;

        private Button _adBtn;
        private Button _closeBtn;

        private Image _browserImg;
        private Button _closeBrowserBtn;

        private Vector3 _lastPointPos = Vector3.zero;

        private Transform _browserTran;
        private Transform _adTran;

        private TextMeshProUGUI _tipsText;

        private void Start()
        {
            _browserTran = transform.Find("browser");
            _adTran = transform.Find("ad");

            // ShowDMRAD defaults to 1, and CloseDMRADTime counts closes. The panel hides itself
            // when the flag is 0 or the count has reached 3.
            bool isActive = PlayerPrefs.GetInt("ShowDMRAD", 1) == 1 ? true : false;
            int closeTime = PlayerPrefs.GetInt("CloseDMRADTime", 0);
            if(!isActive || closeTime >= 3)
            {
                gameObject.SetActive(false);
                return;
            }

            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            _tipsText = transform.Find("ad/tips_text").GetComponent<TextMeshProUGUI>();

            string txt = string.Empty;

            switch (GameSettingMgr.singleton.language)
            {
                case GameLanguage.SimplifiedChinese:
                    txt = "添加我们的新游戏进愿望单吧!!";
                    break;

                case GameLanguage.Traditional_Chinese:
                    txt = "添加我們的新遊戲進願望單吧!!";
                    break;

                default:
                    txt = "Add our new game to wishlist!!";
                    break;
            }

            _tipsText.text = txt;

            bool isInit = false;
            // The Steam callbacks are registered only when the Steam client is initialised.
            // Otherwise isInit stays false and the ad button opens the page externally.
            if (SteamManager.Initialized)
            {
                isInit = SteamHTMLSurface.Init();
                m_HTML_NeedsPaint = Callback<HTML_NeedsPaint_t>.Create(OnHTML_NeedsPaint);
                OnHTML_BrowserReadyCallResult = CallResult<HTML_BrowserReady_t>.Create(OnHTML_BrowserReady);
            }

            _adBtn = transform.Find("ad/ad_btn").GetComponent<Button>();
            // These handlers capture isInit and closeTime from this call to Start, not from later
            // PlayerPrefs values.
            _adBtn.onClick.AddListener(() =>
            {
                if (!isInit)
                {
                    Application.OpenURL("https://store.steampowered.com/app/1072910/Drill_Man_Rumble/");
                    return;
                }

                // Any existing browser is released first, so at most one is alive at a time.
                RemoveBrowser();
                _browserTran.gameObject.SetActive(true);
                _adTran.gameObject.SetActive(false);

                // CreateBrowser is asynchronous. Binding the returned handle to the call result is
                // what delivers OnHTML_BrowserReady.
                SteamAPICall_t handle = SteamHTMLSurface.CreateBrowser("Drill Man Rumble", null);
                OnHTML_BrowserReadyCallResult.Set(handle, null);
            });

            _closeBtn = transform.Find("ad/close_btn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(() => {
                PlayerPrefs.SetInt("ShowDMRAD", 0);
                // Both close buttons store the count read at Start plus one and clear ShowDMRAD,
                // so the panel stays hidden on later launches.
                PlayerPrefs.SetInt("CloseDMRADTime", closeTime + 1);
                PlayerPrefs.Save();
                gameObject.SetActive(false);
            });

            _browserTran.gameObject.SetActive(false);
            _browserImg = transform.Find("browser/bg").GetComponent<Image>();
            _closeBrowserBtn = transform.Find("browser/close_btn").GetComponent<Button>();
            _closeBrowserBtn.onClick.AddListener(() => {
                PlayerPrefs.SetInt("ShowDMRAD", 0);
                PlayerPrefs.SetInt("CloseDMRADTime", closeTime + 1);
                PlayerPrefs.Save();
                _browserTran.gameObject.SetActive(false);
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Releases the current browser and resets the handle. It does nothing when no browser
        /// exists.
        /// </summary>
        private void RemoveBrowser()
        {
            if (_browser != HHTMLBrowser.Invalid)
            {
                print("SteamHTMLSurface.RemoveBrowser(" + _browser + ")");
                SteamHTMLSurface.RemoveBrowser(_browser);
                _browser = HHTMLBrowser.Invalid;
            }
        }

        /// <summary>
        /// Created on the first paint with that paint's dimensions and reused after that.
        /// </summary>
        private Texture2D m_Texture;
        private Sprite m_Sprite;

        //回调函数
        private CallResult<HTML_BrowserReady_t> OnHTML_BrowserReadyCallResult;
        private Callback<HTML_NeedsPaint_t> m_HTML_NeedsPaint;

        private void OnHTML_BrowserReady(HTML_BrowserReady_t pCallback, bool bIOFailure)
        {
            Debug.Log("[" + (int)HTML_BrowserReady_t.k_iCallback + " - HTML_BrowserReady] - " + pCallback.unBrowserHandle);

            // The handle is stored before sizing and loading, which also enables input forwarding
            // in Update and the handlers.
            _browser = pCallback.unBrowserHandle;
            SteamHTMLSurface.SetSize(_browser, BrowserWidth, BrowserHeight);
            SteamHTMLSurface.LoadURL(pCallback.unBrowserHandle, "https://store.steampowered.com/app/1072910/Drill_Man_Rumble/", null);
        }

        private void OnHTML_NeedsPaint(HTML_NeedsPaint_t pCallback)
        {
            if(m_Texture == null)
            {
                m_Texture = new Texture2D((int)pCallback.unWide, (int)pCallback.unTall, TextureFormat.BGRA32, false, true);

            }

            // BGRA uses 4 bytes per pixel, so a 1280x720 paint is 3,686,400 bytes.
            int bytes = (int)(pCallback.unWide * pCallback.unTall) * 4;
            byte[] dst = new byte[bytes];
            // The pixels are copied from the native buffer into a managed array, then uploaded to
            // the GPU by Apply.
            Marshal.Copy(pCallback.pBGRA, dst, 0, bytes);
            m_Texture.LoadRawTextureData(dst);
            m_Texture.Apply();
            // The sprite from the previous paint is destroyed so that a new one per frame does not
            // pile up.
            if (m_Sprite != null)
            {
                Destroy(m_Sprite);
            }
            m_Sprite = Sprite.Create(m_Texture, new Rect(0, 0, pCallback.unWide, -(long)pCallback.unTall), new Vector2(0, 0));
            _browserImg.sprite = m_Sprite;
        }

        private void Update()
        {
            if (_browser == HHTMLBrowser.Invalid)
                return;

            if(_lastPointPos != Input.mousePosition)
            {
                _lastPointPos = Input.mousePosition;

                int mousePosx = (int)_lastPointPos.x - OffSetWidth;
                // The y value is flipped because Unity's mouse origin is bottom-left while the
                // page's is top-left. On a 1080-high screen, (960,540) maps to (640,360), the
                // middle of the page.
                int mousePosy = Screen.height - (int)_lastPointPos.y - OffSetHeight;
                SteamHTMLSurface.MouseMove(_browser, mousePosx, mousePosy);
            }
        }
        #region event
        void IScrollHandler.OnScroll(PointerEventData eventData)
        {
            if (_browser == HHTMLBrowser.Invalid)
                return;
            // Wheel notches are scaled by 100, so one notch of 1.0 sends 100.
            SteamHTMLSurface.MouseWheel(_browser, (int)(eventData.scrollDelta.y * 100f));
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Two clicks less than 0.15 seconds apart are forwarded as a double click.
            if (Time.realtimeSinceStartup - _lastClickTime < 0.15)
            {
                SteamHTMLSurface.MouseDoubleClick(_browser, (EHTMLMouseButton)eventData.button);
            }
            _lastClickTime = Time.realtimeSinceStartup;
        }


        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (_browser == HHTMLBrowser.Invalid)
                return;
            // The Unity button enum is cast to the Steam enum by numeric value.
            SteamHTMLSurface.MouseUp(_browser, (EHTMLMouseButton)eventData.button);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (_browser == HHTMLBrowser.Invalid)
                return;
            SteamHTMLSurface.MouseDown(_browser, (EHTMLMouseButton)eventData.button);
        }
        #endregion
    }
}
