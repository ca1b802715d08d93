using UnityEngine;

/// <summary>
/// One sprite of an outlined object, with the layer and material it had before the outline, so
/// that they can be put back.
/// </summary>
public class OutLineSpriteData
{
	public SpriteRenderer renderer;
	public int originalLayer;
	public Material originalMaterial;
	public GameObject gameObject;
}
