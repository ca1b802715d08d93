using UnityEngine;
using System;

namespace Solvenex
{
    [Serializable]
    public class CoinInfo : ItemInfo
    {
        public int hotfix_type = 0;
        public Coin.CoinType type;

        /// <summary>
        /// Shares the dropConditions reference rather than copying it; everything else is a field
        /// copy.
        /// </summary>
        public override ItemInfo Clone()
        {
            return new CoinInfo
            {
                itemName = this.itemName,
                dropConditions = this.dropConditions,
                icon_name = this.icon_name,
                itemNameForShow = this.itemNameForShow,
                intro = this.intro,
                typeIndex = this.typeIndex,
                hotfix_type = this.hotfix_type,
                type = this.type,
                visible = this.visible

            };
        }
    }
}
