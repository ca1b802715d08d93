/*
 * Declares an empty component type with no fields or behavior of its own.
 */
using UnityEngine;

namespace Solvenex
{
    public class HeroShadow : MonoBehaviour
    {

    }
}
