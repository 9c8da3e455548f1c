namespace Galdedor.Core
{
    /// <summary>
    /// A panic button profile: a preset alert that its keyboard shortcut sends.
    /// </summary>
    public class PanicButtonProfile
    {
        public int id;
        public string name;
        public string label;
        public string presetAlertName;
        public int presetAlertId;

        /// <summary>
        /// For example "Ctrl+Shift+F1"; empty for none.
        /// </summary>
        public string keyboardShortcut;

        /// <summary>
        /// When true the user confirms before the alert is sent, in the safe-confirm dialog when
        /// safeConfirmText is set.
        /// </summary>
        public bool requireConfirmation;
        public string safeConfirmText;
    }
}
