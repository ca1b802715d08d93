/*
 * Groups sprite dictionaries keyed by string, one per category: coins, equipment, props, potions,
 * supplies, monsters and bosses. It has no methods and only holds the dictionaries, each created
 * empty.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 道具的图标数据
    /// </summary>
    public class ManualSpriteData : MonoBehaviour
    {
        public DictionaryOfStringAndSprite coinSpriteDict = new DictionaryOfStringAndSprite();
        public DictionaryOfStringAndSprite equipmentSpriteDict = new DictionaryOfStringAndSprite();
        public DictionaryOfStringAndSprite propsSpriteDict = new DictionaryOfStringAndSprite();
        public DictionaryOfStringAndSprite potionSpriteDict = new DictionaryOfStringAndSprite();
        public DictionaryOfStringAndSprite supplySpriteDict = new DictionaryOfStringAndSprite();
        public DictionaryOfStringAndSprite monsterSpriteDict = new DictionaryOfStringAndSprite();
        public DictionaryOfStringAndSprite bossSpriteDict = new DictionaryOfStringAndSprite();
    }
}
