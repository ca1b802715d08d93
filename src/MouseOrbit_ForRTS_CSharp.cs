/*
 * Drives an RTS-style camera from the mouse every frame: left-drag pans it over the ground, the
 * scroll wheel moves it along its view, and right-drag orbits it around a point ahead. The
 * distance field ties zoom and orbit together, because orbiting finds its pivot that far ahead.
 */
using UnityEngine;

public class MouseOrbit_ForRTS_CSharp : MonoBehaviour
{
    public float ZoomSpeed = 10;
    public float MovingSpeed = 0.5f;
    public float RotateSpeed = 1.0f;
    public float distance = 5.0f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        //摄像机移动
        if (Input.GetMouseButton(0))
        {
            Quaternion rot;
            float axisX = Input.GetAxis("Mouse X") * MovingSpeed;
            float axisZ = Input.GetAxis("Mouse Y") * MovingSpeed;
            // Uses the yaw alone, so panning stays level however far the camera is pitched.
            rot = Quaternion.Euler(0, this.transform.rotation.eulerAngles.y, 0);
            this.transform.position = rot * new Vector3(-1 * axisX, 0, -1 * axisZ) + this.transform.position;
        }
        //镜头位置远近
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // Scrolling 0.1 with ZoomSpeed 10 gives axis -1: the camera moves 1 unit forward and
            // distance falls from 5 to 4.
            float axis = -Input.GetAxis("Mouse ScrollWheel") * ZoomSpeed;
            transform.Translate(0, 0, -axis);
            distance += axis;
        }
        //镜头视角朝向
        if (Input.GetMouseButton(1))
        {
            float axisX = Input.GetAxis("Mouse X") * RotateSpeed;
            float axisY = -Input.GetAxis("Mouse Y") * RotateSpeed;
            // The pivot is found before rotating and the camera is put back distance behind it
            // afterwards, so the view turns around that point.
            Vector3 position = this.transform.rotation * new Vector3(0, 0, distance) + this.transform.position;
            transform.Rotate(0f, axisX, 0f, Space.World);
            transform.Rotate(axisY, 0f, 0f);
            this.transform.position = this.transform.rotation * new Vector3(0, 0, -distance) + position;
        }
    }
}
