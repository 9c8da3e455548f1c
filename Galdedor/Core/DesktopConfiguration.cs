#region REFERENCES

using System;
using System.Collections.Generic;

#endregion

namespace Galdedor.Core
{
    /// <summary>
    /// The desktop configuration: the panic button profiles, panic forms, preset form and USB
    /// button of this machine, and how alerts are sent. Field names are the JSON names.
    /// </summary>
    public class DesktopConfiguration
    {
        #region desktop

        /// <summary>
        /// Culture name of the desktop programs, for example "en-US".
        /// </summary>
        public string language;
        public string loggingLevel;
        public List<PanicButtonProfile> panicButtonProfiles;
        public List<PanicForm> panicForms;
        public PresetForm presetForm;
        public UsbPanicButton usbPanicButton;

        /// <summary>
        /// Contact form values sent with every alert, by name.
        /// </summary>
        public Dictionary<string, string> contactForm;

        #endregion

        #region panic button

        /// <summary>
        /// Base64 AES text of "username|hash"; see AES_EncryptionDecryption.
        /// </summary>
        public string apiCredentials;
        public int panicButtonCooldownMillis;
        public int panicButtonTimeOutMillis;
        public bool panicButtonShowConnection;
        public bool panicButtonShowStatus;
        public bool panicButtonMonitorErrors;
        public string panicButtonCustomParameters;
        public bool ipV4Enabled;
        public bool ipV6Enabled;
        public bool ipAddressUseDns;
        public string deviceRegistrationKey1;
        public string deviceRegistrationKey2;

        #endregion

        #region state

        /// <summary>
        /// When each panic button item was last activated, by item id; the cooldown reads it.
        /// </summary>
        public Dictionary<string, DateTime> dictPanicButtonsActivated = new Dictionary<string, DateTime>();
        public DateTime LastTimePanicButtonActivated;

        #endregion
    }
}
