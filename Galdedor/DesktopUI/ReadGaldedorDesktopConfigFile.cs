using Galdedor.Core;

namespace Galdedor.DesktopUI
{
    /// <summary>
    /// Settings of the desktop configuration file, as GaldedorDesktopCommon.LoadJson read it.
    /// </summary>
    public static class ReadGaldedorDesktopConfigFile
    {
        public static string GetLoggingLevel()
        {
            return GaldedorDesktopCommon.galdedorConfigurations.configuration.loggingLevel;
        }

        /// <summary>
        /// The custom parameters sent with each alert, before PanicButtonManager expands them.
        /// </summary>
        public static string GetPanicButtonCustomParameters()
        {
            return GaldedorDesktopCommon.galdedorConfigurations.configuration.panicButtonCustomParameters;
        }
    }
}
