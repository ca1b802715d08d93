/*
 * Wraps the NPC's Animator: it cross-fades between idle, move and talking and reports whether the
 * afraid state is current or next. Update caches the base layer's current state each frame for
 * IsAfraid, and idle and move do nothing while a transition runs.
 */
namespace Solvenex{
using UnityEngine;

public class NpcAnim : MonoBehaviour 
{
	Animator animator;
	Npc npc;
	[System.NonSerialized]
	public AnimatorStateInfo cur_stateInfo;
	
	float canSetSyncState_timer=0;
	/// <summary>
	/// Used as the cross-fade duration in seconds by every CrossFade call.
	/// </summary>
	const float canSetSyncState_trigger = 0.1f;
	int hash_idle;			// 站立状态名Hash表示
	int hash_move; 			// 移动状态名Hash表示
	int hash_run; 			// 跑步状态名Hash表示
	int hash_talking; 		// 谈话状态名Hash表示
	int hash_afraid; 		// 恐惧状态名Hash表示
	void Awake () 
	{
		animator = GetComponent<Animator>();
		if(null == animator)
		{
			// Falls back to an Animator on a parent.
			animator = GetComponentInParent<Animator>();
		}	
		npc = GetComponent<Npc>();
	}
	
	void Start()
	{
		hash_idle = Animator.StringToHash("Base Layer.idle");
		hash_move = Animator.StringToHash("Base Layer.move");
		hash_run = Animator.StringToHash("Base Layer.run");
		hash_talking = Animator.StringToHash("Base Layer.talking");
		hash_afraid = Animator.StringToHash("Base Layer.afraid");
	}
	
	void Update ()
	{		
		UpdateCurrentStateInfo();
	}

	
	public void idle()
	{
		if(animator.IsInTransition(0))
		{	
			return;
		}
	
		if(animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.move") )
		{
			animator.CrossFade("idle", canSetSyncState_trigger);
		}
	}

	/// <summary>
	/// From idle this starts the fade and returns false; it returns true only once move is the
	/// current state.
	/// </summary>
	public bool move()
	{
		if(animator.IsInTransition(0))
		{	
			return false;
		}
			
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

		if(stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") )
		{
			animator.CrossFade("move", canSetSyncState_trigger);
		}
			
		if(stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
		{
			return true;
		}
		
		return false;

	}
	
	public void talking()
	{
		animator.CrossFade("talking", canSetSyncState_trigger);
	}
	
	public void EndTalking()
	{
		animator.CrossFade("idle", canSetSyncState_trigger);
	}
	
	protected void UpdateCurrentStateInfo() 
	{
		cur_stateInfo = animator.GetCurrentAnimatorStateInfo(0);
	}
	
	public bool IsAfraid()
	{
		// The next state counts too, so a transition heading into afraid returns true.
		AnimatorStateInfo next_stateInfo = animator.GetNextAnimatorStateInfo (0);
		if(cur_stateInfo.fullPathHash == hash_afraid || next_stateInfo.fullPathHash == hash_afraid)
		{   
			return true;
		}
		return false;
	}
}
}
