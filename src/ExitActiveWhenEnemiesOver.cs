/*
 * Each frame enables the exit's BoxCollider2D only while the current stage's monster layer has no
 * child objects, so the exit becomes usable once every monster object under that layer is gone.
 */
using UnityEngine;

namespace Solvenex
{
public class ExitActiveWhenEnemiesOver : MonoBehaviour {
	private DDSystem ddSystem;
	private BoxCollider2D exit_collider;

	// Use this for initialization
	void Start () {
		this.exit_collider = this.GetComponent<BoxCollider2D> ();
		this.ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();

	}
	
	// Update is called once per frame
	void Update () {
		Transform monster_layer = this.ddSystem.stageCtrl.cur_stage.monster_layer;
		int monster_count = monster_layer.childCount;
		if (monster_count == 0) {
			this.exit_collider.enabled = true;
		} else {
			this.exit_collider.enabled = false;
		}
	}
}
}
