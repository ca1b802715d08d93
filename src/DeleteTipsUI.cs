/*
 * Unity component whose Start and Update are both empty, so it does nothing.
 */
using UnityEngine;

public class DeleteTipsUI : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
