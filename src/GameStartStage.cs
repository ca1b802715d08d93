/*
 * A MonoBehaviour holding a DDSystem reference and an isSetupStage flag that starts false.
 */
using UnityEngine;

namespace Solvenex
{
    public class GameStartStage : MonoBehaviour
    {
        private DDSystem ddSystem;
        private bool isSetupStage = false;
    }
}
