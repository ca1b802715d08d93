using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 伤害来源相关信息
    /// </summary>
    public class DamageSourceInfo
    {
        public Transform owner;         // 伤害来源对象
        public DamageSourceType source; // 伤害来源类型
        public string weaponName;       // 武器名称
        public string itemName;         // 道具名称
        public string skillName;        // 技能名称
    }
}
