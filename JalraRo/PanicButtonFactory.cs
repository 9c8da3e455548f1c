/*
 * Builds a configured PanicButton object from two sources: an XML settings file beside the running
 * assembly, and an in-memory configuration object. GetConfiguration flattens the file's setting
 * nodes into a two-column name/value DataTable, and ReadConfig looks up single keys in that table.
 * CreatePanicButton takes most values from the in-memory configuration and only the server host
 * and HTTPS protocol from the file. CreatePanicButtonFromDatabase takes every value from the file.
 * Both factories load the file again on each call, and both read a numeric id from a shared text
 * file through TryReadAapId and ParseHexInt.
 */
using log4net;
using log4net.Config;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Xml;
using Galdedor.DesktopUI;
using Galdedor.Web;
using static Galdedor.Core.GaldedorDesktopCommon;
using JalraRo.Properties;

internal sealed partial class PanicButtonFactory
{

    #region "Initiatlization"
    /// <summary>
    /// One logger for the whole class, named after the declaring type found by reflection, so every
    /// static method below writes under that type's name.
    /// </summary>
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Every member is static, so an instance carries no state; the constructor does nothing.
    /// </summary>
    public PanicButtonFactory()
    {
    }

    /// <summary>
    /// Returns the second column of the first row whose first column equals key exactly, with case
    /// counting. Returns null when no row matches, which callers use as their signal to apply a
    /// default.
    /// </summary>
    private static string ReadConfig(DataTable configTable, string key)
    {
        // When a name appears twice, FirstOrDefault keeps the earliest row. Because
        // GetConfiguration adds the first node set before the second, the first set wins on a
        // duplicate name.
        DataRow configRow = configTable.AsEnumerable().Where(row => row.ItemArray[0].ToString() == key).FirstOrDefault();
        if (configRow == null)
        {
            return null;
        }
        // An element with no text comes back as an empty string, not null, so the callers' null
        // checks do not replace it with a default.
        return configRow.ItemArray[1].ToString();
    }

    /// <summary>
    /// Rebuilds the table from disk on every call, and nothing is cached. If the file is missing or
    /// malformed, XmlDocument.Load throws, and that exception reaches the caller.
    /// </summary>
    private static DataSet GetConfiguration(string basePath)
    {
        XmlDocument configDocument = new XmlDocument();
        // With no resolver set, the loader fetches no external DTDs or entities while parsing.
        configDocument.XmlResolver = null;
        logger.Debug(StringTable.cn(-1430457512) + basePath);
        string tableName = StringTable.cn(-1430457596);
        DataSet configSet = new DataSet();
        configSet.Tables.Add(tableName);
        // The two columns are added without a type, so both hold strings. ReadConfig relies on
        // their order: name at index 0, value at index 1.
        configSet.Tables[tableName].Columns.Add(StringTable.cn(-1430457523));
        configSet.Tables[tableName].Columns.Add(StringTable.cn(-1430457584));
        configDocument.Load(basePath + StringTable.cn(-1430455060));
        foreach (XmlNode settingNode in configDocument.DocumentElement.SelectNodes(StringTable.cn(-1430455094)))
        {
            // If a matched node lacks this attribute, the indexer returns null and reading
            // InnerText then throws, which stops the whole load.
            string settingName = settingNode.Attributes[StringTable.cn(-1430455138)].InnerText;
            string settingValue = settingNode.InnerText;
            configSet.Tables[tableName].Rows.Add(new object[] { settingName, settingValue });
        }
        // A second node path goes into the same table, so ReadConfig searches both kinds of
        // setting as one flat list.
        foreach (XmlNode settingNode in configDocument.DocumentElement.SelectNodes(StringTable.cn(-1430455199)))
        {
            string settingName = settingNode.Attributes[StringTable.cn(-1430455138)].InnerText;
            string settingValue = settingNode.InnerText;
            configSet.Tables[tableName].Rows.Add(new object[] { settingName, settingValue });
        }
        return configSet;
    }

