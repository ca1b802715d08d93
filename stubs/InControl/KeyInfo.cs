// Stand-in for InControl: KeyInfo, each Key with the engine KeyCodes that press it, read from UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public partial struct KeyInfo
	{
		readonly Key key;
		readonly KeyCode[] keyCodes;

		KeyInfo(Key key, KeyCode[] keyCodes)
		{
			this.key = key;
			this.keyCodes = keyCodes;
		}

		public Key Key => key;

		/// <summary>Held this frame.</summary>
		public bool IsPressed
		{
			get
			{
				foreach (KeyCode code in keyCodes)
					if (Input.GetKey(code))
						return true;
				return false;
			}
		}

		/// <summary>Went down this frame.</summary>
		public bool IsPressedDown
		{
			get
			{
				foreach (KeyCode code in keyCodes)
					if (Input.GetKeyDown(code))
						return true;
				return false;
			}
		}

		/// <summary>Held in the frame before this one (held now and not new, or let go this frame).</summary>
		internal bool WasPressedLastFrame
		{
			get
			{
				foreach (KeyCode code in keyCodes)
					if ((Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code))
						return true;
				return false;
			}
		}

		/// <summary>One entry per Key, indexed by its number.</summary>
		public static readonly KeyInfo[] KeyList = Build();

		static KeyInfo[] Build()
		{
			var names = new Dictionary<Key, string>
			{
				{ Key.Shift, "LeftShift RightShift" }, { Key.Alt, "LeftAlt RightAlt" },
				{ Key.Command, "LeftCommand RightCommand" }, { Key.Control, "LeftControl RightControl" },
				{ Key.LeftCommand, "LeftCommand" }, { Key.RightCommand, "RightCommand" },
				{ Key.Backquote, "BackQuote" }, { Key.PadDivide, "KeypadDivide" }, { Key.PadMultiply, "KeypadMultiply" },
				{ Key.PadMinus, "KeypadMinus" }, { Key.PadPlus, "KeypadPlus" }, { Key.PadEnter, "KeypadEnter" },
				{ Key.PadPeriod, "KeypadPeriod" }, { Key.PadEquals, "KeypadEquals" },
			};
			Key[] keys = (Key[])Enum.GetValues(typeof(Key));
			var list = new KeyInfo[keys.Length];
			foreach (Key key in keys)
			{
				string name = key.ToString();
				if (!names.TryGetValue(key, out string codeNames))
				{
					if (name.StartsWith("Key"))
						codeNames = "Alpha" + name.Substring(3);
					else if (name.StartsWith("Pad"))
						codeNames = "Keypad" + name.Substring(3);
					else
						codeNames = name;
				}
				var codes = new List<KeyCode>();
				if (key != Key.None)
					foreach (string codeName in codeNames.Split(' '))
						if (Enum.TryParse(codeName, out KeyCode code))
							codes.Add(code);
				list[(int)key] = new KeyInfo(key, codes.ToArray());
			}
			return list;
		}
	}
}
