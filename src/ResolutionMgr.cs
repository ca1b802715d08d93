/*
 * Keeps one persistent manager that picks window size and full-screen mode at startup and on
 * request. Awake registers the singleton and builds a list of 16:9 window sizes. Start waits a few
 * frames, records the display resolution and its aspect ratio, applies a mode, and on a first game
 * picks a best size. SetResolution treats index 0 as full screen sized from the display's aspect
 * and other indexes as windowed list entries. On macOS a watcher reapplies the chosen size if the
 * display resolution changes within five seconds, and a check enforces at least 640×360.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class ResolutionMgr : MonoBehaviour
    {
        /// <summary>
        /// About 1.7778; full-screen sizes are fitted to this ratio.
        /// </summary>
        public static float targetAspectRatio = 16f / 9;

        List<Vector2> resolution_list;

        /// <summary>
        /// Display resolution read at startup; full-screen sizing and the macOS fit checks use it.
        /// </summary>
        Resolution disPlayResolution;

        /// <summary>
        /// Width over height of that display, left at 0 until measured.
        /// </summary>
        float screenAspect;

        /// <summary>
        /// Size requested in full screen at startup, before the display resolution is read back.
        /// </summary>
        Vector2 ResolutionOf4K = new Vector2(3840, 2160);

        public static ResolutionMgr Instance { get; protected set; }

        /// <summary>
        /// hack Unity, because its fullscreen-window action don't save the screen resolution before fullscreen.
        /// </summary>
        IEnumerator setResolutionAfterResizeCoroutine;

        void Awake()
        {
            if (Instance != null)
            {
                // Destroy(this) removes only this component; its GameObject stays in the scene.
                Destroy(this);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                Init();
            }
        }

        void Start()
        {
            StartCoroutine(StartRoutine());
        }

        /// <summary>
        /// this routine initializes the screen mode and resolution.
        /// but first, this routine has to wait a few frames to ensure the screen is correctly initialized.
        /// </summary>
        IEnumerator StartRoutine()
        {
            // the purpose is to make sure the screen is fully initialized before SetResolution()
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // macOS only records the display. A full-screen start elsewhere requests 3840×2160
            // full screen, reads currentResolution two frames later and then sizes full screen
            // from it through SetResolution(0). A windowed start applies the saved index.
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                disPlayResolution = Screen.currentResolution;
            }
            else if (Screen.fullScreen)
            {
                Screen.SetResolution(
                    (int)ResolutionOf4K.x, (int)ResolutionOf4K.y, true);
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                disPlayResolution = Screen.currentResolution;
                SetResolution(0); // force full-screen.
                yield return new WaitForEndOfFrame();
            }
            else
            {
                SetResolution(GameSettingMgr.singleton.resolution_index);
                disPlayResolution = Screen.currentResolution;
            }

            // The height check avoids dividing by zero; for example, 2560×1440 gives 1.7778.
            if (disPlayResolution.height != 0)
            {
                screenAspect = (float)disPlayResolution.width / disPlayResolution.height;
            }

            ChangeToBestResolution();
        }

        /// <summary>
        /// Index 0 stands for full screen, so its entry is not used as the full-screen size.
        /// Entries run from largest to smallest, so a forward search finds the largest one that
        /// fits.
        /// </summary>
        void Init()
        {
            resolution_list = new List<Vector2>();
            Vector2 temp = new Vector2(1920, 1080);
            resolution_list.Add(temp);
            temp = new Vector2(1920, 1080);
            resolution_list.Add(temp);
            temp = new Vector2(1600, 900);
            resolution_list.Add(temp);
            temp = new Vector2(1280, 720);
            resolution_list.Add(temp);
            temp = new Vector2(960, 540);
            resolution_list.Add(temp);
            temp = new Vector2(640, 360);
            resolution_list.Add(temp);
        }

        public void SetResolution(int index)
        {
            // Runs as a coroutine, so the new size is not in effect when this returns.
            StartCoroutine(SetResolutionTimer(index));
        }

        /// <summary>
        /// if resolution smaller than (640, 360), force set it to (640, 360)
        /// </summary>
        IEnumerator MinResolutionCheck()
        {
            // Waits three frames so that Screen.width and Screen.height reflect the preceding
            // change. It only ever enlarges, and always to windowed 640×360.
            yield return null;
            yield return null;
            yield return null;

            Vector2 resolution = new Vector2(640, 360);

            if (Screen.width < 640 || Screen.height < 360)
            {
                Screen.SetResolution((int)resolution.x, (int)resolution.y, false);
            }
        }

        IEnumerator SetResolutionTimer(int index)
        {
            // Measures the display here if Start has not done so yet.
            if (screenAspect == 0)
            {
                disPlayResolution = Screen.currentResolution;
                if (disPlayResolution.height != 0)
                {
                    screenAspect = (float)disPlayResolution.width / disPlayResolution.height;
                }
            }

            bool isFullScrean = false;
            if (index == 0)
            {
                isFullScrean = true;
            }
            // The mode is set first, and the size two ends of frame later.
            Screen.fullScreen = isFullScrean;

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // True when windowed was requested but the screen still reports full screen after the
            // wait.
            bool fullscreen2windowed = Screen.fullScreen & !isFullScrean;
            Vector2 resolution = new Vector2();
            // Example: a 1920×1200 display (1.6) gives y = round(1920 / 1.7778) = 1080 and x =
            // 1920. A 2560×1080 display gives y = 1080 and x = round(1.7778 × 1080) = 1920. A
            // 3840×2160 display gives 3840×2160, which is then capped to 1920×1080.
            if (index == 0)
            {
                // find resolution for Full Screen mode, base on aspectRatio
                if (screenAspect < targetAspectRatio)
                {
                    resolution.y = Mathf.RoundToInt(((float)disPlayResolution.width) / targetAspectRatio);
                    resolution.x = disPlayResolution.width; // must have one direction matches maxRes
                }
                else
                {
                    resolution.y = disPlayResolution.height; // must have one direction matches maxRes
                    resolution.x = Mathf.RoundToInt(targetAspectRatio * disPlayResolution.height);
                }

                // Each axis is capped separately, at 1920 and 1080.
                if (resolution.x > 1920)
                {
                    resolution.x = 1920;
                }
                if (resolution.y > 1080)
                {
                    resolution.y = 1080;
                }
                Screen.SetResolution((int)resolution.x, (int)resolution.y, true);
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                // An index past the end of the list throws here and in the Windows branch.
                resolution = resolution_list[index];

                // If the entry exceeds the display on either axis, the first entry strictly
                // smaller on both axes is used. If none is, no size is set, and the oversized
                // entry is still passed to the watcher.
                if (resolution.x > disPlayResolution.width || resolution.y > disPlayResolution.height)
                {
                    foreach (Vector2 item in resolution_list)
                    {
                        if ((item.x < disPlayResolution.width) && (item.y < disPlayResolution.height))
                        {
                            resolution = item;// must record this, because we need it in later function: SetResolutionAfterResize()
                            Screen.SetResolution((int)item.x, (int)item.y, false);
                            break;
                        }
                    }
                }
                else
                {
                    Screen.SetResolution((int)resolution.x, (int)resolution.y, false);
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                // Windows applies the entry without a display check and relies on
                // MinResolutionCheck for the lower bound; other platforms with a nonzero index
                // only switch full screen off.
                resolution = resolution_list[index];
                Screen.SetResolution((int)resolution.x, (int)resolution.y, false);

                StartCoroutine(MinResolutionCheck());
            }

            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                SetResolutionAfterResize(fullscreen2windowed, resolution);
            }
        }

        /// <summary>
        /// because Unity's engine bug: If change from fullscreen to windowed mode, forget to switch screen back to the resolution used before fullscreen.
        /// so here hack it back.
        /// </summary>
        /// <param name="fullscreen2windowed"></param>
        void SetResolutionAfterResize(bool fullscreen2windowed, Vector2 resolution)
        {
            // Stopping the previous watcher keeps at most one running; the field holds its
            // IEnumerator so that it can be stopped.
            if (setResolutionAfterResizeCoroutine != null)
            {
                StopCoroutine(setResolutionAfterResizeCoroutine);
            }
            setResolutionAfterResizeCoroutine = SetResolutionAfterResizeTimer(resolution);
            StartCoroutine(setResolutionAfterResizeCoroutine);
        }

        IEnumerator SetResolutionAfterResizeTimer(Vector2 resolution)
        {
            int maxTime = 5;
            float time = Time.time;

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            int lastW = (int)resolution.x; // initial value
            int lastH = (int)resolution.y; // initial value
            // Polls at each end of frame for up to 5 seconds of Time.time. The first time the
            // display resolution differs from the target, the target is reapplied with the current
            // full-screen flag and the watcher ends; if nothing changes in that window, nothing is
            // done.
            while (Time.time - time < maxTime)
            {
                if (lastW != Screen.currentResolution.width || lastH != Screen.currentResolution.height)
                {
                    Screen.SetResolution((int)resolution.x, (int)resolution.y, Screen.fullScreen);
                    StartCoroutine(MinResolutionCheck());
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// changing to best resolution when firstTime played
        /// </summary>
        public void ChangeToBestResolution()
        {
            // Runs only when GameDataPersistance reports a first game; platforms other than macOS
            // and Windows do nothing.
            if (GameDataPersistance.GetIsFirstGame())
            {
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    StartCoroutine(ChangeToBestResolutionTimer());
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    StartCoroutine(FirstTimeSetResolutionDelay());
                }
            }
        }

        /// <summary>
        /// switches to full-screen on the first run, after waiting for the screen to be initialized.
        /// </summary>
        IEnumerator FirstTimeSetResolutionDelay()
        {
            // the purpose is to make sure the screen is fully initialized before SetResolution()
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Six ends of frame plus 0.3 seconds pass before full screen is applied.
            yield return new WaitForSeconds(0.3f);
            SetResolution(0);
        }

        IEnumerator ChangeToBestResolutionTimer()
        {
            // the purpose is to make sure the screen is fully initialized before SetResolution()
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Example: on a 1920×1080 display both 1920×1080 entries fail the strict check, so
            // 1600×900 is set windowed and the watcher guards it.
            foreach (Vector2 item in resolution_list)
            {
                if ((item.x < disPlayResolution.width) && (item.y < disPlayResolution.height))
                {
                    Screen.SetResolution((int)item.x, (int)item.y, false);

                    SetResolutionAfterResize(true, item);
                    break;
                }
            }
        }


    }
}
