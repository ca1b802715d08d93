/*
 * Logs and switches the global game state to Play when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;
using Solvenex;

public class TestSetPlay : MonoBehaviour {

	void Start () {
        Debug.Log("Set Game State = Play");
        GameStateController.getsSingleton().setGameState(GameState.Play);
	}
	
	void Update () {
		
	}
}
