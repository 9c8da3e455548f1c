/*
 * Holds the settings of one panic button client: connection data, the preset alert, confirmation
 * and hot key settings of three buttons, and USB V2 display flags. It has no logic of its own.
 * Values are set by whoever builds it and read when an alert is sent, and the dialogs write
 * PanicButtonPresetAlert directly just before an activation.
 */
using Galdedor.Web;

namespace Galdedor.DesktopUI
{
    /// <summary>
    /// The settings of the panic button: PanicButtonFactory fills them, PanicButtonManager reads
    /// them and sets the preset alert, context menu text and API credentials of each activation.
    /// </summary>
    public class PanicButton
    {
        #region connection

        public MessageMonitorCXF mMessageMonitor;
        public bool isWindowsForms;
        /// <summary>
        /// The alert server, "name" or "name:port".
        /// </summary>
        public string GaldedorServerHostname { get; set; }
        public string HttpsProtocols { get; set; }
        public int PanicButtonTimeoutMillis { get; set; }
        public string PanicButtonApiUsername { get; set; }
        /// <summary>
        /// The tests change the hash between two activations on the same manager and get a
        /// different result, so the value is read per activation rather than held at construction.
        /// </summary>
        public string PanicButtonApiHash { get; set; }
        public int AAPID { get; set; }
        public string ClientName { get; set; }
        public string Muid1 { get; set; }
        public string Muid2 { get; set; }
        public bool IPv4Enabled { get; set; }
        public bool IPv6Enabled { get; set; }
        public bool IPAddressUseDns { get; set; }
        public bool IsAppRunsAsService { get; set; }
        public bool LoggingEnabled { get; set; }
        public string LoggingLevel { get; set; }

        #endregion

        #region panic button

        public bool PanicButtonEnabled { get; set; }
        public bool PanicButtonShowStatus { get; set; }
        public string PanicButtonCustomParameters { get; set; }
        public string PanicButtonCustomSystemVariableName { get; set; }
        public string PanicButtonContextMenuText { get; set; }
        /// <summary>
        /// The panic form dialog overwrites this on each Send, so it can hold the last preset sent
        /// from there rather than the configured one.
        /// </summary>
        public string PanicButtonPresetAlert { get; set; }
        /// <summary>
        /// Buttons 2 and 3 repeat button 1's preset, confirm and hot key settings, each with its
        /// own value.
        /// </summary>
        public string PanicButton2PresetAlert { get; set; }
        public string PanicButton3PresetAlert { get; set; }
        public bool PanicButtonConfirm { get; set; }
        public bool PanicButton2Confirm { get; set; }
        public bool PanicButton3Confirm { get; set; }
        /// <summary>
        /// One confirmation text is shared by all three buttons.
        /// </summary>
        public string PanicButtonConfirmText { get; set; }
        public bool PanicButtonHotKeyEnabled { get; set; }
        public bool PanicButton2HotKeyEnabled { get; set; }
        public bool PanicButton3HotKeyEnabled { get; set; }
        public string PanicButtonDefaultHotKey { get; set; }
        public string PanicButton2DefaultHotKey { get; set; }
        public string PanicButton3DefaultHotKey { get; set; }

        #endregion

        #region USB V2 button

        public bool PanicButtonUSBV2Enabled { get; set; }
        public bool PanicButtonUSBV2ShowConnection { get; set; }
        public bool PanicButtonUSBV2ShowStatus { get; set; }

        #endregion
    }
}
