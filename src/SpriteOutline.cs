/*
 * Gives a UI Image its own copy of the assigned outline material in Awake. SetOutline then pushes
 * the sprite's UV rect, the outline offset and both colors into that copy.
 */
using System;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteOutline : MonoBehaviour
{
	public Material material;

	public Color color = Color.white;

	public Color outlineColor = Color.white;

	public int outlineOffset = 2;

	private Image image;

	private void Awake()
	{
		image = GetComponent<Image>();
		// Cloning means SetOutline's changes alter only this Image, not the material asset or
		// other Images that share it.
		Material material = UnityEngine.Object.Instantiate(this.material);
		image.material = material;
	}

	public void SetOutline()
	{
		if (image == null)
		{
			image = GetComponent<Image>();
		}
		Vector4 outerUV = DataUtility.GetOuterUV(image.sprite);
		image.material.SetVector("_TexcoordRect", outerUV);
		image.material.SetInt("_OutlineOffset", outlineOffset);
		image.material.SetColor("_Color", color);
		image.material.SetColor("_OutlineColor", outlineColor);
	}
}
