/*
 * Base for NPCs the player controls through input events. PlayerCtrl subscribes the NPC to
 * InputListeningSub, switches the menu input to game buttons and sets the input layer to Listener.
 * From then on, onNotify routes button presses and releases to overridable hooks. PlayerEndCtrl
 * unsubscribes, and OnDestroy unsubscribes as well.
 */
using UnityEngine;

namespace Solvenex
{
	public class StoryNPC : Creature, Observer
	{
		protected bool isUseJoystick = false;

		public StoryNPC() : base() { }

		protected override void Start()
		{
			base.Start ();
			// A joystick counts only if the first reported name is non-empty, since Unity can list
			// empty names for disconnected pads.
			if (Input.GetJoystickNames ().Length > 0 && Input.GetJoystickNames ()[0] != string.Empty) {
				isUseJoystick = true;
			} else {
				isUseJoystick = false;
			}
		}

		public void onNotify(ObEvent obEvent)
		{
			switch (obEvent.type) {
			case ObEventType.ButtomWasPressed:
				InputListeningData iptListenData = (InputListeningData)obEvent.obj;
				ButtomPressed (iptListenData.input_key);
				break;
			case ObEventType.ButtomReleased:
				InputListeningData iptListenDataRlsed = (InputListeningData)obEvent.obj;
				ButtomReleased (iptListenDataRlsed.input_key);
				break;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy ();
			ClearSelfFromSub ();
		}

		public void ClearSelfFromSub()
		{
			InputListeningSub.GetInstance ().removeObserver (this);
		}

		// Player Ctrl
		protected virtual void ButtomPressed(InputController.KeyType key) { }
		protected virtual void ButtomReleased(InputController.KeyType key) { }


		public virtual void PlayerCtrl() 
		{
			InputListeningSub.GetInstance ().addObserver (this);
			this.ddSystem.menuInputCtrl.SetGameButtom ();
			this.ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
		}

		public virtual void PlayerEndCtrl() 
		{
			InputListeningSub.GetInstance ().removeObserver (this);
		}
	}

}
