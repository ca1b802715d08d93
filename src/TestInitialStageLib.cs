/*
 * Holds a stage library path for the Inspector; Start and Update have empty bodies.
 */
using UnityEngine;

public class TestInitialStageLib : MonoBehaviour {
    public string stage_lib_path;

    void Start () {

    }

    void Update () {

    }
}
