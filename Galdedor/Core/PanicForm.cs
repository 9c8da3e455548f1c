namespace Galdedor.Core
{
    /// <summary>
    /// A panic form: a dialog, opened by its keyboard shortcut, that sends its preset alert.
    /// </summary>
    public class PanicForm
    {
        public int id;
        public string name;
        public string presetAlertName;
        public string keyboardShortcut;
    }
}
