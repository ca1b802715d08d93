/*
 * Plays the first-death animation and then hands control to the GeniusUI screen. PlayAnim hides
 * the scene-change overlay, starts "firstDeathAnim" a tenth of the way in, and shows the text
 * object for the current language. AnimEnd blocks input, restores the overlay, and starts a
 * coroutine that shows the GeniusUI and uncovers the scene before routing input to it.
 */
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class FirstDeathAnimCtrl : MonoBehaviour
    {
        private UIMgr uiMgr;
        private DDSystem ddSystem;
        private Animator anim;
        
        public List<GameObject> text_list;

        void Start()
        {
            Init();
        }

        /// <summary>
        /// Input stays IGNORE until DelaySetGeniusUI finishes.
        /// </summary>
        [DoNotRename]
        void AnimEnd()
        {
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            ddSystem.menuInputCtrl.SetMenuButtom();
            uiMgr.sceneChange.gameObject.SetActive(true);
            StartCoroutine(DelaySetGeniusUI());
        }

        /// <summary>
        /// The overlay is reset first, the GeniusUI is shown a frame later, and the uncover starts
        /// the frame after that; input reaches the GeniusUI only 0.8 s after the uncover begins.
        /// </summary>
        IEnumerator DelaySetGeniusUI()
        {
            uiMgr.sceneChange.Default();
            yield return new WaitForEndOfFrame();
            uiMgr.geniusUI.Show();
            yield return new WaitForEndOfFrame();
            uiMgr.sceneChange.UnCover();
            yield return new WaitForSeconds(0.8f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.GeniusUI;
        }

        void Init()
        {
            if (uiMgr == null)
            {
                uiMgr = UIMgr.Instance;
            }

            if (ddSystem == null)
            {
                // Needs a scene object named "system" carrying a DDSystem.
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }

            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }
        }

        public void PlayAnim()
        {
            
            Init();
            uiMgr.sceneChange.gameObject.SetActive(false);
            anim.Play("firstDeathAnim", 0, 0.1f);
            // The language enum's integer value indexes text_list, so it needs an entry for every
            // language value in use.
            text_list[(int)GameSettingMgr.singleton.language].SetActive(true);
        }

    }
}
