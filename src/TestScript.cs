using UnityEngine;
using Solvenex;

public class TestScript : Photon.MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Tells the Photon master client that this client has finished loading its scene.
        photonView.RPC("LoadSceneOver", PhotonTargets.MasterClient);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
