using System;
using System.Collections.Generic;

namespace Solvenex
{
    /// <summary>
    /// A dictionary that inspector data can hold: the closed forms (DictionaryOf...) in
    /// SerializableDictionary.cs and beside it name the key and value types. It is a plain
    /// Dictionary: lookups of a missing key throw, as the callers expect.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
