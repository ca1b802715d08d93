using UnityEngine;

public class TestRebindPrefab : MonoBehaviour {
	public GameObject prefab_obj;
	// Use this for initialization
	void Awake () {

    }

    void Start () {
		
	}
}
