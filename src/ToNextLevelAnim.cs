using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
/// <summary>
/// Keeps this animation centred on the camera in the z = 0 plane during a level transition.
/// </summary>
public class ToNextLevelAnim : MonoBehaviour {
	private DDSystem ddSystem;

	// Use this for initialization
	void Start () {
		this.ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = this.ddSystem.camCtrl.transform.position;
		pos.z = 0f;
		this.transform.position = pos;
	}

	[DoNotRename]
	private void EvtAnimEnd()
	{
		this.ddSystem.stageCtrl.ToNextLevelCallBack ();
	}
}
}
