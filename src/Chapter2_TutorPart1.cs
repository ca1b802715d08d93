/*
 * Holds the start of chapter two's tutorial until every hero has spawned with equipment, then
 * fades the scene in and shows a pickup tutor panel. Start hides the game UI, clears the dialog
 * layer, shows a waiting tip and ignores input. Update polls every frame until the hero count
 * reaches the configured player count and each hero has both weapon and armor. It then calls Init,
 * whose isInit flag stops later polling so Init runs once. Init clears the tip, fades the camera
 * in, sets camera bounds and starts ShowTutor, which restores game input and spawns the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class Chapter2_TutorPart1 : MonoBehaviour
    {
        public List<GameObject> tutor_prefab;
        private DDSystem ddSystem;
        public float camera_minX;
        public float camera_maxX;
        public float camera_minY;
        private bool isInit;

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.ResetSkipConfirmNum();
            UIMgr.Instance.gameUI.Hide();
            // i captures the child count once. Because Destroy removes objects only at the end of
            // the frame, GetChild(j) still finds every child at its original index.
            for (int i = UIMgr.Instance.dialog_layer.childCount, j = 0; j < i; j++)
            {
                Transform item = UIMgr.Instance.dialog_layer.GetChild(j);
                Destroy(item.gameObject);
            }
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.waiting_other_players_vedio[GameSettingMgr.singleton.language], Color.white);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
            ddSystem.inputCtrl.IgnoreInput(true);
            ddSystem.InitSetupTime();
            ddSystem.PositionMaxXValue = 1000;
        }

        private void Init()
        {
            AudioListener.volume = 1f;
            UIMgr.Instance.sceneChange.SetTipsStr(string.Empty, Color.white);
            isInit = true;
            UIMgr.Instance.sceneChange.Empty();
            CameraEffectCtrl cam_eff = Camera.main.GetComponent<CameraEffectCtrl>();
            cam_eff.FadeInCamera(3f);
            // Input is ignored during the three-second fade. ShowTutor switches it back to GAME
            // after two frames plus 1.5 seconds.
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            CameraCtrl cam = Camera.main.GetComponent<CameraCtrl>();
            cam.cam_min_x = camera_minX;
            cam.cam_max_x = camera_maxX;
            cam.cam_min_y = camera_minY;
            StartCoroutine(ShowTutor());
        }

        // Update is called once per frame
        void Update()
        {
            if (isInit) return;
            // Fewer heroes than player_num means some players' heroes are not in the scene yet, so
            // waiting continues.
            if (ddSystem.heros.Count < GameSettingMgr.singleton.player_num) return;
            bool init = true;
            foreach (Hero hero in ddSystem.heros)
            {
                // One hero lacking a weapon or armor is enough to postpone Init to a later frame.
                if (hero.Weapon == null || hero.Armor == null)
                {
                    init = false;
                    break;
                }
            }
            if (init)
            {
                Init();
            }
        }

        private IEnumerator ShowTutor()
        {
            yield return new WaitForEndOfFrame(); yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(1.5f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GAME;
            yield return new WaitForSeconds(1f);
            // tutor_prefab is indexed by the numeric language value, so it needs one prefab per
            // language in enum order.
            GameObject tutor_ui = Instantiate(tutor_prefab[(int)GameSettingMgr.singleton.language]);
            tutor_ui.transform.SetParent(UIMgr.Instance.otherUICanvas);
            tutor_ui.transform.localScale = Vector3.one;
            tutor_ui.transform.localPosition = new Vector3(-56, 250, 0);
            // The panel shows the player's current keyboard and joystick bindings for PickUp.
            tutor_ui.GetComponent<TutorUI>().SetTutor(ddSystem.inputMapping.GetKeyInfo(InputController.KeyType.PickUp),
                ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.PickUp),
                UITextCtrl.Instance.talk_with_other_str[GameSettingMgr.singleton.language]);
        }
    }
}
