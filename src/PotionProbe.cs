/*
 * On pickup, the owner's client identifies all potions. After that, each frame shows an indicator
 * above the owner while the focused ground item is a Potion and hides it otherwise. The indicator
 * is instantiated once under NoumenonTransform and afterwards only replayed with "appear" and
 * "disappear". isAppear and lastFrame_focusItem keep it from being replayed every frame.
 */
using UnityEngine;

namespace Solvenex{
	public class PotionProbe : PropTreasure {
		public GameObject potionProbe_effect_prefab;
		Item lastFrame_focusItem;
		Animator potionProbe_effect_anim;
		bool isAppear = false;

		protected override void PickUp (){
			base.PickUp ();
			if (props.owner.IsOwner) {
				ddSystem.potionMgr.IdentifyAllPotion ();
			}
		}

		void Update(){
			if(!props.isPickup)		//还没被拾取
				return;
			if(props.owner==null)
				return;
			if(props.owner.FocusItemOnGround==null){		//当前没有选中地上的item
				lastFrame_focusItem = null;
				if(isAppear){
					isAppear = false;
					if(potionProbe_effect_anim!=null)
						potionProbe_effect_anim.Play("disappear");
				}
				return;
			}

			// Reacts only when the focus changes, so staying on the same item does nothing.
			if(props.owner.FocusItemOnGround!=lastFrame_focusItem){
				Potion potion = props.owner.FocusItemOnGround.GetComponent<Potion>();
				if(potion!=null){
					if(!isAppear){
						if(potionProbe_effect_anim!=null){
							isAppear = true;
							potionProbe_effect_anim.Play("appear");
							potionProbe_effect_anim.transform.localScale = potionProbe_effect_prefab.transform.localScale;
						}else{
							GameObject effect = (GameObject)Instantiate(potionProbe_effect_prefab);
							effect.transform.parent = props.owner.NoumenonTransform;
							effect.transform.localPosition = new Vector3(-0.3f,1.1f,-0.2f);
							effect.transform.localScale = potionProbe_effect_prefab.transform.localScale;
							potionProbe_effect_anim = effect.GetComponent<Animator>();
							isAppear = true;
						}
					}
				}else{
					if(isAppear && potionProbe_effect_anim!=null){
						potionProbe_effect_anim.Play("disappear");
						isAppear = false;
					}
				}
			}

			// Stored on every path past the null check, or each frame would count as a new focus
			// and repeat the checks.
			lastFrame_focusItem = props.owner.FocusItemOnGround;
		}
	}
}
