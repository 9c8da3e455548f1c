namespace Galdedor.Core
{
    /// <summary>
    /// The error codes of the desktop programs, with the text shown to the user.
    /// </summary>
    public sealed class GaldedorDesktopErrors
    {
        #region errors

        /// <summary>
        /// Any failure to activate a panic alert.
        /// </summary>
        public static readonly GaldedorDesktopErrors Panic0 = new GaldedorDesktopErrors("PANIC0", "The panic alert could not be activated.");

        /// <summary>
        /// The alert server refused the API credentials (401).
        /// </summary>
        public static readonly GaldedorDesktopErrors Panic1 = new GaldedorDesktopErrors("PANIC1", "The alert server did not accept the API credentials.");

        /// <summary>
        /// The API user may not activate this alert (403).
        /// </summary>
        public static readonly GaldedorDesktopErrors Panic2 = new GaldedorDesktopErrors("PANIC2", "The API user is not allowed to activate this alert.");

        #endregion

        private GaldedorDesktopErrors(string errorCode, string clientErrorText)
        {
            ErrorCode = errorCode;
            ClientErrorText = clientErrorText;
        }

        public string ErrorCode { get; private set; }

        public string ClientErrorText { get; private set; }
    }
}
