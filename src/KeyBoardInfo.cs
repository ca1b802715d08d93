using System;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// A keyboard key's picture and label for the key prompts. A value type: an unbound key gives
    /// the empty value, whose null sprite hides the prompt.
    /// </summary>
    [Serializable]
    public struct KeyBoardInfo
    {
        public Sprite sprite;
        public string name;
    }
}
