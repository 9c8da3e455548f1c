namespace Galdedor.GUI
{
    /// <summary>
    /// The confirmation of a panic button profile that has a safe-confirm text: the profile's
    /// label as the title and the safe-confirm text as the message, with OK and Cancel.
    /// </summary>
    public class FormCustomMessageBoxSafeConfirm : FormCustomMessageBox
    {
        public FormCustomMessageBoxSafeConfirm(string label, string text) : base(label)
        {
        }

        /// <summary>
        /// Shows the confirmation modally: true when the user confirms, false when the user cancels.
        /// </summary>
        public bool Show(string label, string text)
        {
            return Show(SharedResource.warningIcon, SharedResource.exclamationButton, SharedResource.errorTypeColor, label, text);
        }
    }
}
