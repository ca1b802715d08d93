/*
 * Rebinds controllers when switching between menus and gameplay. Each method clears the current
 * bindings through the system object's inputCtrl, then binds each controller in type_list, passing
 * true only when exactly one controller is listed. With no controllers listed, the menu falls back
 * to Controller_1, while gameplay binds none.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
/// <summary>
/// 手柄设备绑定，系统GoMenuInput赋值，部分共用的直接赋值，部分通过InputController绑定到对应的位置
/// </summary>
public class MenuInputCtrl : MonoBehaviour {
	DDSystem ddSystem = null;
	
	/// <summary>
	/// Both setters use ddSystem, so they must not be called before this lookup runs.
	/// </summary>
	void Start () {
		ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
	}
	
	/// <summary>
	/// 菜单界面的按键设置
	/// </summary>
	public void SetMenuButtom() {
		List <ControllerType> list = GameSettingMgr.singleton.type_list;
		ddSystem.inputCtrl.ClearBind(false);
		if (list.Count > 0) {
			for (int i = 0; i < list.Count; ++i) {
				if (list.Count > 1) {
					ddSystem.inputCtrl.SetMenuButtomSetting(list[i], false);
				} else {
					ddSystem.inputCtrl.SetMenuButtomSetting(list[i], true);
				}
			}
		} else {
			ddSystem.inputCtrl.SetMenuButtomSetting(ControllerType.Controller_1, true);
		}
	}
	
	/// <summary>
	/// 游戏内按键设置
	/// </summary>
	public void SetGameButtom() {
		List <ControllerType> list = GameSettingMgr.singleton.type_list;
		
		ddSystem.inputCtrl.ClearBind(true);
		
		for (int i = 0; i < list.Count; ++i) {
			if (list.Count > 1) {
				ddSystem.inputCtrl.SetInputDevice(list[i], false);
			} else {
				ddSystem.inputCtrl.SetInputDevice(list[i], true);
			}
		}
	}
}
}
