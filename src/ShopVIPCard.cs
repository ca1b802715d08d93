/*
 * Registers itself on the owner at pickup, scales prices by discount_percent, and shows or hides a
 * discount tip in the game UI. The tip object is made on the first ShowTips and reused after that.
 */
using UnityEngine;

namespace Solvenex
{
    public class ShopVIPCard : PropTreasure
    {
        public int discount_percent = 80;
        public GameObject disCountTips_prefab;
        private DiscountCardEffect disCountTips;

        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();
            props.owner.vip_card = this;
        }

        public int Discount( int price )
        {
            // With discount_percent 80, a price of 37 becomes 29.6 and rounds to 30.
            float price_before_Discount = ( float )price * ( float )discount_percent / 100.0f;
            int price_after_Discount = Mathf.RoundToInt( price_before_Discount );
            return price_after_Discount;
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public void ShowTips( int price )
        {
            if( props.owner == null ) {
                return;
            }

            // No tip is shown while the owner is free to buy.
            if( props.owner.IsFreeToBuy ) {
                return;
            }

            if( null != disCountTips ) {
                disCountTips.Show( price );
            } else {
                GameObject disCountTips_gao = Instantiate( disCountTips_prefab );
                disCountTips_gao.transform.SetParent( UIMgr.Instance.gameUI.transform );
                disCountTips_gao.transform.localScale = Vector3.one;
                // Sibling index 0 puts the tip first among the game UI's children, so the others
                // draw over it.
                disCountTips_gao.transform.SetSiblingIndex( 0 );
                this.disCountTips = disCountTips_gao.GetComponent<DiscountCardEffect>();
                this.disCountTips.owner = this.props.owner.tip;
                this.disCountTips.Show( price );
            }
        }

        public void HideTips()
        {
            if( null != disCountTips ) {
                disCountTips.Hide();
            }
        }
    }
}
