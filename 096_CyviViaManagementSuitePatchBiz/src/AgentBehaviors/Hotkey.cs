/*
 * Packs a modifier set and a key into one integer for hotkey registration, by writing each as hex
 * digits and joining the two strings.
 */
using System;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	public struct Hotkey
	{
		const int MOD_CONTROL	= 0x0002,
			MOD_ALT				= 0x0001,
			MOD_SHIFT			= 0x0004;

		public Keys Modifiers,
			Key;

		/// <summary>
		/// Gets the Hex value for the modifiers
		/// </summary>
		private string ModifiersHex
		{
			get
			{
				int modifiers = 0;
					
				if ( (Modifiers & Keys.Alt) != 0)
					modifiers += MOD_ALT;

				if ( (Modifiers & Keys.Control) != 0)
					modifiers += MOD_CONTROL;

				if ( (Modifiers & Keys.Shift) != 0)
					modifiers += MOD_SHIFT;

				// Alt, Control and Shift map to 1, 2 and 4. A zero sum trims to an empty string,
				// so having no modifiers adds no digit.
				return modifiers.ToString("X").TrimStart('0');
			}
		}

		/// <summary>
		/// Gets the Hex value for the key
		/// </summary>
		private string KeyHex
		{
			get
			{
				return ((int)Key).ToString("X").TrimStart('0');
			}
		}

		public Hotkey(Keys modifiers, Keys key)
		{
			Modifiers = modifiers;
			Key = key;
		}

		/// <summary>
		/// Gets the integer representation of the Modifiers and Key values
		/// </summary>
		public int GetIntValue()
		{
			// The strings are joined, not added: Control plus A gives "2" and "41", which parse as
			// 0x241, or 577.
			string intValue = ModifiersHex + (ModifiersHex.Length > 0 ? KeyHex.PadLeft(2, '0') : KeyHex);

			//if there was no hot key supplied default to 0
			if ( string.IsNullOrEmpty(intValue))
				intValue = "0";

			return Int32.Parse(intValue, System.Globalization.NumberStyles.HexNumber);
		}
	}
}
