/*
 * Plays the game-over and next-scene animations, and opens the game-over menu when ShowOverMenu is
 * called.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

//死亡动画
namespace Solvenex
{
    public class GameOverAnim : MonoBehaviour
    {
        private Animator animator;

        void Start()
        {
            animator = GetComponent<Animator>();
        }
        /// <summary>
        /// Forwards to the game-over menu's ShowMenuByAnim.
        /// </summary>
        [DoNotRename]
        void ShowOverMenu()
        {
            UIMgr.Instance.gameOverMenu.ShowMenuByAnim();
        }

        /// <summary>
        /// The Animator is fetched here too, in case Show runs before Start; it blends into
        /// "gameOver" over 0.1 of the transition.
        /// </summary>
        public void Show()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            animator.CrossFade("gameOver", 0.1f);
        }

        /// <summary>
        /// Switches straight to "nextScene" with no blend.
        /// </summary>
        public void Hide()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            animator.Play("nextScene");
        }
    }
}
