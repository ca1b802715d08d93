/*
 * Drinking blocks input, picks a hair colour from a seeded random draw and plays a colour-burst
 * effect. After the effect's duration the coroutine recolours the hair, reinitialises ColorBean,
 * waits 0.4 s, speaks, restores input and destroys the potion.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
	//染发药水
	public class HairDyePotion : Potion {
		Color hair_color = new Color ();
		protected override void Start ()
		{
			base.Start ();
		}
		
		protected override void DrinkPotion (int seed)
		{
            ShowDrinkTips();
			owner.IgnoreInput (true);
			// Saving and restoring UnityEngine.Random's state around the seeded draw leaves later
			// random calls unaffected by the reseed.
			Random.State state = Random.state;
			Random.InitState(seed);
			hair_color = ddSystem.humanAppearanceMgr.getRandomHairColor();
			Random.state = state;
			ShowEffect();
		}
		
		protected override void ShowEffect ()
		{
			// With an empty effect name the method returns before HairDye starts, so input stays
			// blocked and the potion is not destroyed.
			if(effectName.Equals(string.Empty)){
				return;
			}
			GameObject go = ddSystem.effectsMgr.getEffectByName(effectName);
			go.transform.parent = ddSystem.stageCtrl.cur_stage.effect_layer;
			Vector3 p = owner.transform.position;
			p.y -= 0.1f;
			go.transform.position = p;
			ColorExplodeEffect eeff = go.GetComponent<ColorExplodeEffect>();
			eeff.SetColor(hair_color);
			StartCoroutine(HairDye(eeff.duration));
		}
		
		private IEnumerator HairDye(float time){
			yield return new WaitForSeconds(time);
			owner.GetComponent<HumanAppearance>().ChangeHairColor(hair_color);
            owner.ColorBean.Init(owner.transform);
			yield return new WaitForSeconds(0.4f);
			if(owner.IsAlive)
				owner.Talking(GetUseDialog(),true,false,false);
			owner.IgnoreInput (false);
			PotionDestorySelf();
		}
	}
}
