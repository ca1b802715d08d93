/*
 * A MonoBehaviour with no members and no behaviour of its own.
 */
using UnityEngine;

namespace Solvenex
{
    public class IceDropCollider : MonoBehaviour
    {
    }
}
