/*
 * Moves a bite effect with its bait entity, 0.15 above it and shifted in x by the bait's getDir(),
 * until StopUpdatePos ends the following. Every frame it turns the hole's sign_clip position into
 * viewport coordinates and writes that y as _Down_y into the material of body and all its
 * descendants.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
public class SharkBiteObj : MonoBehaviour {
	[System.NonSerialized]
	public Entity bait_obj;

	private bool isUpdatePos = true;

	private Transform body;
	private Transform hide_sign;

	void Start() {
		body = transform.Find("noumenon/body");
		hide_sign = transform.Find("noumenon/hole/sign_clip");
	}
	
	void Update() {
		if(isUpdatePos && bait_obj != null)
		{
			Vector3 v = bait_obj.transform.position;
			v.y += 0.15f;
			v.x += bait_obj.getDir();
			transform.position = v;
		}
		UpdateClipSprite();
	}

	[DoNotRename]
	private void StopUpdatePos()
	{
		isUpdatePos = false;
	}

	[DoNotRename]
	private void DestroyBait()
	{
		Destroy(bait_obj.gameObject);
	}

	private void UpdateClipSprite()
	{
		Vector3 p = Camera.main.WorldToViewportPoint(hide_sign.position);

		float yn = p.y;

		SetClipY(body, yn);
	}

	private void SetClipY(Transform t, float y)
	{
		SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
		if(sr != null)
		{
			// Reading material gives this renderer its own material instance, so the value affects
			// only this object.
			sr.material.SetFloat("_Down_y", y);
		}
		for(int i = 0; i < t.childCount; i ++)
		{
			Transform tt = t.GetChild(i);
			SetClipY(tt, y);
		}
	}
}

}
