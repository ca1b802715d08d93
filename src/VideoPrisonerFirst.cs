/*
 * Plays a prisoner's intro through an Update state machine: knocked down and sliding, a pause, a
 * walk left, then idle before handing control to NpcMoveAI.
 */
using UnityEngine;

namespace Solvenex
{
public class VideoPrisonerFirst : MonoBehaviour
{
	private int state;
	private Animator animator;
	private float m_timer;
	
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
			Vector3 scale = transform.localScale;
			scale.x = 1f;
			transform.localScale = scale;
			animator.Play("fellDown", 0, 0);
			state = 1;
			m_timer = 0.5f;
		}
		else if (state == 1)
		{
			m_timer -= Time.deltaTime;
			Vector3 tmp = transform.localPosition;
			// The slide speed is 20·sin(π/2·m_timer/0.5), falling from 20 to 0 over half a second,
			// which covers about 20/π ≈ 6.4 units.
			tmp.x -= Time.deltaTime * Mathf.Sin((Mathf.PI * 0.5f) * (m_timer / 0.5f)) * 20f;
			transform.localPosition = tmp;
			
			if (m_timer < 0)
			{
				state = 2;
				m_timer = 1.5f;
			}
		}
		else if (state == 2)
		{
			m_timer -= Time.deltaTime;
			
			if (m_timer < 0f)
			{
				animator.CrossFade("move", 0.1f);
				Vector3 scale = transform.localScale;
				// Flipping scale x to -1 turns the sprite to face its walking direction, left at 1
				// unit/s for 6 seconds.
				scale.x = -1f;
				transform.localScale = scale;
				state = 3;
				m_timer = 6f;
			}
		}
		else if (state == 3)
		{
			m_timer -= Time.deltaTime;
			
			Vector3 tmp = transform.localPosition;
			tmp.x -= Time.deltaTime * 1f;
			transform.localPosition = tmp;
			
			if (m_timer < 0f)
			{
				state = 4;
				m_timer = 3f;
				animator.CrossFade("idle", 0.1f);

			}
		}
		else if (state == 4)
		{
			m_timer -= Time.deltaTime;
			if (m_timer < 0f)
			{
				state = 5;
				// State 5 does nothing further, so the script stays inert once the AI is enabled.
				this.gameObject.GetComponent<NpcMoveAI>().enabled = true;
			}
		}
		
	}
} // class
} // namespace
