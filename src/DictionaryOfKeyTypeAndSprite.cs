using System;

namespace Solvenex
{
    /// <summary>
    /// A button sprite for each input key (TipsUI: one for the keyboard, one for the pad).
    /// </summary>
    [Serializable]
    public class DictionaryOfKeyTypeAndSprite : SerializableDictionary<InputController.KeyType, UnityEngine.Sprite>
    {
    }
}
