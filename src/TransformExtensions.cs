using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Shortcuts on Transform that the game calls as if they were Transform's own.
	/// </summary>
	public static class TransformExtensions
	{
		/// <summary>
		/// Sets only the x of the local scale (the facing of a sprite is its sign).
		/// </summary>
		public static void SetLocalScaleX(this Transform transform, float x)
		{
			Vector3 scale = transform.localScale;
			scale.x = x;
			transform.localScale = scale;
		}
	}
}
