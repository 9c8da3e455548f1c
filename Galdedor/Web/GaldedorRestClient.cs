#region REFERENCES

using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Galdedor.Web
{
    /// <summary>
    /// REST client of the Galdedor alert server. Every request goes over HTTPS to the host given
    /// to the constructor ("name" or "name:port"), with HTTP basic authentication of the API
    /// username and hash.
    /// </summary>
    public class GaldedorRestClient
    {
        #region globals

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string hostname;
        private readonly string username;
        private readonly string hash;
        private readonly int timeoutMillis;

        #endregion

        #region properties

        /// <summary>
        /// TLS versions by SecurityProtocolType name, separated by commas, for example "Tls12".
        /// Empty leaves the choice to the system.
        /// </summary>
        public string HttpsProtocols { get; set; }
        public string ClientName { get; set; }
        public string IPAddresses { get; set; }
        public string LoggedInUser { get; set; }
        public string MacAddress { get; set; }
        public string ComputerName { get; set; }
        public bool IsAppRunsAsService { get; set; }
        public string CustomParameters { get; set; }
        public string Muid1 { get; set; }
        public string Muid2 { get; set; }
        public string PanicButtonPresetAlert { get; set; }
        public string MenuItem { get; set; }
        public int PanicIndex { get; set; }
        public string PresetAlertId { get; set; }

        #endregion

        /// <summary>
        /// A timeout of 0 or less keeps the default of the system.
        /// </summary>
        public GaldedorRestClient(string hostname, string username, string hash, int timeoutMillis)
        {
            this.hostname = hostname;
            this.username = username;
            this.hash = hash;
            this.timeoutMillis = timeoutMillis;
        }

        #region requests

        /// <summary>
        /// Activates the preset alert with every property of this client, the contact form JSON
        /// and the AAP id, and returns the server's answer. A refused request throws the
        /// WebException of its status, for example "(401) Unauthorized".
        /// </summary>
        public string React(int aapId, string alertName, string contactFormJson)
        {
            JObject alert = new JObject();
            alert["aapId"] = aapId;
            alert["alertName"] = alertName;
            alert["presetAlertId"] = PresetAlertId;
            alert["panicIndex"] = PanicIndex;
            alert["menuItem"] = MenuItem;
            alert["customParameters"] = CustomParameters;
            alert["muid1"] = Muid1;
            alert["muid2"] = Muid2;
            alert["ipAddresses"] = IPAddresses;
            alert["loggedInUser"] = LoggedInUser;
            alert["macAddress"] = MacAddress;
            alert["computerName"] = ComputerName;
            alert["clientName"] = ClientName;
            alert["isAppRunsAsService"] = IsAppRunsAsService;
            alert["contactForm"] = string.IsNullOrEmpty(contactFormJson) ? null : JToken.Parse(contactFormJson);
            log.Info("React: " + alertName + " on " + hostname);
            return Send("POST", "/api/react", alert.ToString(Formatting.None));
        }

        /// <summary>
        /// Returns the preset alerts that the server holds, as its JSON answer.
        /// </summary>
        public string GetAllPresetAlerts()
        {
            log.Info("GetAllPresetAlerts on " + hostname);
            return Send("GET", "/api/presetalerts", null);
        }

        private string Send(string method, string path, string body)
        {
            SecurityProtocolType protocols = 0;
            foreach (string protocol in (HttpsProtocols ?? string.Empty).Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                protocols |= (SecurityProtocolType)Enum.Parse(typeof(SecurityProtocolType), protocol, true);
            }
            ServicePointManager.SecurityProtocol = protocols;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + hostname + path);
            request.Method = method;
            request.Accept = "application/json";
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + hash));
            if (timeoutMillis > 0)
            {
                request.Timeout = timeoutMillis;
                request.ReadWriteTimeout = timeoutMillis;
            }
            if (body != null)
            {
                byte[] content = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json";
                request.ContentLength = content.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(content, 0, content.Length);
                }
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        #endregion
    }
}
