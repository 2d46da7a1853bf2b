/*
 * Binds the attributes of the bounceManagement element to typed properties, each read and written
 * through the base indexer under its attribute name. The section reaches it through
 * NewsletterStudioConfig.BounceManagement.
 */
using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    /// <summary>
    /// The POP3 mailbox that bounced messages are read from.
    /// </summary>
    public class ConfigurationBounceManagement : ConfigurationElement
    {
        /// <summary>
        /// The string passed to the indexer must match the ConfigurationProperty name exactly, here
        /// and in every accessor below.
        /// </summary>
        [ConfigurationProperty("enabled")]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        [ConfigurationProperty("email")]
        public string Email
        {
            get { return (string)this["email"]; }
            set { this["email"] = value; }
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
            // The getter unboxes, so it relies on the configuration system having already turned
            // the attribute text into an int.
            get { return (int)this["port"]; }
            set { this["port"] = value; }
        }

        [ConfigurationProperty("username")]
        public string Username
        {
            get { return (string)this["username"]; }
            set { this["username"] = value; }
        }

        [ConfigurationProperty("password")]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }
    }
}
