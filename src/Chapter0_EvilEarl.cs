using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// The Evil Earl of the prologue (chapter 0), beside his StoryNPC: when the hero has heard him
    /// out (EndTalking), he casts and Death is summoned.
    /// </summary>
    public class Chapter0_EvilEarl : MonoBehaviour
    {
        public string cast_anim = "cast";

        private bool isCast;

        public void EndTalking()
        {
            if (isCast)
            {
                return;
            }
            isCast = true;
            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.CrossFade(cast_anim, 0.1f);
            }
            ChapterFinal_DeathNpc death = GameObject.FindObjectOfType<ChapterFinal_DeathNpc>();
            if (death != null)
            {
                death.beginSummon();
            }
        }
    }
}
