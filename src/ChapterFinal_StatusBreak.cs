/*
 * Holds a door link; its ItemDrop handler does nothing.
 */
using UnityEngine;

namespace Solvenex
{
    public
    class ChapterFinal_StatusBreak : MonoBehaviour
    {
        public ChapterFinal_OpenSecretDoor openDoor;

        void ItemDrop()
        {
        }
    }
}
