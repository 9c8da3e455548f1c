#region REFERENCES

using System;
using System.Windows.Forms;
using Liensberger;

#endregion

namespace Galdedor.Core
{
    /// <summary>
    /// Reads a keyboard shortcut of the desktop configuration, such as "Ctrl+Shift+F1": the
    /// modifiers before the last '+', then the key.
    /// </summary>
    public static class HotKeyFromString
    {
        #region parsing

        /// <summary>
        /// The modifiers of the shortcut: Ctrl (or Control), Alt, Shift and Win (or Windows), in
        /// any case. An unknown modifier throws ArgumentException.
        /// </summary>
        public static KeyboardHookCommon.ModifierKeys GetModifier(string hotKey)
        {
            KeyboardHookCommon.ModifierKeys modifier = KeyboardHookCommon.ModifierKeys.None;
            string[] parts = hotKey.Split('+');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                switch (parts[i].Trim().ToUpperInvariant())
                {
                    case "CTRL":
                    case "CONTROL":
                        modifier |= KeyboardHookCommon.ModifierKeys.Control;
                        break;
                    case "ALT":
                        modifier |= KeyboardHookCommon.ModifierKeys.Alt;
                        break;
                    case "SHIFT":
                        modifier |= KeyboardHookCommon.ModifierKeys.Shift;
                        break;
                    case "WIN":
                    case "WINDOWS":
                        modifier |= KeyboardHookCommon.ModifierKeys.Win;
                        break;
                    default:
                        throw new ArgumentException("Unknown modifier '" + parts[i] + "' in keyboard shortcut '" + hotKey + "'.");
                }
            }
            return modifier;
        }

        /// <summary>
        /// The key of the shortcut, by its System.Windows.Forms.Keys name in any case ("F1", "A");
        /// a single digit is the digit key ("1" gives D1). An unknown key throws ArgumentException.
        /// </summary>
        public static Keys GetKey(string hotKey)
        {
            string[] parts = hotKey.Split('+');
            string keyName = parts[parts.Length - 1].Trim();
            if (keyName.Length == 1 && char.IsDigit(keyName[0]))
            {
                keyName = "D" + keyName;
            }
            Keys key;
            // Enum.TryParse also takes numbers, which are no key name.
            if (keyName.Length == 0 || char.IsDigit(keyName[0]) || !Enum.TryParse(keyName, true, out key))
            {
                throw new ArgumentException("Unknown key '" + keyName + "' in keyboard shortcut '" + hotKey + "'.");
            }
            return key;
        }

        #endregion
    }
}
