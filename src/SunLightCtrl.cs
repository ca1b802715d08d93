/*
 * Each time this component is enabled, sets the Light on sunLightObj to default_intensity and
 * default_color, but only for a directional light. ExecuteLight and ResetLight apply identical
 * settings and can be called again at any time.
 */
using UnityEngine;
namespace Solvenex
{
    public class SunLightCtrl : MonoBehaviour
    {
        public GameObject sunLightObj;
        public Color default_color = Color.white;
        public float default_intensity = 0.2f;
        public Color ambient_color = Color.white;
        public float intensity = 0.4f;
        // Use this for initialization
        void OnEnable()
        {
            ExecuteLight();
        }
        public void ExecuteLight()
        {
            Light light = sunLightObj.GetComponent<Light>();
            // A missing Light or one of another type leaves the object unchanged.
            if (light == null) return;
            if (light.type != LightType.Directional) return;
            light.intensity = default_intensity;
            light.color = default_color;
        }
        public void ResetLight()
        {
            Light light = sunLightObj.GetComponent<Light>();
            if (light == null) return;
            if (light.type != LightType.Directional) return;
            light.intensity = default_intensity;
            light.color = default_color;
        }


    }
}
