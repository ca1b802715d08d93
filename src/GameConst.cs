/*
 * Holds string constants for system object paths and the UI root name, so each value lives in one
 * place.
 */
namespace Solvenex
{
    public class GameConst
    {
        /// <summary>
        /// These are const, so their values are compiled into every caller. Changing one requires
        /// rebuilding those callers.
        /// </summary>
        public const string SortingOrderCtrl = "system/SingleSystem";
        public const string ActionMgr = "system/ActionMgr";
        public const string EquipmentMgr = "system/EquipmentMgr";
        public const string AttributesMgr = "system/AttributesMgr";
        public const string UIRoot = "UI_Root";
        public const string PotionMgr = "system/PotionMgr";
        public const string EffectMgr = "system/EffectsMgr";
        public const string CoinMgr = "system/CoinMgr";
        public const string PropsMgr = "system/PropsMgr";
        public const string BagSystem = "system/BagSystem";
        public const string ItemDropSys = "system/ItemDropSys";
    }
}
