/*
 * Plays the title animation when the object starts and offers methods that show or hide the main
 * menu and show the press-start prompt through UIMgr. UIMgr is looked up on "UI_Root" at Start and
 * again whenever it is still missing. Three seconds after OpenAnim, the animator is forced into
 * the looping title state if it is in neither title state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class MainMenuAnim : MonoBehaviour
    {
        private Animator animator;
        private UIMgr uiMgr;

        // Start is called before the first frame update
        void Start()
        {
            // UI_Root may not exist yet at Start; each method below looks it up again if it is
            // still null.
            if (GameObject.Find("UI_Root") != null)
            {
                uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            }

            animator = GetComponent<Animator>();

            OpenAnim();
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        private void ShowMainMenu()
        {
            if (uiMgr == null)
            {
                uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            }

            // Unlike ShowTips, this does not tolerate a missing UI_Root or mainMenu.
            uiMgr.mainMenu.ShowMenu();
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        private void HideMainMenu()
        {
            if (uiMgr == null)
            {
                uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            }

            uiMgr.mainMenu.HideMenu();
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        private void ShowTips()
        {
            if (uiMgr == null)
            {
                if (GameObject.Find("UI_Root") != null)
                    uiMgr = GameObject.Find("UI_Root").GetComponent<UIMgr>();
            }

            if (uiMgr != null && uiMgr.mainMenu != null)
            {
                uiMgr.mainMenu.ShowPressedTips();
            }
        }

        public void OpenAnim()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            animator.CrossFade("mainMenuStartAnim", 0.1f);
            StartCoroutine(DelayCheckAnim());
        }

        private IEnumerator DelayCheckAnim()
        {
            yield return new WaitForSeconds(3f);

            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            // Full path hashes include the layer name, so both the "Base Layer." prefix and the
            // exact state names must match the Animator controller. Any other state on layer 0
            // after 3 seconds jumps straight to the loop.
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Base Layer.mainMenuStartAnim") &&
                animator.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Base Layer.mainMenuStartAnim_loop"))
            {
                animator.Play("mainMenuStartAnim_loop", 0);
            }
        }
    }
}
