/*
 * Moves the object toward a target transform each frame, faster when farther away. When it gets
 * within 0.3 units it spawns a money-pickup effect, parented to the target at a random x/z offset,
 * and destroys itself. It also destroys itself at once if the target is null.
 */
using UnityEngine;

namespace Solvenex{
	public class CoinFlying : MonoBehaviour {
		[System.NonSerialized] public Transform target = null;
		private DDSystem ddSystem;
		private float speed = 3f;
		
		void Start () {
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			Debug.LogError ("CoinFlying");
		}
		
		void Update () {
			if(target == null){
				GameObject.Destroy(this.gameObject);
				return;
			}
			Vector3 target_p = target.localPosition;
			Vector3 temp_p = target_p - this.transform.localPosition;
			Vector3 move = temp_p;
			float distance = move.magnitude;
			if (distance < 0.3f) {
				GameObject go = ddSystem.effectsMgr.getEffectByName("getMoneyEffect");
				go.transform.parent = target;
				Vector3 p = Vector3.zero;
				p.x = Random.Range(-0.5f,0.5f);
				p.z = Random.Range(-0.5f,0.5f);
				go.transform.localPosition = p;
				GameObject.Destroy(this.gameObject);
				return;
			}
			// Speed grows with the remaining distance: at 0.3 units it is 3 × 0.5 = 1.5 per
			// second, and at 1.3 units it is 3 × 1.5 = 4.5.
			float real_speed = speed * (0.5f + (distance - 0.3f)/1f);
			move = move.normalized * real_speed * Time.deltaTime;
			temp_p = this.transform.localPosition;
			// Only x and y are advanced, so z keeps its current value.
			temp_p.x = this.transform.localPosition.x + move.x;
			temp_p.y = this.transform.localPosition.y + move.y;
			this.transform.localPosition = temp_p;
		}
	}
}
