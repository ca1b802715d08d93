using System;

namespace Solvenex
{
    /// <summary>
    /// One text in every language, looked up by GameLanguage or by its int value (lists indexed by
    /// language use the int). num is a number kept with the texts; LoadDialogCtrl copies it with
    /// them.
    /// </summary>
    [Serializable]
    public class DictionaryOfGameLanguageAndString : SerializableDictionary<GameLanguage, string>
    {
        public int num;

        public string this[int language]
        {
            get { return this[(GameLanguage)language]; }
            set { this[(GameLanguage)language] = value; }
        }
    }
}
