#region REFERENCES

using System;
using System.Collections.Generic;
using Galdedor.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Galdedor.DesktopUI
{
    /// <summary>
    /// Code shared by the desktop forms.
    /// </summary>
    public static class FormCommonCode
    {
        /// <summary>
        /// The contact form values of the desktop configuration as one JSON object, merged with
        /// "epochTime" (seconds since 1970 UTC) and "lockScreen".
        /// </summary>
        public static string GetContactFormMergedJsonWithEpochTime(bool isLockScreen)
        {
            JObject contactForm = JObject.FromObject(GaldedorDesktopCommon.galdedorConfigurations.configuration.contactForm ?? new Dictionary<string, string>());
            contactForm["epochTime"] = GaldedorDesktopCommon.ConvertToUnixTime(DateTime.UtcNow, false);
            contactForm["lockScreen"] = isLockScreen;
            return contactForm.ToString(Formatting.None);
        }
    }
}
