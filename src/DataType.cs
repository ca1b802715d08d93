/*
 * Holds the serializable description of a droppable item: the stage conditions under which it may
 * drop, its icon, and per-language name and intro text. The text getters index those dictionaries
 * with the language currently set in GameSettingMgr.singleton, and Clone builds a new ItemInfo
 * from the same field values.
 */
using System;
using LitJson;


namespace Solvenex
{
    /// <summary>
    /// drop conditions
    /// </summary>
    [Serializable]
    public class DropConditions
    {
        public StageLevel stageLevel;
        public StageType stageType;
        public int stageIndex;
        /// <summary>
        /// Starts at 1, so a condition that never sets gameRound matches the first round.
        /// </summary>
        public int gameRound = 1; // starting round number
    }

    [Serializable]
    public class ItemInfo
    {
        public string typeIndex;
        public bool isCanDrop;

        
        public string itemName;
        public DropConditions dropConditions;
        public string icon_name;

        /// <summary>
        /// The sprite is kept out of serialization; only icon_name is stored, and icon must be
        /// filled in at run time.
        /// </summary>
        [NonSerialized]
        public UnityEngine.Sprite icon;

        public DictionaryOfGameLanguageAndString itemNameForShow;

        public DictionaryOfGameLanguageAndString intro;

        public bool visible = true;

        /// <summary>
        /// Looks the name up under the current game language, so the result follows the language
        /// setting at the moment of the call.
        /// </summary>
        public string GetItemNameForShow()
        {
            return itemNameForShow[GameSettingMgr.singleton.language];
        }

        public string GetIntro()
        {
            // Turns each literal backslash-n pair in the stored text into a real line break, so
            // "a\\nb" in data shows as two lines.
            return intro[GameSettingMgr.singleton.language].Replace ("\\n", "\n");;
        }

        /// <summary>
        /// The copy is shallow: dropConditions and both text dictionaries are the same objects as
        /// in the source, so editing them through the clone changes the original too. isCanDrop and
        /// icon are not copied and keep their defaults.
        /// </summary>
        public virtual ItemInfo Clone()
        {
            return new ItemInfo()
            {
                itemName = this.itemName,
                dropConditions = this.dropConditions,
                icon_name = this.icon_name,
                itemNameForShow = this.itemNameForShow,
                intro = this.intro,
                typeIndex = this.typeIndex,
                visible = this.visible
            };
        }

    }

}
