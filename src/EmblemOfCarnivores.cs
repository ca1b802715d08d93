/*
 * Sets the owner's isCarnivores flag on pickup, and nothing here ever clears it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    /// <summary>
    /// 食肉族的徽记
    /// </summary>
    public class EmblemOfCarnivores : PropTreasure
    {
        protected override void PickUp()
        {
            base.PickUp();

            props.owner.isCarnivores = true;
        }

    }
}
