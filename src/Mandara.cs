/*
 * Restores the owner to full HP and passes maxHp to DamageValueShow. It attaches a supply effect
 * under the noumenon, offset back to the owner's root x and down by BodyHeight, then plays the
 * pickup sound and consumes the prop.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 曼陀罗（道具）.
	/// </summary>
	public class Mandara : PropActive 
	{
		public override void Use()
		{
			base.Use();
			this.props.owner.propertiesInspector.CurrentHp = this.props.owner.propertiesInspector.maxHp;
			props.owner.DamageValueShow(props.owner.propertiesInspector.maxHp, false, Debuff.DebuffType.None);
			GameObject t = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
			Transform pNoum = this.props.owner.transform.Find("noumenon");
			t.transform.parent = pNoum;
			t.transform.localPosition = new Vector3(-pNoum.transform.localPosition.x, -props.owner.BodyHeight, 0);
			ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
			this.props.DestorySelf();
		}
	}
}
