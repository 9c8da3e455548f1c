namespace Galdedor.DesktopUI
{
    /// <summary>
    /// Names shared by the desktop forms.
    /// </summary>
    public static class DesktopFormConstants
    {
        /// <summary>
        /// The Tag of the preset form, by which an open one is found.
        /// </summary>
        public const string DesktopAlertPresetsName = "DesktopAlertPresets";
    }
}
