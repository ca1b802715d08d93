/*
 * Shows a floating "+$n" or "-$n" label over a world object and keeps it there. Init places the
 * label's parent at the target's screen position, spawns a coin-drop effect on the target and
 * picks a left or right drop animation. Each frame, Update projects the target's world position
 * through the main camera to the screen, then back through the UI camera, and moves the parent
 * there. DestroySelf clears the target and deactivates the parent, which leaves it free for reuse
 * by MoneyValueMgr.
 */
using UnityEngine;
using UnityEngine.UI;
using OPS.Obfuscator.Attribute;


namespace Solvenex
{
	public class MoneyValue : MonoBehaviour 
	{
		private DDSystem ddSystem;
		
		public Transform target;
		
		/// <summary>
		/// Looks up the shared DDSystem on the object named "system"; Init needs its effects
		/// manager.
		/// </summary>
		void Awake () 
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
		}

		void Update () 
		{
			if(null != target) 
			{
				Vector3 vec3_1 = Camera.main.WorldToScreenPoint(target.position);
				Vector3 vec3_2 = UIMgr.Instance.uiCamera.ScreenToWorldPoint(vec3_1);
				transform.parent.position = vec3_2;
			}
		}

		public void Init (int money_value, int dir, Transform target)
		{
			this.target = target;
			Vector3 init_pos = target.position;

			GameObject effect_temp = ddSystem.effectsMgr.getEffectByName("dropMoney_effect");
			effect_temp.transform.parent = target.Find("noumenon");
			effect_temp.transform.position = target.position;
			
			Vector3 vec3_1 = Camera.main.WorldToScreenPoint(init_pos);
			Vector3 vec3_2 = UIMgr.Instance.uiCamera.ScreenToWorldPoint(vec3_1);
			// Zeroes depth only at placement; the per-frame follow in Update keeps whatever z the
			// UI camera returns.
			vec3_2.z = 0.0f;
			transform.parent.position = vec3_2;

			Animator animator = GetComponent<Animator>();
			if(dir > 0)
			{
				// Restarts the clip from normalized time 0 on layer 0, so a reused label always
				// plays from the beginning.
				animator.Play("drop_money_right", 0, 0.0f);
			}
			else
			{
				animator.Play("drop_money_left", 0, 0.0f);
			}

			// Zero and negative amounts take this branch's sign: -30 shows "-$30" and 0 shows
			// "-$0".
			if(money_value > 0)
			{
				transform.GetComponent<Text>().text = "+$"+money_value;
			}
			else
			{
				transform.GetComponent<Text>().text = "-$"+(-money_value);
			}
		}
		
		[DoNotRenameAttribute]
		public void DestroySelf()
		{
			// Clearing the target first stops Update from moving a hidden object.
			target = null;
			transform.parent.gameObject.SetActive(false);
		}
	}
}
