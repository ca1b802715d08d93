/*
 * Declares a MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace Solvenex
{
    public class GoblinKing_BodyCollideDetector : MonoBehaviour
    {

    }
}
