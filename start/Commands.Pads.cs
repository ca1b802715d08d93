using System;
using InControl;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// "pad N [CONTROL[+CONTROL...] [frames]]": presses a control (an InputControlType name; several
    /// joined by + are held together) of gamepad N (1 for the first), plugging in pads up to N first;
    /// with no control it only plugs them in (the menus bind the pads there are when they open). The
    /// game binds a pad seat's keys from InputMapping's pad half (e.g. LeftBumper attacks, LeftTrigger
    /// confirms in menus).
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
            InputDevice pad = InputManager.Devices[number - 1];
            string[] controls = parts[1].Split('+');
            foreach (string control in controls)
                pad.Press((InputControlType)Enum.Parse(typeof(InputControlType), control, true));
            Engine.Step(parts.Length > 2 ? int.Parse(parts[2]) : 1);
            foreach (string control in controls)
                pad.Release((InputControlType)Enum.Parse(typeof(InputControlType), control, true));
            Engine.Step();
        }
    }
}
