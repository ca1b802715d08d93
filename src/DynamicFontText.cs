/*
 * Keeps Chinese and Japanese glyphs loaded in dynamic fonts and refreshes text after a font
 * texture rebuild. Start subscribes to language-change notifications and Font.textureRebuilt, and
 * OnDestroy removes both. When any font texture is rebuilt under Chinese or Japanese, the
 * character list in Resources "UI/chinese" is requested again and the font is marked dirty.
 * LateUpdate then forces a mesh update on every TextMeshProUGUI under UIMgr whose font equals it.
 * A language change fills the Chinese base font and forces a canvas update three frames later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Solvenex
{
    public class DynamicFontText : MonoBehaviour, Observer
    {

        bool isDirty = false;
        Font dirtyFont = null;
        /// <summary>
        /// Static, so the character list is loaded once and shared by all instances.
        /// </summary>
        private static string chineseTxt = null;

        public Font baseFont_SourceHanSansCN_Blod;
        public Font baseFont_PatuaOne_Regular;
        public Font baseFont_Akrobat_Bold;

        void Start()
        {

            GameLanguageChangeSub.GetInstance().addObserver(this);
            Font.textureRebuilt += OnFontTextureRebuilt;
        }

        /// <summary>
        /// Runs for every font rebuild. Only Chinese and Japanese clear the character info and
        /// request the full character list again; other languages do nothing.
        /// </summary>
        void OnFontTextureRebuilt(Font changedFont)
        {
            

            switch (GameSettingMgr.singleton.language)
            {
                case GameLanguage.SimplifiedChinese:
                case GameLanguage.Japanese:
                    changedFont.characterInfo = null;
                    if (chineseTxt == null)
                    {
                        TextAsset txt = Resources.Load("UI/chinese") as TextAsset;
                        chineseTxt = txt.ToString();
                    }
                    changedFont.RequestCharactersInTexture(chineseTxt);
                    isDirty = true;
                    dirtyFont = changedFont;
                    break;
            }
        }

        void LateUpdate()
        {

            // Update is too early
            if (isDirty)
            {
                // The flag is consumed before the UIMgr check, so without a UIMgr the pending
                // refresh is dropped.
                isDirty = false;
                if (UIMgr.Instance == null)
                {
                    return;
                }
                TextMeshProUGUI[] list = UIMgr.Instance.transform.GetComponentsInChildren<TextMeshProUGUI>();
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].font == dirtyFont)
                    {
                        list[i].ForceMeshUpdate();
                    }
                }
                dirtyFont = null;
            }
        }

        /// <summary>
        /// Loads the character list if needed and requests it in the Chinese base font only.
        /// </summary>
        void FixBreakenWordChinese()
        {
            if (chineseTxt == null)
            {
                TextAsset txt = Resources.Load("UI/chinese") as TextAsset;
                chineseTxt = txt.ToString();
            }
            baseFont_SourceHanSansCN_Blod.RequestCharactersInTexture(chineseTxt);

        }

        void FixBreakenWordEnglish()
        {
        }
        void FixBreakenWordRussian()
        {
        }

        /// <summary>
        /// Only GameLanguageChange notifications are handled.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.GameLanguageChange:
                    ChangeLanguage();
                    break;
            }
        }

        /// <summary>
        /// Skipped entirely in the Windows editor. Japanese has no case here, so for Japanese only
        /// the delayed canvas update runs.
        /// </summary>
        public void ChangeLanguage()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return;
            }
            switch (GameSettingMgr.singleton.language)
            {
                case GameLanguage.English:
                case GameLanguage.Spanish:
                    FixBreakenWordEnglish();
                    break;
                case GameLanguage.SimplifiedChinese:
                    FixBreakenWordChinese();
                    break;
                case GameLanguage.Russian:
                    FixBreakenWordRussian();
                    break;
            }
            StartCoroutine(Delay());
        }

        /// <summary>
        /// Waits three frames before forcing every canvas to update.
        /// </summary>
        IEnumerator Delay()
        {
            yield return null;
            yield return null;
            yield return null;
            Canvas.ForceUpdateCanvases();
        }

        public void ReloadText()
        {
            ChangeLanguage();
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
            Font.textureRebuilt -= OnFontTextureRebuilt;
        }

        public void ClearSelfFromSub()
        {
            GameLanguageChangeSub.GetInstance().removeObserver(this);
        }

    }
}
