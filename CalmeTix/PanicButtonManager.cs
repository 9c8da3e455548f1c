/*
 * Sends a panic alert to the server through GaldedorRestClient when a user picks a preset from a
 * profile menu entry or presses the USB button, and reports the result through taskbar notices,
 * the log and LastError. The constructor, when USB V2 is enabled, creates the USB button object, a
 * 500 ms connect timer and a disabled message-box timer, then tries to connect.
 * activatePanicButton checks a per-item cooldown and resolves the preset. It may ask for
 * confirmation, then checks the cooldown again. It builds a new REST client with machine data and
 * expanded custom variables, and calls ActivateAlert. A success stores the activation time in the
 * shared dictPanicButtonsActivated, which is what CheckCooldown reads. USBMessagePhase and
 * messageBoxTimer carry the feedback for the USB button.
 */
using Galdedor.Core;
using Galdedor.DesktopUI;
using Galdedor.GUI;
using Galdedor.Web;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using USBTestCS;

namespace CalmeTix
{
    public partial class PanicButtonManager
    {
        #region globals

        /// <summary>
        /// Holds the error code and Unix time of the latest failure, as set by the constructor and
        /// by activatePanicButton's catch block; GetLastPanicButtonError returns it.
        /// </summary>
        public string LastError = string.Empty;
        public PanicButton PanicButtonObject;
        /// <summary>
        /// Replaced with a new instance on every activation attempt that gets past the cooldown and
        /// confirmation checks. It stays null until then, which UpdatePresetList and ActivateAlert
        /// depend on.
        /// </summary>
        private GaldedorRestClient galdedorRestClient;
        private int GaldedorRestClientTimeout = 0;
        /// <summary>
        /// Starts at -1 and is overwritten in ActivateAlert by PanicButtonObject.AAPID whenever
        /// that is not -1. Once set, the value is kept for later alerts.
        /// </summary>
        public int AAPId = -1;
        public bool IsLockScreenGlobal = false;

        private GaldedorUSBButton USBButton;
        /// <summary>
        /// Windows Forms timers, so their Tick handlers run on the UI thread's message loop.
        /// </summary>
        private Timer USBButtonConnectTimer = null;
        public bool mUsbButtonPresent = false;
        private bool mUsbButtonConnectRequested = false;
        public bool mUsbButtonInitAttempted = false;
        private Timer messageBoxTimer = null;
        /// <summary>
        /// Feedback stage for the USB button. activatePanicButton sets SENDING when a press is
        /// blocked or fails, and ACTIVATED after a successful alert; the timer handler and
        /// usbButton_displayMessages read it.
        /// </summary>
        enum UsbRecoveryPhase { USBBUTTON_NONE = 0, USBBUTTON_IDLE_ERROR = 1, USBBUTTON_ACTIVATED = 3, USBBUTTON_SENDING = 4, USBBUTTON_COOLDOWN = 5 };
        private UsbRecoveryPhase USBMessagePhase;
        public bool mAppInErrorState = false;
        private bool mIsPanicRunningOnTerminalServer = false;
        private bool mIsPanicRunningOnCitrixServer = false;
        private bool mVirtualMachineDetected = false;
        private int PanicButtonCounter = 0;
        /// <summary>
        /// Stored as a byte. GetUsbButtonStatus returns its name, and GetUsbButtonInfo releases
        /// UsbButtonInfo only while the state is OK.
        /// </summary>
        private enum UsbButtonState : byte { UNKNOWN = 0, NORESPONSE = 2, INVALIDRESPONSE = 3, HWERRORDETECTED = 4, SWDRIVERERROR = 7, OK = 16 };
        private UsbButtonState USBButtonStatus = UsbButtonState.UNKNOWN;
        private string UsbButtonInfo = "";
        private bool _mRequestToWakeUST = false;

        #endregion