    /// <summary>
    /// Most values come from the in-memory configuration object. Only the server host and HTTPS
    /// protocol are read from the XML table, so the file must still load even though its other keys
    /// are ignored here.
    /// </summary>
    public static PanicButton CreatePanicButton()
    {
        PanicButton panicButton = new PanicButton();
        // The initial true is overwritten a few lines down by the error-monitoring flag, and the
        // result reaches the message monitor.
        bool buttonConnectionEnabled = true;

        DataSet configSet = GetConfiguration(GetBasePath());
        // Both status properties are set from the same source flag, so they always match on this
        // path.
        panicButton.PanicButtonTimeoutMillis = galdedorConfigurations.configuration.panicButtonTimeOutMillis;
        panicButton.PanicButtonUSBV2ShowConnection = galdedorConfigurations.configuration.panicButtonShowConnection;
        panicButton.PanicButtonShowStatus = galdedorConfigurations.configuration.panicButtonShowStatus;
        panicButton.PanicButtonUSBV2ShowStatus = galdedorConfigurations.configuration.panicButtonShowStatus;
        buttonConnectionEnabled = galdedorConfigurations.configuration.panicButtonMonitorErrors;
        panicButton.PanicButtonCustomParameters = ReadGaldedorDesktopConfigFile.GetPanicButtonCustomParameters();
        // The button is enabled only when at least one profile exists. A null list or a Count of 0
        // both leave it disabled.
        if (galdedorConfigurations.configuration.panicButtonProfiles != null && galdedorConfigurations.configuration.panicButtonProfiles.Count > 0)
        {
            panicButton.PanicButtonEnabled = true;

        }
        else
        {
            panicButton.PanicButtonEnabled = false;
        }
        // This path never enables the USB V2 button, whatever the configuration holds.
        panicButton.PanicButtonUSBV2Enabled = false;

        // This resolves to a .galdedor folder under the machine-wide application data folder, so
        // all users share one AAPId.txt.
        string cacheDirectory = "\\.galdedor";
        // CommonApplicationData is machine-wide rather than per user, so every account on the
        // machine reads the same id file.
        string cacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + cacheDirectory;
        string hotelAAPId = cacheFolder + "\\AAPId.txt";
        int propertyID = 0;
        // The boolean result is ignored. If the file is absent or holds no valid id, propertyID
        // keeps its starting 0, and that 0 is what AAPID receives.
        TryReadAapId(hotelAAPId, ref propertyID);

        MessageMonitorCXF feedback = new MessageMonitorCXF();
        feedback.Username = Environment.UserName;
        feedback.UserDomain = Environment.UserDomainName;
        feedback.IsUSBButtonReportErrors = buttonConnectionEnabled;
        logger.Debug("Username is " + Environment.UserName);
        logger.Debug("UserDomainName is " + Environment.UserDomainName);


        string mGaldedorServerHostname = ReadConfig(configSet.Tables[0], GALDEDOR_SERVER_HOST);
        // Only a missing key falls back to the default. A present but empty element leaves an
        // empty hostname.
        mGaldedorServerHostname = mGaldedorServerHostname == null ? DEFAULT_GALDEDOR_SERVER_HOST : mGaldedorServerHostname;

        //let's make it protocol agnostic for now.  Get it from the settings

        string mHttpsProtocol = ReadConfig(configSet.Tables[0], HTTPS_PROTOCOLS);
        // The same null-only fallback applies, so an empty protocol value passes through
        // unchanged.
        mHttpsProtocol = mHttpsProtocol == null ? DEFAULT_HTTPS_PROTOCOL : mHttpsProtocol;
        

        panicButton.Muid1 = galdedorConfigurations.configuration.deviceRegistrationKey1;
        panicButton.Muid2 = galdedorConfigurations.configuration.deviceRegistrationKey2;
        panicButton.mMessageMonitor = feedback;
        panicButton.GaldedorServerHostname = mGaldedorServerHostname;
        panicButton.HttpsProtocols = mHttpsProtocol;
        panicButton.AAPID = propertyID;
        panicButton.isWindowsForms = true;
        panicButton.LoggingEnabled = true;
        panicButton.LoggingLevel = ReadGaldedorDesktopConfigFile.GetLoggingLevel();
        panicButton.IPv6Enabled = galdedorConfigurations.configuration.ipV6Enabled;
        panicButton.IPv4Enabled = galdedorConfigurations.configuration.ipV4Enabled;
        panicButton.IPAddressUseDns = galdedorConfigurations.configuration.ipAddressUseDns;
        panicButton.IsAppRunsAsService = false;
        panicButton.ClientName = DesktopClientOnLockScreenText;

        logger.Debug("Initialization done.....");

        return panicButton;
    }

