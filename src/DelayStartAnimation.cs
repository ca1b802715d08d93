/*
 * Freezes the Animator at Start, then sets its speed to 1 after delay_time plus a random 0 to
 * delay_random_time seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class DelayStartAnimation : MonoBehaviour {
        public float delay_time;
        public float delay_random_time;
        void Start() {
            GetComponent<Animator>().speed = 0;
            StartCoroutine(DelayAnimation());
        }
        IEnumerator DelayAnimation() {
            yield return new WaitForSeconds(Random.Range(0, delay_random_time) + delay_time);
            GetComponent<Animator>().speed = 1;
        }
    }
}
