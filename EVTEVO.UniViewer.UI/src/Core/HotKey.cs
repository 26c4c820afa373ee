/*
 * Represents a keyboard shortcut as a Key plus Ctrl, Alt and Shift flags, and converts it to and
 * from text. Parse removes modifier prefixes in the fixed order Ctrl, Alt, SHIFT, with no
 * separator, and reads the rest as a Key name. ToString writes the same prefixes run together,
 * then "+", then the key. GetBlackList builds a fixed set of Ctrl and Alt combinations.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Data structure for parsing Key Binding Keys.
    /// </summary>
    public struct HotKey
    {
        private const string CtrlMod = "Ctrl";
        private const string AltMod = "Alt";
        /// <summary>
        /// Prefix matching is case-sensitive, so only the upper-case "SHIFT" is recognised as the
        /// Shift modifier.
        /// </summary>
        private const string ShiftMod = "SHIFT";

        public Key Key { get; set; }

        public bool IsCtrlDown { get; set; }

        public bool IsAltDown { get; set; }

        public bool IsShiftDown { get; set; }

        #region Methods

        /// <summary>
        /// Convert from the structure to a display friendly string.
        /// </summary>
        /// <returns>a display friendly string.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (IsCtrlDown)
            {
                sb.Append(CtrlMod);
            }

            if (IsAltDown)
            {
                sb.Append(AltMod);
            }

            if (IsShiftDown)
            {
                sb.Append(ShiftMod);
            }

            // The "+" is added only when a modifier was written. Plain F5 gives "F5", and Ctrl
            // with Shift and A gives "CtrlSHIFT+A".
            if (sb.ToString() != string.Empty)
            {
                sb.Append("+");
            }

            var key = Key.ToString();
            // Digit keys, named D0 to D9 in the Key enum, are shown as the bare digit, so D7
            // becomes "7". Names such as "Delete" also start with D but fail the integer parse, so
            // they are written unchanged.
            if (key.StartsWith("D") && int.TryParse(key.Substring(1), out int digit))
            {
                sb.Append(digit);
            }
            else
            {
                sb.Append(Key);
            }

            return sb.ToString();
        }

        public static HotKey Parse(string input)
        {
            var ret = new HotKey();
            var inputString = input;

            // Prefixes are only checked in this order. "AltCtrlX" sets Alt and then leaves
            // "CtrlX", which Enum.Parse rejects.
            if (inputString.StartsWith(CtrlMod))
            {
                ret.IsCtrlDown = true;
                inputString = inputString.Remove(0, CtrlMod.Length);
            }
            else
            {
                ret.IsCtrlDown = false;
            }

            if (inputString.StartsWith(AltMod))
            {
                ret.IsAltDown = true;
                inputString = inputString.Remove(0, AltMod.Length);
            }
            else
            {
                ret.IsAltDown = false;
            }

            if (inputString.StartsWith(ShiftMod))
            {
                ret.IsShiftDown = true;
                inputString = inputString.Remove(0, ShiftMod.Length);
            }
            else
            {
                ret.IsShiftDown = false;
            }

            // Whatever text remains must exactly match a Key name or number, or Enum.Parse throws
            // ArgumentException. For "CtrlSHIFTF5", the remainder "F5" gives Key.F5.
            ret.Key = (Key)System.Enum.Parse(typeof(Key), inputString);
            return ret;
        }

        /// <summary>
        /// Each call returns a new list of six entries: Ctrl with Add, OemPlus, Subtract or
        /// OemMinus, and Alt with F4 or Space. Shift is false in every entry.
        /// </summary>
        public static IList<HotKey> GetBlackList()
        {
            return new List<HotKey>
            {
                new HotKey {IsAltDown = false, IsCtrlDown = true, Key = Key.Add},
                new HotKey {IsAltDown = false, IsCtrlDown = true, Key = Key.OemPlus},
                new HotKey {IsAltDown = false, IsCtrlDown = true, Key = Key.Subtract},
                new HotKey {IsAltDown = false, IsCtrlDown = true, Key = Key.OemMinus},
                new HotKey {IsAltDown = true, IsCtrlDown = false, Key = Key.F4},
                new HotKey {IsAltDown = true, IsCtrlDown = false, Key = Key.Space},
            };
        }
        #endregion
    }
}