    /// <summary>
    /// Every value comes from the XML table. Boolean settings follow one pattern: a missing or
    /// empty value keeps the coded default, and any other value goes to bool.Parse. bool.Parse
    /// accepts "true" or "false" in any case with surrounding whitespace and throws FormatException
    /// on other text such as "1" or "yes"; nothing in this method catches that exception.
    /// </summary>
    public static PanicButton CreatePanicButtonFromDatabase()
    {
        DataSet configSet = GetConfiguration(GetBasePath());
        bool buttonEnabled = false;
        string panicButtonEnabled = ReadConfig(configSet.Tables[0], PANIC_BUTTON_ENABLED);
        if (!(string.IsNullOrEmpty(panicButtonEnabled)))
        {
            buttonEnabled = bool.Parse(panicButtonEnabled);
        }
        bool usbButtonEnabled = false;
        string PB1USBButtonEnabled = ReadConfig(configSet.Tables[0], PANIC_BUTTON_USB_ENABLED);
        if (!(string.IsNullOrEmpty(PB1USBButtonEnabled)))
        {
            usbButtonEnabled = bool.Parse(PB1USBButtonEnabled);
        }
        bool usbButtonShowConnection = true;
        string PB1USBButtonShowConnection = ReadConfig(configSet.Tables[0], PANIC_BUTTON_SHOW_CONNECTION);
        if (!(string.IsNullOrEmpty(PB1USBButtonShowConnection)))
        {
            usbButtonShowConnection = bool.Parse(PB1USBButtonShowConnection);
        }
        bool panicButtonConfirm = false;
        string pb1confirm = ReadConfig(configSet.Tables[0], PANIC_BUTTON_CONFIRM);
        if (!String.IsNullOrEmpty(pb1confirm))
        {
            panicButtonConfirm = bool.Parse(pb1confirm);
        }
        bool panicButton2Confirm = false;
        string pb2confirm = ReadConfig(configSet.Tables[0], PANIC_BUTTON_2_CONFIRM);
        if (!String.IsNullOrEmpty(pb2confirm))
        {
            panicButton2Confirm = bool.Parse(pb2confirm);
        }

        bool panicButton3Confirm = false;
        string pb3confirm = ReadConfig(configSet.Tables[0], PANIC_BUTTON_3_CONFIRM);
        if (!String.IsNullOrEmpty(pb3confirm))
        {
            panicButton3Confirm = bool.Parse(pb3confirm);
        }

        string mGaldedorServerHostname = ReadConfig(configSet.Tables[0], GALDEDOR_SERVER_HOST);
        mGaldedorServerHostname = mGaldedorServerHostname == null ? DEFAULT_GALDEDOR_SERVER_HOST : mGaldedorServerHostname;
        string pb1confirmText = ReadConfig(configSet.Tables[0], PANIC_BUTTON_CONFIRM_TEXT);

        pb1confirmText = pb1confirmText == null ? PANIC_BUTTON_CONFIRM_TEXT_DEFAULT : pb1confirmText;
        int panicButtonTimeoutMillis;
        // TryParse also fails on a null string, so a missing key, an empty value or text like
        // "abc" all give 10000, while "5000" gives 5000.
        if (!(int.TryParse(ReadConfig(configSet.Tables[0], PANIC_BUTTON_TIMEOUT_MILLIS), out panicButtonTimeoutMillis)))
        {
            panicButtonTimeoutMillis = 10000;
        }
        string mHttpsProtocol = ReadConfig(configSet.Tables[0], HTTPS_PROTOCOLS);
        mHttpsProtocol = mHttpsProtocol == null ? DEFAULT_HTTPS_PROTOCOL : mHttpsProtocol;
        
        string pb1customSystemVar = ReadConfig(configSet.Tables[0], PANIC_BUTTON_CUSTOM_SYSTEM_VARIABLE);
        // Missing text values on this path default to empty strings, except the context menu text
        // and the hotkeys, which have their own fallbacks.
        pb1customSystemVar = pb1customSystemVar == null ? string.Empty : pb1customSystemVar;
        string customSystemVar = ReadConfig(configSet.Tables[0], PANIC_BUTTON_CUSTOM_PARAMETERS);
        customSystemVar = customSystemVar == null ? string.Empty : customSystemVar;
        string pb1muid1 = ReadConfig(configSet.Tables[0], PANIC_BUTTON_DEVICE_REGISTRATION_KEY_1);
        pb1muid1 = pb1muid1 == null ? "" : pb1muid1;
        string pb1muid2 = ReadConfig(configSet.Tables[0], PANIC_BUTTON_DEVICE_REGISTRATION_KEY_2);
        pb1muid2 = pb1muid2 == null ? "" : pb1muid2;
        string pb1ContextMenu = ReadConfig(configSet.Tables[0], PANIC_BUTTON_CONTEXT_MENU_TEXT);
        pb1ContextMenu = pb1ContextMenu == null ? "Lock Screen" : pb1ContextMenu;
        string pb1PresetAlert = ReadConfig(configSet.Tables[0], PANIC_BUTTON_Preset_Alert);
        pb1PresetAlert = pb1PresetAlert == null ? "" : pb1PresetAlert;
        string pb2PresetAlert = ReadConfig(configSet.Tables[0], PANIC_BUTTON_2_Preset_Alert);
        pb2PresetAlert = pb2PresetAlert == null ? "" : pb2PresetAlert;
        string pb3PresetAlert = ReadConfig(configSet.Tables[0], PANIC_BUTTON_3_Preset_Alert);
        pb3PresetAlert = pb3PresetAlert == null ? "" : pb3PresetAlert;

        //Read Hotkey settings
        bool panicButtonHotKeyEnabled = true;
        string pb1HotKeyEnabled = ReadConfig(configSet.Tables[0], PANIC_BUTTON_HOTKEY_ENABLED);
        if (!String.IsNullOrEmpty(pb1HotKeyEnabled))
        {
            panicButtonHotKeyEnabled = bool.Parse(pb1HotKeyEnabled);
        }

        bool panicButton2HotKeyEnabled = true;
        string pb2HotKeyEnabled = ReadConfig(configSet.Tables[0], PANIC_BUTTON_2_HOTKEY_ENABLED);
        if (!String.IsNullOrEmpty(pb2HotKeyEnabled))
        {
            panicButton2HotKeyEnabled = bool.Parse(pb2HotKeyEnabled);
        }

        bool panicButton3HotKeyEnabled = true;
        string pb3HotKeyEnabled = ReadConfig(configSet.Tables[0], PANIC_BUTTON_3_HOTKEY_ENABLED);
        if (!String.IsNullOrEmpty(pb3HotKeyEnabled))
        {
            panicButton3HotKeyEnabled = bool.Parse(pb3HotKeyEnabled);
        }

        string pb1DefaultHotKey = ReadConfig(configSet.Tables[0], PANIC_BUTTON_DEFAULT_HOTKEY);
        pb1DefaultHotKey = pb1DefaultHotKey == null ? PANIC_BUTTON_DEFAULT_HOTKEY_VALUE : pb1DefaultHotKey;
        string pb2DefaultHotKey = ReadConfig(configSet.Tables[0], PANIC_BUTTON_2_DEFAULT_HOTKEY);
        pb2DefaultHotKey = pb2DefaultHotKey == null ? PANIC_BUTTON_2_DEFAULT_HOTKEY_VALUE : pb2DefaultHotKey;
        string pb3DefaultHotKey = ReadConfig(configSet.Tables[0], PANIC_BUTTON_3_DEFAULT_HOTKEY);
        pb3DefaultHotKey = pb3DefaultHotKey == null ? PANIC_BUTTON_3_DEFAULT_HOTKEY_VALUE : pb3DefaultHotKey;

        string cacheDirectory = "\\.galdedor";
        string cacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + cacheDirectory;
        string hotelAAPId = cacheFolder + "\\AAPId.txt";
        int propertyID = 0;
        // As in CreatePanicButton, the result is ignored and a failed read leaves AAPID at 0.
        TryReadAapId(hotelAAPId, ref propertyID);

        // Unlike CreatePanicButton, this path never sets IsUSBButtonReportErrors on the monitor.
        MessageMonitorCXF feedback = new MessageMonitorCXF();
        feedback.Username = Environment.UserName;
        feedback.UserDomain = Environment.UserDomainName;
        logger.Debug("Username is " + Environment.UserName);
        logger.Debug("UserDomainName is " + Environment.UserDomainName);

        bool mIPv6Enabled = false;
        string IPv6Enabled = ReadConfig(configSet.Tables[0], IPV6_ENABLED);
        if (!String.IsNullOrEmpty(IPv6Enabled))
        {
            mIPv6Enabled = bool.Parse(IPv6Enabled);
        }

        // No key is read for this flag, so logging is always on here; only its level is
        // configurable.
        bool mLoggingEnabled = true;
        string mLoggingLevel = ReadConfig(configSet.Tables[0], LOGGING_LEVEL);
        mLoggingLevel = mLoggingLevel == null ? DEFAULT_LOGGING_LEVEL : mLoggingLevel;


        // IPv4 defaults to on and IPv6 to off when their keys are absent.
        bool mIPv4Enabled = true;
        string IPv4Enabled = ReadConfig(configSet.Tables[0], IPV4_ENABLED);
        if (!String.IsNullOrEmpty(IPv4Enabled))
        {
            mIPv4Enabled = bool.Parse(IPv4Enabled);
        }

        PanicButton mPanicButton = new PanicButton();
        mPanicButton.PanicButtonEnabled = buttonEnabled;
        mPanicButton.PanicButtonUSBV2Enabled = usbButtonEnabled;
        mPanicButton.PanicButtonUSBV2ShowConnection = usbButtonShowConnection;
        // Both status flags are fixed to true on this path, with no setting read.
        mPanicButton.PanicButtonShowStatus = true;
        mPanicButton.PanicButtonUSBV2ShowStatus = true;
        mPanicButton.PanicButtonCustomParameters = customSystemVar;
        mPanicButton.PanicButtonCustomSystemVariableName = pb1customSystemVar;
        mPanicButton.Muid1 = pb1muid1;
        mPanicButton.Muid2 = pb1muid2;
        mPanicButton.PanicButtonContextMenuText = pb1ContextMenu;
        mPanicButton.mMessageMonitor = feedback;
        mPanicButton.GaldedorServerHostname = mGaldedorServerHostname;
        mPanicButton.PanicButtonTimeoutMillis = panicButtonTimeoutMillis;
        mPanicButton.HttpsProtocols = mHttpsProtocol;
        mPanicButton.AAPID = propertyID;
        mPanicButton.PanicButtonPresetAlert = pb1PresetAlert;
        mPanicButton.PanicButton2PresetAlert = pb2PresetAlert;
        mPanicButton.PanicButton3PresetAlert = pb3PresetAlert;
        // Marks this instance as not running under Windows Forms, the opposite of
        // CreatePanicButton.
        mPanicButton.isWindowsForms = false;
        mPanicButton.LoggingEnabled = mLoggingEnabled;
        mPanicButton.LoggingLevel = mLoggingLevel;
        mPanicButton.IPv6Enabled = mIPv6Enabled;
        mPanicButton.IPv4Enabled = mIPv4Enabled;
        mPanicButton.ClientName = DesktopClientOnLockScreenText;
        //Confirm properties
        mPanicButton.PanicButtonConfirm = panicButtonConfirm;
        mPanicButton.PanicButton2Confirm = panicButton2Confirm;
        mPanicButton.PanicButton3Confirm = panicButton3Confirm;
        mPanicButton.PanicButtonConfirmText = pb1confirmText;
        //Hotkey properties
        mPanicButton.PanicButtonHotKeyEnabled = panicButtonHotKeyEnabled;
        mPanicButton.PanicButton2HotKeyEnabled = panicButton2HotKeyEnabled;
        mPanicButton.PanicButton3HotKeyEnabled = panicButton3HotKeyEnabled;
        mPanicButton.PanicButtonDefaultHotKey = pb1DefaultHotKey;
        mPanicButton.PanicButton2DefaultHotKey = pb2DefaultHotKey;
        mPanicButton.PanicButton3DefaultHotKey = pb3DefaultHotKey;
        logger.Debug("Initialization done.....");
        return mPanicButton;
    }

