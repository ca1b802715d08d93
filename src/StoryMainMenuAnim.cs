/*
 * Plays the story intro with the text variant for the current language, then moves every client to
 * the tutorial scene together. When the animation ends, AnimOver puts SceneChange in its default
 * state with a loading tip and broadcasts a GetPrepareData RPC. Each arrival bumps a counter until
 * enough clients have answered, and then RpcChangeScene covers with the Tutor target. Because
 * SceneChange was just reset to default, that Cover can find the animator there and call LoadStage
 * directly.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class StoryMainMenuAnim : MonoBehaviour
    {
        Animator animator;
        DDSystem ddSystem;
        int preapareEnd_num;
        // Use this for initialization
        void Start()
        {
            animator = GetComponent<Animator>();
            // Only the listed languages activate a text object. Russian also swaps the two CG04
            // images for their "_ru" variants.
            switch(GameSettingMgr.singleton.language){
                case GameLanguage.English:
                    transform.Find("story_text").gameObject.SetActive(true);
                    break;
                case GameLanguage.SimplifiedChinese:
                    transform.Find("story_text_ch").gameObject.SetActive(true);
                    break;
                case GameLanguage.Spanish:
                    transform.Find("story_text_sp").gameObject.SetActive(true);
                    break;
                case GameLanguage.Russian:
                    transform.Find("story_text_ru").gameObject.SetActive(true);
                    transform.Find("cg34/CG03_04/CG04/main/frontBg/frontBg_default").gameObject.SetActive(false);
                    transform.Find("cg34/CG03_04/CG04/paper/paper_default").gameObject.SetActive(false);
                    transform.Find("cg34/CG03_04/CG04/main/frontBg/frontBg_ru").gameObject.SetActive(true);
                    transform.Find("cg34/CG03_04/CG04/paper/paper_ru").gameObject.SetActive(true);
                    break;
                case GameLanguage.Japanese:
                    transform.Find("story_text_jp").gameObject.SetActive(true);
                    break;
                case GameLanguage.German:
                    transform.Find("story_text_ger").gameObject.SetActive(true);
                    break;
                case GameLanguage.Traditional_Chinese:
                    transform.Find("story_text_tra_ch").gameObject.SetActive(true);
                    break;
                case GameLanguage.Italian:
                    transform.Find("story_text_ita").gameObject.SetActive(true);
                    break;
                case GameLanguage.French:
                    transform.Find("story_text_fr").gameObject.SetActive(true);
                    break;
            }
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // Stops this named sound effect before the story animation starts.
            ddSystem.audioMgr.stopSoundEffect("fire_environmentBurning");
            animator.Play("storyAnim");            
        }
        [DoNotRenameAttribute]
        void AnimOver()
        {
            // Default runs first so the later Cover finds the animator in its default state.
            UIMgr.Instance.sceneChange.Default();
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.loading_scene_str[GameSettingMgr.singleton.language], Color.yellow);
            UICallMethodEventMessage msg = new UICallMethodEventMessage();
            msg.method_name = "GetPrepareData";
            msg.receiver_name = "mainMenu";
            UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, msg);
        }

        /// <summary>
        /// In local multiplayer the first message triggers the change. Online, the change waits
        /// until the count reaches the room's PlayerCount; with two players, the second arrival
        /// triggers it.
        /// </summary>
        public void GetPrepareData(UICallMethodEventMessage evnt)
        {
            preapareEnd_num++;            
            if (GameSettingMgr.singleton.gameType == GameType.LocalMutilPlayer)
            {
                RpcChangeScene();
            }
            else if (preapareEnd_num >= PhotonNetwork.room.PlayerCount)
            {
                RpcChangeScene();
            }
        }
        public void RpcChangeScene()
        {
            // Forces the overlay to its parent's origin before covering, so it is on screen even
            // if it had been moved away.
            UIMgr.Instance.sceneChange.transform.localPosition = new Vector3(0, 0, 0);
            SceneChange.LoadScene loadScene = SceneChange.LoadScene.Tutor;
            UIMgr.Instance.sceneChange.Cover(loadScene);                       
        }
        
    }
}
