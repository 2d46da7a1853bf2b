/*
 * Holds one SMTP server's host, port, username, password and SSL flag for the settings payload. It
 * also carries an Expanded boolean alongside them in the same JSON.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SmtpSettingsViewModel
    {
        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("enableSsl")]
        public bool EnableSsl { get; set; }

        [JsonProperty("expanded")]
        public bool Expanded { get; set; }
    }
}