    /// <summary>
    /// Uses the directory of the running assembly's file, so the XML settings must sit beside the
    /// executable or library.
    /// </summary>
    private static string GetBasePath()
    {
        return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// Scans lines of the form key=value and parses the value of every "BID" line as hex. For
    /// example, "BID=1A" sets buildingID to 26 and returns true. "BID=0" sets it to 0 but returns
    /// false. Lines like "BID=1=2" or lines without '=' are skipped. When the file is absent,
    /// returns false and leaves buildingID unchanged.
    /// </summary>
    public static bool TryReadAapId(string inputFile, ref int buildingID)
    {
        logger.Debug("Reading hotel id from:" + inputFile);
        string[] attributes;
        bool result = false;
        try
        {
            if (File.Exists(inputFile))
            {
                string[] configFile = File.ReadAllLines(inputFile);
                for (int i = 0; i < configFile.Length; i++)
                {
                    attributes = configFile[i].Split('=');
                    // Requiring exactly two parts drops any line whose value itself contains '='.
                    if (attributes.Length == 2)
                    {
                        string SETTING = attributes[0], VALUE = attributes[1];
                        if (SETTING.Equals("BID"))
                        {
                            // Each matching line overwrites buildingID, so the last BID line
                            // decides the value. An unparsable hex value writes 0 here, because
                            // ParseHexInt returns 0 on failure.
                            buildingID = ParseHexInt(VALUE);
                            if (buildingID != 0)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.Error("Exception while Reading Hotel ID from file.", ex);
        }
        return result;
    }
    /// <summary>
    /// Parses base-16 text and returns 0 on null or on any conversion error. Convert.ToInt32 with
    /// base 16 accepts an optional 0x prefix, and it reads eight-digit values above 7FFFFFFF as
    /// negative, so "FFFFFFFF" gives -1. More than eight significant digits overflows, which is
    /// caught, logged, and returned as 0.
    /// </summary>
    public static int ParseHexInt(string tempHotelID)
    {
        int result = 0;
        try
        {
            // A null input returns 0 without logging, while malformed text logs an error before
            // returning 0.
            if (tempHotelID != null)
            {
                result = Convert.ToInt32(tempHotelID, 16);
            }
        }
        catch (Exception ex)
        {
            logger.Error("Hotel ID is incorrect.Passing 0 (Default) for AAPID Query String ", ex);
        }
        return result;
    }

    /// <summary>
    /// Returns the lock-screen HTTPS protocol setting from the local XML file. When that key is
    /// absent it returns the default HTTPS protocol; an empty value is returned as is.
    /// </summary>
    public static string GetStoredValue()
    {
        // The XML file is loaded and parsed again on each call, so edits to it show up on the next
        // call.
        DataSet configSet = GetConfiguration(GetBasePath());
        string mHttpsProtocol = ReadConfig(configSet.Tables[0], LOCKSCREEN_HTTPS_PROTOCOLS);

        mHttpsProtocol = mHttpsProtocol == null ? DEFAULT_HTTPS_PROTOCOL : mHttpsProtocol;

        return mHttpsProtocol;
    }

    #endregion "Initiatlization"
}
