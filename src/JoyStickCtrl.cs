/*
 * Drives controller vibration over a set time when the game setting allows it. Each public
 * overload checks isShakeJoystick and starts a timer coroutine, either for all InControl devices
 * or for one device. The coroutine keeps the motors on every frame and sets them to zero once the
 * time runs out. The hardValue overloads convert a strength level into a motor value first.
 */
using UnityEngine;
using System.Collections;
using OPS.Obfuscator.Attribute;
/// <summary>
/// 处理手柄震动
/// </summary>
namespace Solvenex{
public class JoystickCtrl : MonoBehaviour {

	/// <summary>
	/// Strong vibration at 0.85 on both motors for every device, lasting 0.3 s unless shakeTime
	/// says otherwise.
	/// </summary>
	[DoNotRename]
	public void ShakeJoystick(float shakeTime = 0.3f){
		if(GameSettingMgr.singleton.isShakeJoystick){
			StopCoroutine("ShakeJoystickTimer");
			StartCoroutine(ShakeJoystickTimer(shakeTime,0.85f,0.85f));
		}
	}
	
	public void SoftShakeJoystick(float shakeTime = 0.3f){
		if(GameSettingMgr.singleton.isShakeJoystick){
			StopCoroutine("ShakeJoystickTimer");
			StartCoroutine(ShakeJoystickTimer(shakeTime,0.45f,0.45f));
		}
	}
	
	[DoNotRename]
	public void ShakeJoystick(float shakeTime, float leftMotor, float rightMotor) {
		if(GameSettingMgr.singleton.isShakeJoystick){
			StopCoroutine("ShakeJoystickTimer");
			StartCoroutine(ShakeJoystickTimer(shakeTime,leftMotor,rightMotor));
		}
	}
	
	[DoNotRename]
	public void ShakeJoystick(float shakeTime, int hardValue) {
		if(GameSettingMgr.singleton.isShakeJoystick){
			// A linear scale: level 1 gives 0.3, level 4 gives about 0.73, and level 8 gives 1.3.
			float value = (hardValue-1)/7f+0.3f;
			ShakeJoystick(shakeTime,value,value);
		}
	}
	
	/// <summary>
	/// Time is counted with unscaledDeltaTime, so the vibration still ends while the game is
	/// paused. Motors are set at least once even when shakeTime is 0.
	/// </summary>
	private IEnumerator ShakeJoystickTimer(float shakeTime, float leftMotor, float rightMotor) {
		float timer = 0;
		
		while (true) {
			timer += Time.unscaledDeltaTime;
			for(int i = 0; i < InControl.InputManager.Devices.Count; i++) {
				var inputDevice = InControl.InputManager.Devices[i];
				if(inputDevice != null) {
					inputDevice.Vibrate(leftMotor, rightMotor);
				}
			}
			if(timer >= shakeTime) {
				for(int i = 0; i < InControl.InputManager.Devices.Count; i++) {
					var inputDevice = InControl.InputManager.Devices[i];
					if(inputDevice != null) {
						inputDevice.Vibrate(0.0f, 0.0f);
					}
				}
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
	}
	
	[DoNotRename]
	public void ShakeJoystick(InControl.InputDevice device,float shakeTime = 0.3f){
		if(GameSettingMgr.singleton.isShakeJoystick){
			StopCoroutine("ShakeJoystickTimer");
			StartCoroutine(ShakeJoystickTimer(device,shakeTime,0.85f,0.85f));
		}
	}
	
	public void SoftShakeJoystick(InControl.InputDevice device,float shakeTime = 0.3f){
		if(GameSettingMgr.singleton.isShakeJoystick){
			StopCoroutine("ShakeJoystickTimer");
			StartCoroutine(ShakeJoystickTimer(device,shakeTime,0.45f,0.45f));
		}
	}
	
	[DoNotRename]
	public void ShakeJoystick(InControl.InputDevice device,float shakeTime, float leftMotor, float rightMotor) {
		if(GameSettingMgr.singleton.isShakeJoystick){
			StopCoroutine("ShakeJoystickTimer");
			StartCoroutine(ShakeJoystickTimer(device,shakeTime,leftMotor,rightMotor));
		}
	}
	
	[DoNotRename]
	public void ShakeJoystick(InControl.InputDevice device,float shakeTime, int hardValue) {
		if(GameSettingMgr.singleton.isShakeJoystick){
			float value = (hardValue-1)/7f+0.3f;
			ShakeJoystick(device,shakeTime,value,value);
		}
	}
	
	/// <summary>
	/// The same loop for a single device. A null device just lets the timer run out.
	/// </summary>
	private IEnumerator ShakeJoystickTimer(InControl.InputDevice device,float shakeTime, float leftMotor, float rightMotor) {
		float timer = 0;
		while (true) {
			timer += Time.unscaledDeltaTime;
			if(device != null) {
				device.Vibrate(leftMotor, rightMotor);
			}
			if(timer >= shakeTime) {
				if(device != null) {
					device.Vibrate(0.0f, 0.0f);
				}
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
	}
	
	/// <summary>
	/// 停止震动，延迟调用。
	/// </summary>
	public void StopShakeJoystick(){
		// Sets every device's motors to zero once. A timer coroutine that is still running sets
		// them again on its next frame.
		if(InControl.InputManager.Devices == null)
			return;
		foreach(var inputDevice in InControl.InputManager.Devices){
			inputDevice.Vibrate(0.0f, 0.0f);
		}
	}
}
}
