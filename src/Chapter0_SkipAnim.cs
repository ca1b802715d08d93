using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Lets the players skip the prologue (chapter 0): once the skip may be asked, a press of EXIT
    /// asks it of everyone (RpcSkipChapter0_Anim); when every player has asked, DDSystem calls
    /// SkipAnim and the game goes on to the tutorial, as at the end of the prologue.
    /// </summary>
    public class Chapter0_SkipAnim : MonoBehaviour, Observer
    {
        /// <summary>
        /// Seconds of the prologue before it can be skipped.
        /// </summary>
        public float can_skip_anim_timer = 2f;

        private DDSystem ddSystem;
        private bool isHadSkip;
        private bool isSkip;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.ResetSkipConfirmNum();
            Invoke("BeginListen", can_skip_anim_timer);
        }

        void BeginListen()
        {
            InputListeningSub.GetInstance().addObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            if (obEvent.type != ObEventType.ButtomReleased || isHadSkip)
            {
                return;
            }
            InputListeningData data = (InputListeningData)obEvent.obj;
            if (data.input_key == InputController.KeyType.EXIT)
            {
                isHadSkip = true;
                ddSystem.photonView.RPC("RpcSkipChapter0_Anim", PhotonTargets.All);
            }
        }

        public void SkipAnim()
        {
            if (isSkip)
            {
                return;
            }
            isSkip = true;
            ClearSelfFromSub();
            UIMgr.Instance.sceneChange.Default();
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.loading_scene_str[GameSettingMgr.singleton.language], Color.yellow);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.Tutor);
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }
    }
}
