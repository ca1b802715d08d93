/*
 * Plays the assigned particle system as soon as the buff object starts.
 */
using UnityEngine;

namespace Solvenex
{
    public class DivneGraceBuff : MonoBehaviour
    {
        public ParticleSystem particleSystem;

        private void Start() {
            particleSystem.Play();
        }
    }
}
