/*
 * Drives a fill shader on the SpriteRenderer's material. SetMaterialPara, run from Start, writes
 * the sprite's UV rect, the fill method, an origin code, a centre-and-start-line vector, the
 * clockwise flag and the fill amount into the material. Afterwards the fillAmount setter updates
 * only the amount. Changing fillMethod, fillOrigin or clockwise has no visible effect until
 * SetMaterialPara runs again.
 */
using UnityEngine;
using UnityEngine.Sprites;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFilled : MonoBehaviour
{
	/// <summary>
	/// Each value is written as an int to _FillMethod, so reordering the members changes the
	/// numbers the material receives.
	/// </summary>
	public enum FilledMethod
	{
		Horizontal,
		Vertical,
		Radial_90,
		Radial_180,
		Radial_360,
		TwoSide
	}

	/// <summary>
	/// SetMaterialPara writes origin codes equal to these values; for example, TopLeft is 6 and
	/// LeftAndRight is 4.
	/// </summary>
	public enum FilledDirection
	{
		Top,
		Bottom,
		Left,
		Right,
		LeftAndRight,
		TopAndBottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	/// <summary>
	/// Private and without SerializeField, so Unity does not save it with the object; it starts as
	/// Horizontal (0) unless code sets fillMethod.
	/// </summary>
	private FilledMethod m_fillMethod;

	private float m_fillAmount = 1f;

	/// <summary>
	/// Each method reacts only to certain origins, such as Left or Right for Horizontal. Any other
	/// origin leaves _FillOrigin and _CenterAndStartLine at whatever the material already held.
	/// </summary>
	public FilledDirection fillOrigin;

	public bool clockwise;

	private SpriteRenderer spriteRenderer;

	/// <summary>
	/// Only stores the value; call SetMaterialPara afterwards to push it to the material.
	/// </summary>
	public FilledMethod fillMethod
	{
		get
		{
			return m_fillMethod;
		}
		set
		{
			m_fillMethod = value;
		}
	}

	/// <summary>
	/// Before Start has cached spriteRenderer, setting this only stores the value. SetMaterialPara
	/// then writes it as its last step.
	/// </summary>
	public float fillAmount
	{
		get
		{
			return m_fillAmount;
		}
		set
		{
			m_fillAmount = value;
			if (spriteRenderer != null)
			{
				spriteRenderer.material.SetFloat("_FillAmount", m_fillAmount);
			}
		}
	}

	/// <summary>
	/// Caches the renderer first, because SetMaterialPara and the fillAmount setter both depend on
	/// it.
	/// </summary>
	private void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		SetMaterialPara();
	}

	public void SetMaterialPara()
	{
		if (spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		Material sharedMaterial = spriteRenderer.sharedMaterial;
		// Returns early when no material is assigned. Otherwise the next step switches to
		// renderer.material, which Unity clones per renderer, so these settings touch only this
		// sprite.
		if (sharedMaterial == null)
		{
			return;
		}
		sharedMaterial = spriteRenderer.material;
		// Gives the sprite's UV bounds within its texture as (xMin, yMin, xMax, yMax). These
		// differ from (0,0,1,1) when the sprite is packed in an atlas.
		Vector4 outerUV = DataUtility.GetOuterUV(spriteRenderer.sprite);
		sharedMaterial.SetVector("_TexcoordRect", outerUV);
		sharedMaterial.SetInt("_FillMethod", (int)m_fillMethod);
		// For Horizontal, Vertical and the Radial_90 and Radial_180 cases, xy of the vector is the
		// point of the unit square named by the origin. For example, BottomRight gives (1,0) and
		// Top gives (0.5,1).
		switch (fillMethod)
		{
		case FilledMethod.Horizontal:
			if (fillOrigin == FilledDirection.Left)
			{
				sharedMaterial.SetInt("_FillOrigin", 2);
				Vector4 value = new Vector4(0f, 0.5f, 0f, 0f);
				sharedMaterial.SetVector("_CenterAndStartLine", value);
			}
			else if (fillOrigin == FilledDirection.Right)
			{
				sharedMaterial.SetInt("_FillOrigin", 3);
				Vector4 value2 = new Vector4(1f, 0.5f, 0f, 0f);
				sharedMaterial.SetVector("_CenterAndStartLine", value2);
			}
			break;
		case FilledMethod.Vertical:
			if (fillOrigin == FilledDirection.Top)
			{
				sharedMaterial.SetInt("_FillOrigin", 0);
				Vector4 value3 = new Vector4(0.5f, 1f, 0f, 0f);
				sharedMaterial.SetVector("_CenterAndStartLine", value3);
			}
			else if (fillOrigin == FilledDirection.Bottom)
			{
				sharedMaterial.SetInt("_FillOrigin", 1);
				Vector4 value4 = new Vector4(0.5f, 0f, 0f, 0f);
				sharedMaterial.SetVector("_CenterAndStartLine", value4);
			}
			break;
		// In both radial cases with a corner or edge origin, clockwise changes only the z and w
		// components; xy stays fixed.
		case FilledMethod.Radial_90:
			if (fillOrigin == FilledDirection.BottomLeft)
			{
				sharedMaterial.SetInt("_FillOrigin", 8);
				Vector4 value5 = new Vector4(0f, 0f, 0f, 1f);
				if (!clockwise)
				{
					value5 = new Vector4(0f, 0f, 1f, 0f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value5);
			}
			else if (fillOrigin == FilledDirection.BottomRight)
			{
				sharedMaterial.SetInt("_FillOrigin", 9);
				Vector4 value6 = new Vector4(1f, 0f, 1f, 1f);
				if (!clockwise)
				{
					value6 = new Vector4(1f, 0f, 0f, 0f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value6);
			}
			else if (fillOrigin == FilledDirection.TopLeft)
			{
				sharedMaterial.SetInt("_FillOrigin", 6);
				Vector4 value7 = new Vector4(0f, 1f, 1f, 1f);
				if (!clockwise)
				{
					value7 = new Vector4(0f, 1f, 0f, 0f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value7);
			}
			else if (fillOrigin == FilledDirection.TopRight)
			{
				sharedMaterial.SetInt("_FillOrigin", 7);
				Vector4 value8 = new Vector4(1f, 1f, 1f, 0f);
				if (!clockwise)
				{
					value8 = new Vector4(1f, 1f, 0f, 1f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value8);
			}
			break;
		case FilledMethod.Radial_180:
			if (fillOrigin == FilledDirection.Left)
			{
				sharedMaterial.SetInt("_FillOrigin", 2);
				Vector4 value9 = new Vector4(0f, 0.5f, 0f, 1f);
				if (!clockwise)
				{
					value9 = new Vector4(0f, 0.5f, 0f, 0f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value9);
			}
			else if (fillOrigin == FilledDirection.Right)
			{
				sharedMaterial.SetInt("_FillOrigin", 3);
				Vector4 value10 = new Vector4(1f, 0.5f, 0f, 0f);
				if (!clockwise)
				{
					value10 = new Vector4(1f, 0.5f, 0f, 1f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value10);
			}
			else if (fillOrigin == FilledDirection.Top)
			{
				sharedMaterial.SetInt("_FillOrigin", 0);
				Vector4 value11 = new Vector4(0.5f, 1f, 1f, 1f);
				if (!clockwise)
				{
					value11 = new Vector4(0.5f, 1f, 0f, 1f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value11);
			}
			else if (fillOrigin == FilledDirection.Bottom)
			{
				sharedMaterial.SetInt("_FillOrigin", 1);
				Vector4 value12 = new Vector4(0.5f, 0f, 0f, 0f);
				if (!clockwise)
				{
					value12 = new Vector4(0.5f, 0f, 1f, 0f);
				}
				sharedMaterial.SetVector("_CenterAndStartLine", value12);
			}
			break;
		// Every origin here uses the centre (0.5,0.5) for xy, and clockwise does not alter the
		// vector.
		case FilledMethod.Radial_360:
			if (fillOrigin == FilledDirection.Left)
			{
				sharedMaterial.SetInt("_FillOrigin", 2);
				Vector4 value13 = new Vector4(0.5f, 0.5f, 0f, 0.5f);
				sharedMaterial.SetVector("_CenterAndStartLine", value13);
			}
			else if (fillOrigin == FilledDirection.Right)
			{
				sharedMaterial.SetInt("_FillOrigin", 3);
				Vector4 value14 = new Vector4(0.5f, 0.5f, 1f, 0.5f);
				sharedMaterial.SetVector("_CenterAndStartLine", value14);
			}
			else if (fillOrigin == FilledDirection.Top)
			{
				// spriteRenderer.material returns the same instance already held in
				// sharedMaterial, so this writes to the same material as the other branches.
				spriteRenderer.material.SetInt("_FillOrigin", 0);
				Vector4 value15 = new Vector4(0.5f, 0.5f, 0.5f, 1f);
				spriteRenderer.material.SetVector("_CenterAndStartLine", value15);
			}
			else if (fillOrigin == FilledDirection.Bottom)
			{
				sharedMaterial.SetInt("_FillOrigin", 1);
				Vector4 value16 = new Vector4(0.5f, 0.5f, 0.5f, 0f);
				sharedMaterial.SetVector("_CenterAndStartLine", value16);
			}
			break;
		// Both origins send the same centre vector; only the _FillOrigin code of 5 or 4 tells them
		// apart.
		case FilledMethod.TwoSide:
			if (fillOrigin == FilledDirection.TopAndBottom)
			{
				sharedMaterial.SetInt("_FillOrigin", 5);
				Vector4 value17 = new Vector4(0.5f, 0.5f, 0f, 0f);
				spriteRenderer.material.SetVector("_CenterAndStartLine", value17);
			}
			else if (fillOrigin == FilledDirection.LeftAndRight)
			{
				sharedMaterial.SetInt("_FillOrigin", 4);
				Vector4 value18 = new Vector4(0.5f, 0.5f, 0f, 0f);
				sharedMaterial.SetVector("_CenterAndStartLine", value18);
			}
			break;
		}
		// The flag is sent as 1 or 0 because it is stored as an int material property.
		int value19 = (clockwise ? 1 : 0);
		sharedMaterial.SetInt("_Clockwise", value19);
		// The amount is written last, so it is pushed even for combinations that matched no origin
		// branch.
		sharedMaterial.SetFloat("_FillAmount", fillAmount);
	}
}
