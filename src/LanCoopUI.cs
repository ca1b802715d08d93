/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class LanCoopUI : MonoBehaviour
    {

    }
}
