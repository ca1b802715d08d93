/*
 * On Awake, brings the game language in line with the platform, then has UIChangeLanguageCtrl
 * spawn the main menu UI. The language is set before the UI is spawned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class MainMenuCtrl : MonoBehaviour
    {
        public List<GameObject> ui_main_menu_list;

        private void Awake()
        {
            SetLanguageFirstTime();

            //Instantiate ui
            UITextCtrl.Instance.GetComponent<UIChangeLanguageCtrl>().SpawnUIMainMenuObj();
        }

        private void SetLanguageFirstTime()
        {
            // On the first game, the language comes from GetPlatformLanguage, while
            // GetPlatformGameSettingLanguage is stored for comparison. After that, the language
            // changes only when the platform setting differs from the stored one: stored English,
            // platform now French switches to French and stores French. A player's own choice
            // otherwise persists.
            bool isFirstGame = GameDataPersistance.GetIsFirstGame();

            //第一次游戏，将游戏语言同步成为平台语言。
            if (isFirstGame)
            {
                GameDataPersistance.SaveIsFirstGame(false);

                //获取平台语言，将平台语言转化为游戏语言。
                GameLanguage platformGameLanguage = NetworkMgr.gameLobbyCtrl.GetPlatformLanguage();
                GameSettingMgr.singleton.SpecialSetLanguage(platformGameLanguage);
                GameLanguage nowPlatformGameSettingLanguage = NetworkMgr.gameLobbyCtrl.GetPlatformGameSettingLanguage();
                GameDataPersistance.SavePlatformGameSettingLanguage(nowPlatformGameSettingLanguage);

                GameSettingMgr.singleton.Save();
            }
            else
            {
                GameLanguage nowPlatformGameSettingLanguage = NetworkMgr.gameLobbyCtrl.GetPlatformGameSettingLanguage();
                GameLanguage lastPlatformGameSettingLanguage = GameDataPersistance.GetPlatformGameSettingLanguage();
                //平台语言更新发生过改变
                if (nowPlatformGameSettingLanguage != lastPlatformGameSettingLanguage)
                {
                    GameDataPersistance.SavePlatformGameSettingLanguage(nowPlatformGameSettingLanguage);
                    GameSettingMgr.singleton.SpecialSetLanguage(nowPlatformGameSettingLanguage);
                    GameSettingMgr.singleton.Save();
                }
            }
        }
    }
}