        /// <summary>
        /// log4net logger named after the declaring type, which is resolved by reflection when the
        /// class is first used.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// IsScreenLocked is kept in IsLockScreenGlobal and later passed on when the contact-form
        /// JSON is built in ActivateAlert.
        /// </summary>
        public PanicButtonManager(PanicButton PanicButtonObj, bool IsScreenLocked = false)
        {
            log.Debug("PanicButtonManager.Constructor: Creating PanicButtonManager." + IsScreenLocked);
            PanicButtonObject = PanicButtonObj;
            IsLockScreenGlobal = IsScreenLocked;

            //USB button code below
            if (PanicButtonObject.PanicButtonUSBV2Enabled)
            {
                // Inside the constructor USBButton has not been assigned yet, so this test passes
                // whenever USB V2 is enabled.
                if ((USBButton == null) || ((USBButton != null) && (!USBButton.isConnected())))
                {
                    log.Info("Initializing USB button...");
                    USBButton = new GaldedorUSBButton();
                    USBButtonStatus = UsbButtonState.UNKNOWN;
                    USBButtonConnectTimer = new Timer();
                    USBButtonConnectTimer.Tick += USBButtonConnectTimer_Tick;
                    // The connect timer starts at once with a 500 ms period. The message-box timer
                    // is created disabled with a 15 s period and is only switched on by
                    // activatePanicButton.
                    USBButtonConnectTimer.Interval = 500;
                    USBButtonConnectTimer.Enabled = true;
                    messageBoxTimer = new Timer();
                    messageBoxTimer.Tick += messageBoxTimer_Tick;
                    messageBoxTimer.Enabled = false;
                    messageBoxTimer.Interval = 15000;
                    USBMessagePhase = UsbRecoveryPhase.USBBUTTON_NONE;
                    // Set before the connect attempt, so it reads true even when
                    // usbButton_tryConnect throws.
                    mUsbButtonInitAttempted = true;
                    // A failed connect does not stop construction. It is logged under the Panic0
                    // code and recorded in LastError, and the connect timer stays enabled.
                    try
                    {
                        usbButton_tryConnect();
                    }
                    catch (Exception e)
                    {
                        log.Info("Cannot reset button: " + e.Message + " - " + e.InnerException?.Message);
                        log.Info("Stack trace:  " + e.StackTrace);
                        log.Error(GaldedorDesktopErrors.Panic0.ErrorCode + ": " + GaldedorDesktopErrors.Panic0.ClientErrorText + " : " + e.Message);
                        LastError = "Error occurred at " + GaldedorDesktopCommon.ConvertToUnixTime(DateTime.UtcNow, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when USB V2 is disabled, because USBButton is then never created.
        /// </summary>
        public bool IsPanicButtonConnected()
        {
            if ((USBButton != null) && (USBButton.isConnected()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true while the given item is still inside its cooldown window. For example, with
        /// panicButtonCooldownMillis at 30000 and a last trigger 10 s ago, 10000 &lt; 30000 gives
        /// true. A null dictionary, or an item with no entry, gives false.
        /// </summary>
        private bool CheckCooldown(string sPanicButtonItemId)
        {
            Dictionary<string, DateTime> dbtnact = GaldedorDesktopCommon.galdedorConfigurations.configuration.dictPanicButtonsActivated;
            if (dbtnact != null)
            {
                // Dictionary keys are unique, so at most one entry passes the Where filter; the
                // result is its timestamp, or null when the item was never recorded.
                DateTime? dtLastTriggered = dbtnact.OrderByDescending(i => i.Value).Where(i => i.Key == sPanicButtonItemId).Select(i => (DateTime?)i.Value).FirstOrDefault();
                {
                    if (dtLastTriggered.HasValue)
                    {
                        if ((DateTime.Now - DateTime.Parse(dtLastTriggered.ToString())).TotalMilliseconds < GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonCooldownMillis)
                        {
                            log.Info("PanicButtonManager.CheckCoolDown: PanicButtonCoolDownMills in action. Last triggered: [" + dtLastTriggered.ToString() + "] . sPanicButtonItemId: [" + sPanicButtonItemId + "] . PanicButtonCoolDownMills: [" + GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonCooldownMillis.ToString());
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// viaString selects the path: if it contains "USBV2_Button_Activate", the preset comes
        /// from the USB preset table by PanicButtonNumber. Otherwise it comes from the profile
        /// whose preset name and label both match. Every exception inside is handled by the catch
        /// block at the end.
        /// </summary>
        public void activatePanicButton(string viaString,  string sPanicButtonPresetName = "", string PanicButtonProfileLabel = "", int PanicButtonNumber = 0, string PanicButtonItemId = "")
        {
            try
            {
                bool _RequireConfirmation = false;
                string _SafeConfirmMessage = string.Empty;
                string sPanicButtonPresetId = string.Empty;
                log.Debug("DEBUG activatePanicButton: IsLockScreenGlobal-" + IsLockScreenGlobal.ToString());

                // Inside the cooldown a USB press still gets feedback, since the SENDING message
                // is shown and the timer is fired almost at once. A menu activation simply
                // returns.
                if (CheckCooldown(PanicButtonItemId))
                {
                    if (viaString.Contains("USBV2_Button_Activate"))
                    {
                        USBMessagePhase = UsbRecoveryPhase.USBBUTTON_SENDING;
                        usbButton_displayMessages();
                        messageBoxTimer.Interval = 1;
                        messageBoxTimer.Enabled = true;
                    }

                    return;
                }
                else
                {

                    if (viaString.Contains("USBV2_Button_Activate"))
                    {
                        // PanicButtonNumber is 1-based: button 1 reads presets[0]. A number
                        // outside the table throws, and the catch block below reports it as a
                        // failure.
                        PanicButtonObject.PanicButtonPresetAlert = GaldedorDesktopCommon.galdedorConfigurations.configuration.usbPanicButton.presets[PanicButtonNumber - 1].name;
                        sPanicButtonPresetId = GaldedorDesktopCommon.galdedorConfigurations.configuration.usbPanicButton.presets[PanicButtonNumber - 1].presetId.ToString();
                        // The USB path keeps the object's existing timeout; only the menu path
                        // reloads panicButtonTimeOutMillis from the configuration.
                        PanicButtonObject.PanicButtonCustomSystemVariableName = "USBV2_Button_Activate_Type_" + GaldedorDesktopCommon.galdedorConfigurations.configuration.usbPanicButton.type.ToString();
                        PanicButtonObject.PanicButtonContextMenuText = string.Empty;
                    }
                    else
                    {
                        PanicButtonObject.PanicButtonTimeoutMillis = GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonTimeOutMillis;

                        PanicButtonNumber = -1; // Always -1 because USBV1 alerts are sent by the other clients, not by us

                        if (GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonProfiles != null)
                        {
                            // The loop does not break, so if several profiles match both name and
                            // label, the last one wins. If none matches, PanicButtonPresetAlert
                            // keeps its earlier value and the preset id stays empty.
                            foreach (PanicButtonProfile pbp in GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonProfiles)
                            {
                                if ((pbp.presetAlertName == sPanicButtonPresetName) && (pbp.label == PanicButtonProfileLabel))
                                {
                                    PanicButtonObject.PanicButtonPresetAlert = pbp.presetAlertName;
                                    sPanicButtonPresetId = pbp.presetAlertId.ToString();
                                    PanicButtonObject.PanicButtonContextMenuText = pbp.label;
                                    _RequireConfirmation = pbp.requireConfirmation;
                                    _SafeConfirmMessage = pbp.safeConfirmText;
                                    PanicButtonObject.PanicButtonCustomSystemVariableName = "Preset_Button_Activate";
                                }
                            }

                        }
                    }

                    {
                        // Only the menu path can set _RequireConfirmation, so USB presses never
                        // show a dialog.
                        if (_RequireConfirmation)
                        {
                            // A null confirmation text becomes empty, which leads to the generic
                            // confirm box below instead of the safe-confirm dialog.
                            _SafeConfirmMessage = _SafeConfirmMessage == null ? string.Empty : _SafeConfirmMessage.Trim();
                            FormCustomMessageBoxSafeConfirm mConfirmationBox = new FormCustomMessageBoxSafeConfirm(PanicButtonProfileLabel, _SafeConfirmMessage);
                            FormCustomMessageBox mMessageBox = new FormCustomMessageBox("Confirm");

                            // Non-empty custom text uses the safe-confirm dialog; otherwise a
                            // warning box titled "Confirm" shows the profile label. Cancelling
                            // either returns before anything is sent, and nothing is recorded for
                            // the cooldown.
                            if (!string.IsNullOrEmpty(_SafeConfirmMessage.Trim()))
                            {
                                if (!mConfirmationBox.Show(PanicButtonProfileLabel, _SafeConfirmMessage.Trim()))
                                {
                                    log.Info("User canceled activation of Preset_Button, preset [" + PanicButtonObject.PanicButtonPresetAlert +  "] on presetId [" + sPanicButtonPresetId + "].");
                                    return;
                                }
                            }
                            else
                            {
                                if (!mMessageBox.Show(SharedResource.warningIcon, SharedResource.exclamationButton, SharedResource.errorTypeColor, "Confirm", PanicButtonProfileLabel))
                                {
                                    log.Info("User canceled activation of Preset_Button , preset [" + PanicButtonObject.PanicButtonPresetAlert + "] on presetId [" + sPanicButtonPresetId + "].");
                                    return;
                                }
                            }
                        }
                    }

                    if (CheckCooldown(PanicButtonItemId))//Re-Check if the user took minutes to confirm the activation
                    {
                        return;
                    }

                    // The decrypted credentials are split at the first '|': "name|hash" gives the
                    // username "name" and the hash "hash". Text with no '|' makes Substring(0, -1)
                    // throw. The local catch logs this, and the object keeps whatever credentials
                    // it had before.
                    string decrypted = string.Empty;
                    try
                    {
                        decrypted = AES_EncryptionDecryption.decrypt(GaldedorDesktopCommon.galdedorConfigurations.configuration.apiCredentials);
                        if (!string.IsNullOrEmpty(decrypted))
                        {
                            PanicButtonObject.PanicButtonApiUsername = decrypted.Substring(0, decrypted.IndexOf('|'));
                            PanicButtonObject.PanicButtonApiHash = decrypted.Substring(decrypted.IndexOf('|') + 1);
                        }
                    }
                    catch (Exception apiE)
                    {
                        log.Error("Issue decrypting stored API credentials. Error: " + apiE.Message + " : " + apiE.StackTrace);
                    }

                    log.Info("Activating panic alert. [" + viaString);

                    // A new client is built for each activation from the object's hostname,
                    // credentials and timeout, so changes to these take effect on the next alert.
                    galdedorRestClient = new GaldedorRestClient(PanicButtonObject.GaldedorServerHostname, PanicButtonObject.PanicButtonApiUsername, PanicButtonObject.PanicButtonApiHash, PanicButtonObject.PanicButtonTimeoutMillis);
                    galdedorRestClient.HttpsProtocols = PanicButtonObject.HttpsProtocols;
                    galdedorRestClient.ClientName = PanicButtonObject.ClientName;
                    // IPAddressUseDns chooses DNS-based or local address lookup; the IPv6 and IPv4
                    // flags filter the result in both cases.
                    if (PanicButtonObject.IPAddressUseDns)
                        galdedorRestClient.IPAddresses = MessageMonitorCXF.GetIpAddressesStringUsingDns(PanicButtonObject.IPv6Enabled, PanicButtonObject.IPv4Enabled);
                    else
                        galdedorRestClient.IPAddresses = MessageMonitorCXF.GetIpAddressesString(PanicButtonObject.IPv6Enabled, PanicButtonObject.IPv4Enabled);
                    galdedorRestClient.LoggedInUser = PanicButtonObject.mMessageMonitor.Username;
                    galdedorRestClient.MacAddress = GetMacAddress();
                    galdedorRestClient.ComputerName = Environment.MachineName;
                    galdedorRestClient.IsAppRunsAsService = PanicButtonObject.IsAppRunsAsService;
                    // The custom parameters and both Muid values go through parseCustomVariables,
                    // so placeholders are expanded at send time.
                    galdedorRestClient.CustomParameters = parseCustomVariables(PanicButtonObject.PanicButtonCustomParameters);
                    galdedorRestClient.Muid1 = parseCustomVariables(PanicButtonObject.Muid1);
                    galdedorRestClient.Muid2 = parseCustomVariables(PanicButtonObject.Muid2);

                    galdedorRestClient.PanicButtonPresetAlert = PanicButtonObject.PanicButtonPresetAlert;
                    galdedorRestClient.MenuItem = PanicButtonObject.PanicButtonContextMenuText;
                    // -1 on the menu path and the 1-based button number on the USB path.
                    galdedorRestClient.PanicIndex = PanicButtonNumber;
                    galdedorRestClient.PresetAlertId = sPanicButtonPresetId;

                    // The failure branch runs only when ActivateAlert returns false and USB V2 is
                    // enabled. Every other outcome that returns without an exception goes to the
                    // success branch, even with USB V2 disabled.
                    if (!ActivateDefaultPreset(galdedorRestClient.PanicButtonPresetAlert) && PanicButtonObject.PanicButtonUSBV2Enabled)
                    {
                        USBMessagePhase = UsbRecoveryPhase.USBBUTTON_SENDING;
                        usbButton_displayMessages();
                        messageBoxTimer.Interval = 1;
                        messageBoxTimer.Enabled = true;

                        new GaldedorTaskbarNotifier(1).Show(SharedResource.unableToActivateMessageButton);

                        return ;
                    }
                    else
                    {
                        // Remove then Add replaces the item's timestamp; Remove does nothing when
                        // the key is missing. This entry starts the cooldown that CheckCooldown
                        // enforces on the next press.
                        GaldedorDesktopCommon.galdedorConfigurations.configuration.dictPanicButtonsActivated.Remove(PanicButtonItemId);
                        GaldedorDesktopCommon.galdedorConfigurations.configuration.dictPanicButtonsActivated.Add(PanicButtonItemId, DateTime.Now);

                        if (PanicButtonObject.PanicButtonShowStatus)
                        {
                            log.Info("displaying panic activation message");
                            new GaldedorTaskbarNotifier(0).Show(SharedResource.successfulMessageButton);
                        }
                        // After a success with the USB button present, the button is reset and the
                        // ACTIVATED phase is shown once the 15 s timer ticks.
                        if (PanicButtonObject.PanicButtonUSBV2Enabled && mUsbButtonPresent)   //USB Code
                        {
                            usbButton_reset();
                            USBMessagePhase = UsbRecoveryPhase.USBBUTTON_ACTIVATED;
                            messageBoxTimer.Interval = 15000;
                            messageBoxTimer.Enabled = true;
                        }

                    }
                }
            }
            catch (Exception pe)
            {
                // Messages containing "(401)" map to Panic1 and those containing "(403)" map to
                // Panic2. Anything else, including bad preset indexes, maps to Panic0.
                GaldedorDesktopErrors desktopError;
                if (pe.Message.Contains("(401)"))
                    desktopError = GaldedorDesktopErrors.Panic1;
                else if (pe.Message.Contains("(403)"))
                    desktopError = GaldedorDesktopErrors.Panic2;
                else
                    desktopError = GaldedorDesktopErrors.Panic0;
                // A failure adds nothing to dictPanicButtonsActivated, so CheckCooldown does not
                // hold back a retry of the same item.
                GaldedorDesktopCommon.galdedorConfigurations.configuration.LastTimePanicButtonActivated = DateTime.Now;// Set cool down time

                if (PanicButtonObject.PanicButtonShowStatus)
                {
                    GaldedorTaskbarNotifier tn = new GaldedorTaskbarNotifier(1);
                    // For 401 and 403 the notice shows the error code and description; other
                    // errors show the raw exception message.
                    if (pe.Message.Contains("(401)") || pe.Message.Contains("(403)"))
                        tn.Show(SharedResource.unableToActivateMessageButton + " Error: " + desktopError.ErrorCode + " - Description: " + desktopError.ClientErrorText);
                    else
                        tn.Show(SharedResource.unableToActivateMessageButton + " Error: " + pe.Message);
                        
                }
                // USB failure feedback needs four things: a USB press, USB V2 enabled, the button
                // present, and PanicButtonUSBV2ShowStatus on.
                if ((viaString.Contains("USBV2_Button_Activate")) && (PanicButtonObject.PanicButtonUSBV2Enabled) && (mUsbButtonPresent) && (PanicButtonObject.PanicButtonUSBV2ShowStatus))    //USB Code
                {
                    USBMessagePhase = UsbRecoveryPhase.USBBUTTON_SENDING;
                    usbButton_displayMessages();
                    messageBoxTimer.Interval = 15000;
                    messageBoxTimer.Enabled = true;
                }
                log.Error(desktopError.ErrorCode + " : " + desktopError.ClientErrorText + " : " + pe.Message + pe.StackTrace);
                // The code is prefixed so callers of GetLastPanicButtonError can tell the failure
                // type apart.
                LastError = desktopError.ErrorCode + " Error occurred at " + GaldedorDesktopCommon.ConvertToUnixTime(DateTime.UtcNow, false);
            }
        }

        /// <summary>
        /// Picks the physical address of the fastest interface whose address string has at least 12
        /// characters, the 12 hex digits with no separators. Interfaces with an empty address, such
        /// as loopback, are skipped. Ties keep the first one found, and the result is empty when
        /// nothing qualifies. Example: a 1000000000 bps Ethernet adapter is chosen over a 300000000
        /// bps wireless adapter.
        /// </summary>
        private string GetMacAddress()
        {
            string mac = "";
            string current;
            long qualityIndex = -1;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                log.Debug("IpAddressTest: " + nic.GetPhysicalAddress().ToString() + " NetworkInterfaceType: " + nic.NetworkInterfaceType.ToString());
                current = nic.GetPhysicalAddress().ToString();
                // qualityIndex starts at -1, so any interface with a reported speed of 0 or more
                // can qualify first.
                if (nic.Speed > qualityIndex)
                {
                    if ((!string.IsNullOrEmpty(current)) && (current.Length >= 12))
                    {
                        log.Info("IpAddressTest: use this nic with speed: " + nic.Speed.ToString() + " and MAC address: " + current);
                        qualityIndex = nic.Speed;
                        mac = current;
                    }
                }
            }
            return mac;
        }

        /// <summary>
        /// Expands placeholders in a fixed order: named tokens first, then %NAME% environment
        /// variables, then %registry[...] lookups, and finally control characters are stripped.
        /// Null comes back unchanged. Each Replace swaps every occurrence of a token at once.
        /// </summary>
        private string parseCustomVariables(string customParameters)
        {
            if (customParameters != null)
            {
                if (customParameters.Contains("@HOSTNAME"))
                {
                    customParameters = customParameters.Replace("@HOSTNAME", Environment.MachineName);
                }
                if (customParameters.Contains("%HOSTNAME%"))
                {
                    customParameters = customParameters.Replace("%HOSTNAME%", Environment.MachineName);
                }
                if (customParameters.Contains("@DATE"))
                {
                    customParameters = customParameters.Replace("@DATE", DateTime.Now.ToString("yyyy-MM-dd"));
                }
                if (customParameters.Contains("@TIME"))
                {
                    customParameters = customParameters.Replace("@TIME", DateTime.Now.ToString("HH:mm:ss"));
                }
                if (customParameters.Contains("@MAC"))
                {
                    customParameters = customParameters.Replace("@MAC", GetMacAddress());
                }
                if (customParameters.Contains("@EPOCH_TIME"))
                {
                    Int32 unixTimestamp = (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                    customParameters = customParameters.Replace("@EPOCH_TIME", unixTimestamp.ToString());
                }
                if (customParameters.Contains("@DOMAIN_COMPUTER"))
                {
                    customParameters = customParameters.Replace("@DOMAIN_COMPUTER", PanicButtonObject.mMessageMonitor.ComputerDomain);
                }
                if (customParameters.Contains("%DOMAIN_COMPUTER%"))
                {
                    customParameters = customParameters.Replace("%DOMAIN_COMPUTER%", PanicButtonObject.mMessageMonitor.ComputerDomain);
                }
                if (customParameters.Contains("@DOMAIN_CURRENT_USER"))
                {
                    customParameters = customParameters.Replace("@DOMAIN_CURRENT_USER", PanicButtonObject.mMessageMonitor.UserDomain);
                }
                if (customParameters.Contains("%DOMAIN_CURRENT_USER%"))
                {
                    customParameters = customParameters.Replace("%DOMAIN_CURRENT_USER%", PanicButtonObject.mMessageMonitor.UserDomain);
                }
                if (customParameters.Contains("@USER"))
                {
                    customParameters = customParameters.Replace("@USER", PanicButtonObject.mMessageMonitor.Username);
                }
                if (customParameters.Contains("%USERNAME%"))
                {
                    customParameters = customParameters.Replace("%USERNAME%", PanicButtonObject.mMessageMonitor.Username);
                }
                if (customParameters.Contains("@FULLNAME"))
                {
                    customParameters = customParameters.Replace("@FULLNAME", GaldedorDesktopCommon.GetUserDisplayName());
                }
                try
                {
                    // Matches are found on the string as it was when Matches was called, and each
                    // match is replaced everywhere. An unset variable makes GetEnvironmentVariable
                    // return null, and Replace with null removes the token.
                    Regex envregex = new Regex(@"%(\w+)%", RegexOptions.Singleline);
                    foreach (Match match in envregex.Matches(customParameters))
                    {
                        if (match.Success)
                        {
                            try
                            {
                                string envvalue = Environment.GetEnvironmentVariable(match.Groups[1].Value);
                                customParameters = customParameters.Replace(match.Groups[0].Value, envvalue);
                            }
                            catch (Exception ne)
                            {
                                log.Error("Warning error getting environment variable value: " + ne.Message);
                            }
                        }
                    }
                }
                catch (Exception re)
                {
                    log.Error("Warning error getting environment variable value: " + re.Message);
                }
                string registry;
                try
                {
                    // For %registry[HKEY_CURRENT_USER\Software\Vendor\Name], the text is split at
                    // the last backslash into key "HKEY_CURRENT_USER\Software\Vendor" and value
                    // name "Name". Text after the closing bracket is not part of the match.
                    Regex registryregex = new Regex(@"%registry\[(.*?)\]", RegexOptions.Singleline);
                    foreach (Match match in registryregex.Matches(customParameters))
                    {
                        if (match.Success)
                        {
                            registry = match.Groups[1].Value;
                            try
                            {
                                int lastbackslash = registry.LastIndexOf('\\');
                                string value = string.Empty;
                                string hkey = string.Empty;
                                // With no backslash, value and hkey stay empty and the token is
                                // left in the string unchanged.
                                if (lastbackslash != -1)
                                {
                                    value = registry.Substring(lastbackslash + 1);
                                    hkey = registry.Substring(0, lastbackslash);
                                }
                                if ((!string.IsNullOrEmpty(value)) && (!string.IsNullOrEmpty(hkey)))
                                {
                                    // Registry.GetValue returns null for a missing key or value
                                    // here. The ToString call then throws, and the catch replaces
                                    // the token with "ERROR".
                                    object regValue = Registry.GetValue(hkey, value, null);
                                    customParameters = customParameters.Replace(match.Groups[0].Value, regValue.ToString());
                                }
                            }
                            catch (Exception re)
                            {
                                customParameters = customParameters.Replace(match.Groups[0].Value, "ERROR");
                                log.Error("Warning error getting registry value: " + registry + " - EXCEPTION - " + re.Message);
                            }
                        }
                    }
                }
                catch (Exception pe)
                {
                    log.Error("Warning error getting registry value from custom parameters: " + pe.Message);
                }

                // Runs last, so expanded environment and registry values are also cleaned.
                customParameters = stripNonPrintableChars(customParameters);
            }
            return customParameters;
        }

        /// <summary>
        /// Keeps every character with code 32 or higher, which drops tabs, carriage returns, line
        /// feeds and other control characters. The input must not be null, because its Length is
        /// read first.
        /// </summary>
        public static string stripNonPrintableChars(string pInputString)
        {
            StringBuilder sb = new StringBuilder(pInputString.Length);
            foreach (char ch in pInputString)
            {
                if (ch >= 32)
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        public bool ActivateDefaultPreset(string PanicButtonPreset)
        {
            return ActivateAlert(PanicButtonPreset);
        }

        /// <summary>
        /// Builds the visible contact-form JSON with epoch time, compacts it and sends it with
        /// AAPId through React. The call needs galdedorRestClient already built by
        /// activatePanicButton. The response is only logged: this returns true once React returns,
        /// and errors reach the caller as exceptions.
        /// </summary>
        private bool ActivateAlert(string alertname)
        {
            string contactFormJson = string.Empty;
            log.Debug("in ActivateAlert");
            //get visible client data
            contactFormJson = FormCommonCode.GetContactFormMergedJsonWithEpochTime(IsLockScreenGlobal);
            // The whitespace between the JSON's tokens is removed; spaces inside string values stay.
            contactFormJson = string.IsNullOrEmpty(contactFormJson) ? contactFormJson : JToken.Parse(contactFormJson).ToString(Newtonsoft.Json.Formatting.None);
            if (!string.IsNullOrEmpty(contactFormJson))
            {
                log.Debug("ActivateAlert:contactFormJson: " + contactFormJson.ToString());
            }

            log.Info(alertname + " - GET Activate Alert");

            // -1 on the object means "not set", so AAPId keeps its earlier value in that case.
            if (PanicButtonObject.AAPID != -1)
                AAPId = PanicButtonObject.AAPID;

            string response = galdedorRestClient.React(AAPId, alertname, contactFormJson);

            log.Debug("PANIC JSON RESPONSE: " + response);

            log.Info(alertname + " - End Get");

            return true;
        }

        /// <summary>
        /// Uses the client from the last activation attempt, so it throws if no attempt has yet
        /// created one.
        /// </summary>
        public void UpdatePresetList()
        {
            galdedorRestClient.GetAllPresetAlerts();
        }

        /// <summary>
        /// Returns the state name followed by a semicolon, for example "OK;" or "UNKNOWN;".
        /// </summary>
        public string GetUsbButtonStatus()
        {
            return USBButtonStatus.ToString() + (";");
        }

        /// <summary>
        /// Returns an empty string in every state except OK, even if UsbButtonInfo holds text.
        /// </summary>
        public string GetUsbButtonInfo()
        {
            string _result = string.Empty;

            if (USBButtonStatus == UsbButtonState.OK)
            {
                _result = this.UsbButtonInfo;
            }

            return _result;
        }

        public string GetLastPanicButtonError()
        {
            return LastError;
        }

    }

}
