using System;
using InControl;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// "pad N [CONTROL [frames]]": presses a control (an InputControlType name) of gamepad N (1 for the
    /// first), plugging in pads up to N first; with no control it only plugs them in (the menus bind
    /// the pads there are when they open). The game binds a pad seat's keys from InputMapping's pad
    /// half (e.g. LeftBumper attacks, LeftTrigger confirms in menus).
    /// </summary>
    static class PadCommands
    {
        public static void Press(string rest)
        {
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int number = int.Parse(parts[0]);
            while (InputManager.Devices.Count < number)
                InputManager.AttachDevice(new InputDevice("Pad " + (InputManager.Devices.Count + 1), "Joystick" + (InputManager.Devices.Count + 1)));
            if (parts.Length < 2)
                return;
            InputControlType control = (InputControlType)Enum.Parse(typeof(InputControlType), parts[1], true);
            InputDevice pad = InputManager.Devices[number - 1];
            pad.Press(control);
            Engine.Step(parts.Length > 2 ? int.Parse(parts[2]) : 1);
            pad.Release(control);
            Engine.Step();
        }
    }
}
