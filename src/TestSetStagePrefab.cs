/*
 * Component with empty Start and Update, so adding it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Solvenex;

public class TestSetStagePrefab : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
