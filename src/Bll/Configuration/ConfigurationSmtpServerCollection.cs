/*
 * Describes the smtpServers list under outgoingEmail, with one entry per SMTP server holding host,
 * port, account and SSL flag. The collection class only supplies the key that the base collection
 * uses for its entries.
 */
using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    public class ConfigurationSmtpServerCollection : ConfigurationCollectionBase<ConfigurationSmtpServerElement>
    {
        /// <summary>
        /// Keyed by the whole entry: servers are named by their host, and one host may be listed
        /// with several ports or accounts.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return element;
        }
    }

    public class ConfigurationSmtpServerElement : ConfigurationElement
    {
        /// <summary>
        /// ToViewModels does not copy Name, so only the fields from Host onward reach the view
        /// models.
        /// </summary>
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("host")]
        public string Host
        {
            get { return (string)this["host"]; }
            set { this["host"] = value; }
        }

        [ConfigurationProperty("port")]
        public int Port
        {
            get { return (int)this["port"]; }
            set { this["port"] = value; }
        }

        [ConfigurationProperty("username")]
        public string Username
        {
            get { return (string)this["username"]; }
            set { this["username"] = value; }
        }

        /// <summary>
        /// Held as the string read from the attribute and copied as is into SmtpSettingsViewModel.
        /// </summary>
        [ConfigurationProperty("password")]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }

        /// <summary>
        /// The getter unboxes as bool, so the attribute must convert to true or false when the
        /// section is read.
        /// </summary>
        [ConfigurationProperty("enableSsl")]
        public bool EnableSsl
        {
            get { return (bool)this["enableSsl"]; }
            set { this["enableSsl"] = value; }
        }
    }
}
