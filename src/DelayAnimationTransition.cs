/*
 * Waits delayTime seconds of frame time, then cross-fades the Animator once into animStateName,
 * with fadeTime passed as CrossFade's normalized transition duration. The fade starts on the first
 * Update after _timer reaches delayTime, and _isTransition blocks every later call.
 */
using UnityEngine;

namespace Solvenex
{
    public class DelayAnimationTransition : MonoBehaviour
    {
        public float delayTime;
        public float fadeTime;
        public string animStateName;

        private float _timer;
        private Animator _animator;
        private bool _isTransition = false;

        // Use this for initialization
        void Start()
        {
            _animator = GetComponent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            if (_isTransition)
                return;
            if (_timer < delayTime)
            {
                _timer += Time.deltaTime;
                return;
            }
            _isTransition = true;
            _animator.CrossFade(animStateName, fadeTime);
        }
    }
}
