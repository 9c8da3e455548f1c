internal sealed partial class PanicButtonFactory
{
    #region "Settings"

    // Names of the settings in the local XML file, and their defaults.
    private const string GALDEDOR_SERVER_HOST = "GaldedorServerHost";
    /// <summary>
    /// A host value in the name:port form that GaldedorServerHostname takes.
    /// </summary>
    private const string DEFAULT_GALDEDOR_SERVER_HOST = "localhost:8443";
    private const string HTTPS_PROTOCOLS = "HttpsProtocols";
    private const string DEFAULT_HTTPS_PROTOCOL = "Tls12";
    /// <summary>
    /// A protocol setting kept separate from HttpsProtocols.
    /// </summary>
    private const string LOCKSCREEN_HTTPS_PROTOCOLS = "LockScreenHttpsProtocols";
    /// <summary>
    /// These key names say Usb and ShowConnection, while the PanicButton properties say USBV2. Keys
    /// and properties cannot be matched by name alone.
    /// </summary>
    private const string PANIC_BUTTON_ENABLED = "PanicButtonEnabled";
    private const string PANIC_BUTTON_USB_ENABLED = "PanicButtonUsbEnabled";
    private const string PANIC_BUTTON_SHOW_CONNECTION = "PanicButtonShowConnection";
    private const string PANIC_BUTTON_CUSTOM_SYSTEM_VARIABLE = "PanicButtonCustomSystemVariable";
    private const string PANIC_BUTTON_CUSTOM_PARAMETERS = "PanicButtonCustomParameters";
    private const string PANIC_BUTTON_CONFIRM = "PanicButtonConfirm";
    private const string PANIC_BUTTON_2_CONFIRM = "PanicButton2Confirm";
    private const string PANIC_BUTTON_3_CONFIRM = "PanicButton3Confirm";
    private const string PANIC_BUTTON_CONFIRM_TEXT = "PanicButtonConfirmText";
    /// <summary>
    /// The text of the confirmation question when none is configured.
    /// </summary>
    private const string PANIC_BUTTON_CONFIRM_TEXT_DEFAULT = "Send the panic alert?";
    private const string PANIC_BUTTON_TIMEOUT_MILLIS = "PanicButtonTimeoutMillis";
    private const string PANIC_BUTTON_DEVICE_REGISTRATION_KEY_1 = "PanicButtonDeviceRegistrationKey1";
    private const string PANIC_BUTTON_DEVICE_REGISTRATION_KEY_2 = "PanicButtonDeviceRegistrationKey2";
    private const string PANIC_BUTTON_CONTEXT_MENU_TEXT = "PanicButtonContextMenuText";
    /// <summary>
    /// Key names put the button number right after PanicButton, and button 1 has no number:
    /// PanicButtonPresetAlert, PanicButton2PresetAlert, PanicButton3PresetAlert.
    /// </summary>
    private const string PANIC_BUTTON_Preset_Alert = "PanicButtonPresetAlert";
    private const string PANIC_BUTTON_2_Preset_Alert = "PanicButton2PresetAlert";
    private const string PANIC_BUTTON_3_Preset_Alert = "PanicButton3PresetAlert";
    private const string PANIC_BUTTON_HOTKEY_ENABLED = "PanicButtonHotKeyEnabled";
    private const string PANIC_BUTTON_2_HOTKEY_ENABLED = "PanicButton2HotKeyEnabled";
    private const string PANIC_BUTTON_3_HOTKEY_ENABLED = "PanicButton3HotKeyEnabled";
    private const string PANIC_BUTTON_DEFAULT_HOTKEY = "PanicButtonDefaultHotKey";
    /// <summary>
    /// The three default hot keys differ only in the function key, F1, F2 and F3 for buttons 1 to
    /// 3, so the defaults never collide.
    /// </summary>
    private const string PANIC_BUTTON_DEFAULT_HOTKEY_VALUE = "Ctrl+Alt+F1";
    private const string PANIC_BUTTON_2_DEFAULT_HOTKEY = "PanicButton2DefaultHotKey";
    private const string PANIC_BUTTON_2_DEFAULT_HOTKEY_VALUE = "Ctrl+Alt+F2";
    private const string PANIC_BUTTON_3_DEFAULT_HOTKEY = "PanicButton3DefaultHotKey";
    private const string PANIC_BUTTON_3_DEFAULT_HOTKEY_VALUE = "Ctrl+Alt+F3";
    /// <summary>
    /// IPv4 and IPv6 are two separate switches, so both, either or neither address family can be
    /// on.
    /// </summary>
    private const string IPV4_ENABLED = "IPv4Enabled";
    private const string IPV6_ENABLED = "IPv6Enabled";
    private const string LOGGING_LEVEL = "LoggingLevel";
    /// <summary>
    /// Given as text, matching PanicButton.LoggingLevel, which is a string.
    /// </summary>
    private const string DEFAULT_LOGGING_LEVEL = "INFO";
    // The client name that the panic button reports to the alert server.
    private const string DesktopClientOnLockScreenText = "Galdedor Desktop Client";

    #endregion "Settings"
}
