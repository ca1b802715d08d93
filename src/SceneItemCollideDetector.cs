/*
 * Lets the local player's living hero claim this scene item as its focus while the hero's shadow
 * overlaps the item's trigger, and releases it on exit. A hero already focused on a different item
 * is left alone. Exit clears the focus only when it is empty or is this item.
 */
namespace Solvenex
{
using UnityEngine;

public class SceneItemCollideDetector:MonoBehaviour
{
	private SceneItem item;

	// Use this for initialization
	void Start()
	{
		item = transform.parent.GetComponent<SceneItem>();
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{

	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (item == null)
		{
			return;
		}

		// When item.isHasPun is set, nothing happens unless item.photonView.isActived is true.
		if (item.isHasPun && !item.photonView.isActived)
		{
			return;
		}

		if (!item.IsCanInteraction())
		{
			return;
		}

		if (!other.gameObject.CompareTag("hero_shadow") || other.attachedRigidbody == null)
		{
			return;
		}

		Hero hero = other.attachedRigidbody.GetComponent<Hero>();
		if (hero == null)
		{
			return;
		}

		if (!hero.IsAlive)
		{
			return;
		}

		if (!hero.IsOwner)
		{
			return;
		}

		if (hero.FocusSceneItem != null && hero.FocusSceneItem != item)
		{
			return;
		}
		
		hero.FocusSceneItem = item;
	}
	
	/// <summary>
	/// Exit does not check IsAlive or IsCanInteraction. Focus is therefore released even for a dead
	/// hero or an item that is no longer interactable.
	/// </summary>
	void OnTriggerExit2D(Collider2D other)
	{
		if (item == null)
		{
			return;
		}

		if (item.isHasPun && !item.photonView.isActived)
		{
			return;
		}

		if (!other.gameObject.CompareTag("hero_shadow") || other.attachedRigidbody == null)
		{
			return;
		}

		Hero hero = other.attachedRigidbody.GetComponent<Hero>();
		if (hero == null)
		{
			return;
		}

		if (!hero.IsOwner)
		{
			return;
		}

		if (hero.FocusSceneItem == null || hero.FocusSceneItem == item)
		{
			hero.FocusSceneItem = null;
		}
	}

}
}
