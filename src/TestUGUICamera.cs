/*
 * Logs, as a warning at start-up, the main camera's viewport coordinates for the world image: x
 * and y run from 0 to 1 across the screen, and z is the depth.
 */
using UnityEngine;
using Solvenex;

public class TestUGUICamera : MonoBehaviour {
    public Transform ui_image;
    public Transform world_image;
    public Transform ui_root;
    public Camera main_camera;
	void Start () {
        Canvas canvas = ui_root.GetComponent<Canvas>();
        Vector3 uipoint = main_camera.WorldToViewportPoint(world_image.position);
        Debug.LogWarning(uipoint);
    }
}
