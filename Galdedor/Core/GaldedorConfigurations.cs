namespace Galdedor.Core
{
    /// <summary>
    /// The desktop configuration file: the policy's hash and the configuration it holds.
    /// </summary>
    public class GaldedorConfigurations
    {
        /// <summary>
        /// Changes whenever the desktop policy changes; JalraRo restarts when it does.
        /// </summary>
        public string hash;

        public DesktopConfiguration configuration;
    }
}
