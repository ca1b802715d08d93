/*
 * Each frame passes hide_sign's vertical viewport position (0 at the bottom of the main camera's
 * view, 1 at the top) to the _Down_y material property of hide_body and of every sprite below it.
 */
using UnityEngine;

namespace Solvenex
{
public class GateHide : MonoBehaviour {
	public Transform hide_sign;
	public Transform hide_body;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (null == hide_sign || null == hide_body) {
			return;
		}
		Vector3 p = Camera.main.WorldToViewportPoint (hide_sign.position);
		float down_y = p.y;

		SetClipY (hide_body, down_y);
	}

	private void SetClipY(Transform t, float y)
	{
		SpriteRenderer sr = t.GetComponent<SpriteRenderer> ();
		if (null != sr) {
			sr.material.SetFloat ("_Down_y", y);
		}

		for (int i = 0; i < t.childCount; i++) {
			Transform child_t = t.GetChild (i);
			SetClipY (child_t, y);

		}
	}
}
}
