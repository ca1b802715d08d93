/*
 * Traps a hero in a networked cocoon that the hero breaks by turning left and right. Start finds
 * the hero, registers the cocoon with it, puts the hero in its idle state, and shows a tip object
 * to the hero's owner through CocoonCtr(false). On the owning client, UpdateCocoon counts each
 * alternating turn once its animation is 30% played. When the turns run out, or the hero dies or
 * falls, it plays break, runs CocoonCtr(true) on all clients and destroys itself after 3 seconds.
 * CocoonCtr sets isEnd, which LateUpdate reads to hide or restore the hero's hands and body.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{

public class CharacterCocoon : Entity
{
	private Animator animator;
	/// <summary>
	/// Turns still needed; Start sets it to 10 and the cocoon breaks once it drops below zero, so
	/// eleven counted turns are needed.
	/// </summary>
	private float recover_times;
	/// <summary>
	/// Last counted turn direction, so a turn only lowers recover_times when it differs from the
	/// previous counted one.
	/// </summary>
	private DIR dir;
	private bool isBegin;

	private Hero hero;

	public GameObject tips_prefab;

	private GameObject tips_obj;

	private bool isEnd;

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
	}

	protected override void Start()
	{
		base.Start();

		transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;

		recover_times = 10f;
		isBegin = true;

		// The view id of the hero to trap comes from the instantiation data; if no view matches,
		// the cocoon removes itself.
		int ntCreatorId = new EntityToken(photonView.instantiationData).sync_view_id;


		PhotonView pv = PhotonView.Find(ntCreatorId);

		if(pv != null)
		{
			hero = pv.GetComponent<Hero>();
			hero.SetCharacterCocoon(gameObject);
			hero.ToIdleState();

			// Called directly rather than as an RPC, so each client runs it from its own Start.
			CocoonCtr(false);

		}else{
			DestorySelf();
			Debug.LogError("can't find owner for "+ntCreatorId);
		}
	}

	protected override void Update()
	{
		base.Update();

		if(!isBegin)
			return;

		if(IsOwner)
		{
			UpdateCocoon();
		}
	}

	[PunRPC]
	protected void CocoonCtr(bool isEnd)
	{
		if(hero == null)
			return;

		this.isEnd = isEnd;

		if(hero.IsOwner)
		{
			if(!isEnd)
			{
				tips_obj = Instantiate(tips_prefab) as GameObject;
				tips_obj.transform.parent = transform;
				tips_obj.transform.localPosition = Vector3.zero;
			}else{
				Destroy(tips_obj);
			}
		}

		if(isEnd)
		{
			hero.CharacterCocoonBreak();
			animator.Play("break");
		}
	}

	public void HandleInput(InputController.KeyType input)
	{
		if(animator == null)
			animator = GetComponent<Animator>();
		
		AnimatorStateInfo ani_state = animator.GetCurrentAnimatorStateInfo(0);
		
		switch (input)
		{
		case InputController.KeyType.Left:
			// From idle the turn restarts at time 0, and Update(0) applies it at once so the next
			// state query already sees turn_left. During turn_right the bool queues a transition
			// instead, and UpdateCocoon clears it once turn_left is current.
			if(ani_state.fullPathHash == Animator.StringToHash("Base Layer.idle"))
			{
				animator .Play("turn_left" , 0 , 0);
				animator.Update(0f);
			}else if(ani_state.fullPathHash == Animator.StringToHash("Base Layer.turn_right")){
				animator .SetBool("to_left", true);
			}
			break;
		case InputController.KeyType.Right:
			if(ani_state.fullPathHash == Animator.StringToHash("Base Layer.idle"))
			{
				animator .Play("turn_right" , 0 , 0);
				animator.Update(0f);
			}else if(ani_state.fullPathHash == Animator.StringToHash("Base Layer.turn_left")){
				animator .SetBool("to_right", true);
			}
			break;
		}
	}

	private void UpdateCocoon()
	{
		AnimatorStateInfo ani_state = animator.GetCurrentAnimatorStateInfo(0);

		if(ani_state.fullPathHash == Animator.StringToHash("Base Layer.turn_left"))
		{
			animator.SetBool("to_left", false);
			if(ani_state.normalizedTime > 0.3f && dir != DIR.LEFT)
			{
				dir = DIR.LEFT;
				recover_times --;
			}
		}else if(ani_state.fullPathHash == Animator.StringToHash("Base Layer.turn_right"))
		{
			animator.SetBool("to_right", false);
			if(ani_state.normalizedTime > 0.3f && dir != DIR.RIGHT)
			{
				dir = DIR.RIGHT;
				recover_times --;
			}
		}

		// The check repeats each frame until LateUpdate sees isEnd and clears isBegin.
		if(!hero.IsAlive || hero.IsFellDown || recover_times < 0)
		{
			animator .CrossFade("break" , .1f);
			StartCoroutine(DelayCheckIsBreak());

			photonView.RPC("CocoonCtr", PhotonTargets.All, new object[] { true});
		}
	}

	IEnumerator DelayCheckIsBreak()
	{
		yield return new WaitForSeconds(3);
		DestorySelf();
	}

	void LateUpdate()
	{
		if(hero == null)
			return;

		if(isEnd)
		{
			hero.transform.Find("noumenon/Lhand").gameObject.SetActive(true);
			hero.transform.Find("noumenon/Rhand").gameObject.SetActive(true);
			hero.transform.Find("noumenon/body").gameObject.SetActive(true);
			isBegin = false;
		}else{
			// While trapped, the cocoon sits 0.01 below the hero and the hero's hands and body
			// stay hidden; OnDestroy shows them again if the cocoon goes away first.
			transform .localPosition = hero.transform .localPosition + new Vector3(0 , -0.01f ,  0);
			hero.transform.Find("noumenon/Lhand").gameObject.SetActive(false);
			hero.transform.Find("noumenon/Rhand").gameObject.SetActive(false);
			hero.transform.Find("noumenon/body").gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(hero != null)
		{
			hero.transform.Find("noumenon/Lhand").gameObject.SetActive(true);
			hero.transform.Find("noumenon/Rhand").gameObject.SetActive(true);
			hero.transform.Find("noumenon/body").gameObject.SetActive(true);

		}
	}



}

}
