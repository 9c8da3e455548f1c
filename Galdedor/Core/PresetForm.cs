namespace Galdedor.Core
{
    /// <summary>
    /// The preset form: a dialog, opened by its keyboard shortcut, to choose a preset alert to send.
    /// </summary>
    public class PresetForm
    {
        public int id;
        public string name;
        public string keyboardShortcut;
    }
}
