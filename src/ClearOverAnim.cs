/*
 * An empty MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;

namespace Solvenex
{
    public class ClearOverAnim : MonoBehaviour
    {


    }
}
