/*
 * Base for treasure props; Start and PickUp both fetch the Props component if it is not set yet,
 * and Start finds DDSystem on the object named "system".
 */
using UnityEngine;

namespace Solvenex{
	public class PropTreasure : Photon.MonoBehaviour {
		protected DDSystem ddSystem;
		protected Props props;

		protected virtual void Start(){
			if(props==null)
				props = GetComponent<Props>();
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
		}

		protected virtual void PickUp(){
			if(props==null)
				props = GetComponent<Props>();
		}
	}
}
