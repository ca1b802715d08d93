/*
 * Adds an elemental debuff to the owner's damage object and keeps a movement clip playing while
 * the hero moves during its skill. Init attaches a Burned or Freezing debuff scaled from the
 * existing damage. LateUpdate samples moveInSkill_clip on the hero at a looping time, but only
 * while the Animator is in the skill state and the position changed since the last frame.
 */
using UnityEngine;
using static Solvenex.Debuff;

namespace Solvenex
{
public class Skill_FlameThrower : ExtraObjInNet {
    
	public UnityEngine.AnimationClip moveInSkill_clip;
	public DebuffType debuff_type;

    private UnityEngine.Animator hero_animator;

	private UnityEngine.Vector3 lastFrame_hero_pos;

	float moveInSkill_timer;

    public Skill_FlameThrower() 
    {
    }

    protected override void Start() {

	    base.Start();
    }

    protected override void InitExtraObj() 
    {

        base.InitExtraObj();
	    DamageInfo tmpDmgInfo = owner_net.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
	    if (debuff_type == DebuffType.Burned) 
        {
		    // Burned strength is damage / 6 + 2 in integer maths, so damage 30 gives 7. Freezing
		    // below uses damage / 5 + 3, giving 9. Any other debuff_type leaves debuff_obj as it
		    // was.
		    DebuffInfo tmpDeb = DebuffInfo.GetDebuffInfoByType(DebuffType.Burned, tmpDmgInfo.damage / 6 + 2, -1f, -1f);
		    tmpDmgInfo.debuff_obj = tmpDeb;
	    }
        else if (debuff_type == DebuffType.Freezing) 
        {
		    DebuffInfo tmpDeb2 = DebuffInfo.GetDebuffInfoByType(DebuffType.Freezing, tmpDmgInfo.damage / 5 + 3, -1f, -1f);
		    tmpDmgInfo.debuff_obj = tmpDeb2;
	    }

	    this.hero_animator = this.owner_net.GetComponent<Animator>();
	    this.lastFrame_hero_pos = this.owner_net.transform.position;
	    base.destroy_timer = 5f;
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Runs in LateUpdate so the sampled pose is applied after the Animator has evaluated this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
		if (this.hero_animator == null) {
		    return;
	    }

	    if (this.hero_animator.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Base Layer.skill.skill")) {
		    return;
	    }

	    if (this.lastFrame_hero_pos != this.hero_animator.transform.position) {
		    this.moveInSkill_timer += Time.deltaTime;
		    // Wraps by one clip length: with a 1.0 s clip, 1.05 becomes 0.05.
		    if (this.moveInSkill_timer > this.moveInSkill_clip.length) {
			    this.moveInSkill_timer -= this.moveInSkill_clip.length;
		    }
		    this.moveInSkill_clip.SampleAnimation(this.hero_animator.gameObject, this.moveInSkill_timer);
	    }

	    this.lastFrame_hero_pos = this.hero_animator.transform.position;
    }
}
}
