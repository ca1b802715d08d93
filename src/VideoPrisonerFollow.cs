/*
 * Walks an NPC left, then idles it, then enables NpcMoveAI, each step timed by an Update state
 * machine.
 */
using UnityEngine;

namespace Solvenex
{
public class VideoPrisonerFollow : MonoBehaviour 
{
	private Animator animator;
	private int state;
	private float timer;
	// Use this for initialization
	void Start () 
	{
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (state == 0)
		{
			state = 1;
			// At 1.3 units/s for 8.5 seconds the NPC covers about 11 units before its 3-second
			// idle.
			timer = 8.5f;
			Vector3 scale = transform.localScale;
			scale.x = -1f;
			transform.localScale = scale;
			animator.Play("move", 0, 0);
		}
		else if (state == 1)
		{
			timer -= Time.deltaTime;
			Vector3 tmp = transform.localPosition;
			tmp.x -= Time.deltaTime * 1.3f;
			transform.localPosition = tmp;
			if (timer < 0f)
			{
				state = 2;
				timer = 3f;
				animator.CrossFade("idle", 0.1f);
			}
		}
		else if (state == 2)
		{
			timer -= Time.deltaTime;
			if (timer < 0f)
			{
				state = 3;
				GetComponent<NpcMoveAI>().enabled = true;
			}
		}
	}
} // class
} // namespace
