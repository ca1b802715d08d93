/*
 * Alternates the owner hero's weapon imbue between ice and fire for duration seconds. It reapplies
 * whenever the hero has a hand imbue but no active element, then sets destroy_timer to 1.
 */
using UnityEngine;

namespace Solvenex
{
public class Skill_FreezingBlazing : ExtraObjInNet {
    
	public float duration;

    private HeroBase hero;

    private bool isOver;

    private float duration_timer;

    private int step;

    public Skill_FreezingBlazing() 
    {
    }

    protected override void Start() {

	    base.Start();
    }

    protected override void InitExtraObj() 
    {

        base.InitExtraObj();
	    // Seed parity picks the first element. For example, m_seed 27 gives step 7, which is odd,
	    // so fire comes first; step then becomes 8, giving ice.
	    this.step = this.m_seed % 10;
	    this.hero = this.owner_net.GetComponent<HeroBase>();
    }

    protected override void Update() 
    {

	    base.Update();
	    if (!this.IsInitOver) {
		    return;
	    }

	    if (this.isOver) {
		    return;
	    }

	    this.duration_timer += Time.deltaTime;
	    if (this.duration_timer > this.duration) {
		    this.isOver = true;
		    base.destroy_timer = 1f;
	    }

	    if (!this.hero.IsImbueElement) {
		    if (this.hero.weaponImbue_lHand != null || this.hero.weaponImbue_rHand != null) 
            {
			    WeaponImbue.WeaponImbueType type = WeaponImbue.WeaponImbueType.fire;
			    if (this.step % 2 == 0) 
                {
				    type = WeaponImbue.WeaponImbueType.ice;
			    }

			    this.hero.imbueWeapon(type);
			    this.step++;
		    }
	    }
    }
}
}
