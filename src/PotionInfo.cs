/*
 * Serializable record of one potion type, held in the potion manager's lists, carrying the type,
 * effect kind and whether the type has been identified.
 */
namespace Solvenex
{
    [System.Serializable]
    public class PotionInfo : ItemInfo
    {
        //药剂类型
        public Potion.PotionType type;

        public Potion.PotionEffectType m_potionEffectType;
        public int m_hotFix_type;

        //该药剂是否已被使用过
        public bool IsHadUsed = false;

        /// <summary>
        /// Builds a new PotionInfo and copies each listed field; a field added to PotionInfo or
        /// ItemInfo stays at its default unless it is copied here.
        /// </summary>
        public override ItemInfo Clone()
        {
            PotionInfo clone = new PotionInfo();
            //货物
            clone.itemName = itemName;
            clone.dropConditions = dropConditions;
            clone.icon_name = icon_name;
            clone.itemNameForShow = itemNameForShow;
            clone.intro = intro;
            clone.typeIndex = typeIndex;
            clone.type = type;
            clone.IsHadUsed = IsHadUsed;
            clone.m_potionEffectType = m_potionEffectType;
            clone.m_hotFix_type = m_hotFix_type;
            clone.visible = visible;

            return clone;
        }
    }
}
