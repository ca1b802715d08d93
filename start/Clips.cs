using UnityEngine;

namespace Start
{
    /// <summary>
    /// What the clips' curves and the controllers' transitions do in the editor, which the engine
    /// stand-in doesn't play: an attack clip switches the body's hit box (noumenon/damageObject) on
    /// while the blow lands and off after; a state that ends goes back to idle. The start's clips call
    /// these by event.
    /// </summary>
    public class Clips : MonoBehaviour
    {
        BoxCollider2D Box => transform.Find("noumenon/damageObject").GetComponent<BoxCollider2D>();

        public void HitBoxOn() => Box.enabled = true;

        public void HitBoxOff() => Box.enabled = false;

        public void ToIdle() => GetComponent<Animator>().Play("idle", 0, 0f);
    }
}
