/*
 * Passes each image its camera renders through the assigned material via Graphics.Blit, in edit
 * mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteBlend : MonoBehaviour
{
	public Shader shader;

	public Material material;

	private void Start()
	{
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}
}
