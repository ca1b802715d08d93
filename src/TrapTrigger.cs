/*
 * Plays the parent's "activate" animation when a hero shadow enters this child trigger, so a
 * separate trigger area can set off a trap.
 */
using UnityEngine;

public class TrapTrigger : MonoBehaviour
{

	private Animator animator;

	void Start()
	{
		animator = transform.parent.GetComponent<Animator> ();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag ("hero_shadow")) {
			animator.CrossFade ("activate", 0.05f);
		}
	}
}
