/*
 * Drives a scripted cutscene of a goblin tank with a per-frame state machine. It fires once, waits
 * one second, then starts the move and push animations. From then on the tank and camera drift
 * left and dust effects spawn at random intervals. Every frame it also repositions a trailing
 * character and destroys nearby temporary objects.
 */
using UnityEngine;

namespace Solvenex
{
public class VideoGoblinTank : MonoBehaviour
{
	public Animator tank_animator;
	public Animator king_animator;
	public Animator d1_animator;
	public Animator d2_animator;
	public Animator d3_animator;
	public Transform character_transform; 
	public Transform main_camera;
	
	private int state;
	private float m_timer;
	private DDSystem ddSystem;
	
	// Use this for initialization
	void Start () 
	{
		ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// State 0 runs for one frame: it starts the fire animation and a 1-second wait.
		if (state == 0)
		{
			state = 1;
			m_timer = 1f;
			tank_animator.Play("fire", 0, 0f);
		}
		else if (state == 1)
		{
			m_timer -= Time.deltaTime;
			if (m_timer < 0f)
			{
				state = 2;
				tank_animator.Play("move", 0, 0f);
				king_animator.Play("excited", 0, 0f);
				d1_animator.Play("pushHeavily", 0, 0f);
				d2_animator.Play("pushHeavily", 0, 0f);
				d3_animator.Play("pushHeavily", 0, 0f);
			}
		}
		else if (state == 2)
		{
			Vector3 tmp = transform.localPosition;
			// The tank moves left at 3.5 units/s while the camera follows at only 0.8, so the tank
			// pulls ahead of the view.
			tmp.x -= Time.deltaTime * 3.5f;
			transform.localPosition = tmp;
			
			Vector3 tmp1 = main_camera.localPosition;
			tmp1.x -= Time.deltaTime * 0.8f;
			main_camera.localPosition = tmp1;
			
			m_timer -= Time.deltaTime;
			
			if (m_timer < 0f)
			{
				// Every 0.15–0.3 seconds, three running effects appear 1.5–1.8 units below the
				// tank: one behind it, one near its x and one ahead of it.
				m_timer = Random.Range(0.15f, 0.3f);
				GameObject obj1 = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition, 5);
				GameObject obj2 = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition, 5);
				GameObject obj3 = ddSystem.effectsMgr.getEffectByName("runningEffect", transform.localPosition, 5);
				
				obj1.transform.localPosition = new Vector3(tmp.x - Random.Range(1.5f, 3f), tmp.y - Random.Range(1.5f, 1.8f));
				obj2.transform.localPosition = new Vector3(tmp.x + Random.Range(-1.5f, 1.5f), tmp.y - Random.Range(1.5f, 1.8f));
				obj3.transform.localPosition = new Vector3(tmp.x + Random.Range(1.5f, 3f), tmp.y - Random.Range(1.5f, 1.8f));
			}
		}
		
		Vector3 tmp2 = character_transform.localPosition;
		// Re-rolled every frame, so the character jitters 15–20.5 units left of the tank and ±1.5
		// on y.
		tmp2.x = transform.localPosition.x - Random.Range(15f, 20.5f);
		tmp2.y = transform.localPosition.y + Random.Range(-1.5f, 1.5f);
		character_transform.localPosition = tmp2;
		
		for (int i = 0; i < ddSystem.stageCtrl.cur_stage.temp_objs_layer.childCount; ++i)
		{
			Transform obj = ddSystem.stageCtrl.cur_stage.temp_objs_layer.GetChild(i);
			if (obj.name.Contains("Bomb"))
				continue;
			
			// Destroys every non-Bomb temporary object whose x lies right of the point 3.2 units
			// left of the tank. Destroy takes effect after the frame, so the child indices stay
			// valid during the loop.
			if ((obj.localPosition.x) > (transform.localPosition.x - 3.2f))
			{
				Destroy(obj.gameObject);
			}
		}
	}
} // class

} // namespace
