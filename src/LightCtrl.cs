/*
 * Turns on this object's Light, if it has one, on Awake; ExecuteLight and ResetLight both just
 * enable it again.
 */
using UnityEngine;
namespace Solvenex
{
    public class LightCtrl : MonoBehaviour {

    // Use this for initialization
    void Awake ()
    {
        ExecuteLight();
    }
    public void ExecuteLight()
    {
        Light light = GetComponent<Light>();
        if (light != null) light.enabled = true;
    }
    public void ResetLight()
    {
        Light light = GetComponent<Light>();
        if (light != null) light.enabled = true;
    }


}
}
