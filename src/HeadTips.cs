/*
 * Places a player-number marker (1P to 4P) on a sprite and flips it to match a character's facing.
 * SetTips picks the sprite and remembers the character. After that, Update switches the marker's
 * scale between normal_vec and turn_vec. Both vectors are not serialized, so code must set them
 * before the flip does anything useful.
 */
using System;
using UnityEngine;

public class HeadTips : MonoBehaviour
{
	public Sprite sprite_1p;
	public Sprite sprite_2p;
	public Sprite sprite_3p;
	public Sprite sprite_4p;

	[NonSerialized]
	public Vector3 normal_vec;

	[NonSerialized]
	public Vector3 turn_vec;

	private Transform character;

	public enum PlayerNum
	{
		Player_1,
		Player_2,
		Player_3,
		Player_4
	}

	private void Start()
	{
	}

	public void SetTips(PlayerNum player_num, Transform character)
	{
		this.character = character;

		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

		switch (player_num)
		{
		case PlayerNum.Player_1:
			spriteRenderer.sprite = sprite_1p;
			break;
		case PlayerNum.Player_2:
			spriteRenderer.sprite = sprite_2p;
			break;
		case PlayerNum.Player_3:
			spriteRenderer.sprite = sprite_3p;
			break;
		case PlayerNum.Player_4:
			spriteRenderer.sprite = sprite_4p;
			break;
		}
	}

	private void Update()
	{
		// Until SetTips supplies a character, or after that object is destroyed, the marker keeps
		// its current scale.
		if (!(character == null))
		{
			// A negative x scale on the character means it is mirrored, so the marker takes
			// turn_vec.
			if (character.localScale.x < 0f)
			{
				transform.localScale = turn_vec;
			}
			else
			{
				transform.localScale = normal_vec;
			}
		}
	}
}
