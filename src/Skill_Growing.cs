/*
 * Heals each living hero by a share of its max HP. At init, when owner_net is set, each live entry
 * in ddSystem.heros gets a ground effect that is destroyed after 3 seconds, an attached pickup
 * effect, a sound and a floating number. Only the side where IsOwner is true adds the HP.
 * destroy_timer is then set to 5 either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{


public class Skill_Growing : ExtraObjInNet {
    
    public float recover_percent;

    public UnityEngine.GameObject effect_prefab;

    public Skill_Growing() 
    {
    }

    protected override void Start() {

	    base.Start();
    }

    protected override void InitExtraObj() 
    {

        base.InitExtraObj();
	    if (this.owner_net != null) {
		    for (int i = 0; i < ddSystem.heros.Count; i++) 
            {
			    Hero hero = ddSystem.heros[i];
			    if (hero != null && hero.IsAlive) 
                {
				    this.CreateEffect(hero.transform.position + new Vector3(0f, 0.02f, 0f));
				    Creature tmpC = hero.GetComponent<Creature>();
				    // Example: maxHp 200 with recover_percent 0.25 heals 50; the int cast drops
				    // any fraction.
				    int recovery = (int)((float)tmpC.propertiesInspector.maxHp * this.recover_percent);
				    UnityEngine.GameObject tmpEffect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
				    tmpEffect.transform.parent = tmpC.transform;
				    tmpEffect.transform.localPosition = Vector3.zero;
				    ddSystem.audioMgr.playSoundEffect(AudioCategory.pickup_supply.ToString(), false, false, true);
				    tmpC.DamageValueShow(recovery, false, Debuff.DebuffType.None);
				    // Only the owning side writes CurrentHp; other sides just show the effects and
				    // the number.
				    if (tmpC.IsOwner) 
                    {
					    tmpC.propertiesInspector.CurrentHp += recovery;
				    }
			    }
		    }
	    }

	    base.destroy_timer = 5f;
    }

    private void CreateEffect(Vector3 pos) 
    {
	    base.StartCoroutine(this.DelayDestroyEffect(pos));
    }

    private IEnumerator DelayDestroyEffect(Vector3 pos)
    {
	    UnityEngine.GameObject tmpObj = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.effect_prefab);
	    tmpObj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
	    tmpObj.transform.position = pos;
	    yield return new WaitForSeconds(3f);
	    UnityEngine.Object.Destroy(tmpObj);
	    yield break;
    }

}
}
