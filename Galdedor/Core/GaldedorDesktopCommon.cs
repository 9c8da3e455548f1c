#region REFERENCES

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Galdedor.Core
{
    /// <summary>
    /// Shared state and helpers of the desktop programs: the desktop configuration, read from the
    /// Galdedor folder under the common application data folder, and the time and user helpers.
    /// </summary>
    public static class GaldedorDesktopCommon
    {
        #region globals

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The desktop configuration as LoadJson read it last; null until then.
        /// </summary>
        public static GaldedorConfigurations galdedorConfigurations;

        // EXTENDED_NAME_FORMAT.NameDisplay of GetUserNameEx.
        private const int NameDisplay = 3;

        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetUserNameEx(int nameFormat, StringBuilder userName, ref uint userNameSize);

        #endregion

        #region configuration

        /// <summary>
        /// The desktop configuration file: GaldedorDesktopConfiguration.json in the Galdedor
        /// folder under the common application data folder.
        /// </summary>
        internal static string GetDesktopConfigurationPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Galdedor", "GaldedorDesktopConfiguration.json");
        }

        /// <summary>
        /// Reads the desktop configuration file into galdedorConfigurations. A missing or
        /// malformed file throws, and galdedorConfigurations keeps its previous value.
        /// </summary>
        public static void LoadJson()
        {
            string path = GetDesktopConfigurationPath();
            log.Info("Loading the desktop configuration from " + path);
            galdedorConfigurations = JsonConvert.DeserializeObject<GaldedorConfigurations>(File.ReadAllText(path));
        }

        /// <summary>
        /// Returns the hash that the desktop configuration file holds now, read afresh, so that a
        /// changed file is seen while the loaded configuration stays as it is.
        /// </summary>
        public static string GetDesktopPolicyHash()
        {
            return (string)JObject.Parse(File.ReadAllText(GetDesktopConfigurationPath()))["hash"];
        }

        #endregion

        #region helpers

        /// <summary>
        /// Time since 1970-01-01 UTC, in whole seconds, or in whole milliseconds when
        /// inMilliseconds is true. For example, 2000-01-01T00:00:00Z gives 946684800.
        /// </summary>
        public static long ConvertToUnixTime(DateTime dateTime, bool inMilliseconds)
        {
            TimeSpan sinceEpoch = dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return inMilliseconds ? (long)sinceEpoch.TotalMilliseconds : (long)sinceEpoch.TotalSeconds;
        }

        /// <summary>
        /// The display name that Windows holds for the logged-on user. Where the system has no
        /// such name or no GetUserNameEx, the user name is returned instead.
        /// </summary>
        public static string GetUserDisplayName()
        {
            try
            {
                uint size = 1024;
                StringBuilder displayName = new StringBuilder((int)size);
                if (GetUserNameEx(NameDisplay, displayName, ref size) && displayName.Length > 0)
                {
                    return displayName.ToString();
                }
            }
            catch (Exception ex)
            {
                log.Debug("GetUserDisplayName: no display name from the system: " + ex.Message);
            }
            return Environment.UserName;
        }

        #endregion
    }
}
