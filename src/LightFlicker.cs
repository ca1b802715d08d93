/*
 * Makes the attached light pulse between its min and max range and intensity once per interval,
 * skipping frames while the light is disabled.
 */
using UnityEngine;

namespace Solvenex
{
public class LightFlicker : MonoBehaviour {
	public float interval = 1.0f;
	public float max_range;
	public float min_range;
	public float max_intensity;
	public float min_intensity;

	private float cur_range;
	private float cur_intensity;
	private float light_timer;
	private Light light;
	// Use this for initialization
	void Start () {
		this.light = this.GetComponent<Light> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (!this.light.enabled) {
			return;
		}
		this.light_timer += Time.deltaTime;
		if (this.light_timer > this.interval) {
			this.light_timer = 0.0f;
		}
		if (this.light_timer < this.interval / 2.0f) {
			// The first half rises on a sine: with min_range 2, max_range 4 and interval 1, timer
			// 0 gives 2 and timer 0.5 gives 4.
			float value_range = Mathf.Sin (Mathf.PI * this.light_timer / this.interval) * (max_range - min_range) + this.min_range;
			float value_intensity = Mathf.Sin (Mathf.PI * this.light_timer / this.interval) * (max_intensity - min_intensity) + this.min_intensity;
			this.light.range = value_range;
			this.light.intensity = value_intensity;

		} else {
			// The second half falls from max back to min: timer 0.5 gives sin(pi) = 0, so 4, and
			// timer 1 gives sin(1.5pi) = -1, so 2.
			float light_range = Mathf.Sin ((Mathf.PI / 2.0f) + Mathf.PI * this.light_timer / this.interval) * (max_range - min_range) + max_range;
			float light_intensity = Mathf.Sin ((Mathf.PI / 2.0f) + Mathf.PI * this.light_timer / this.interval) * (max_intensity - min_intensity) + max_intensity;
			this.light.range = light_range;
			this.light.intensity = light_intensity;
		}
	}
}
}
