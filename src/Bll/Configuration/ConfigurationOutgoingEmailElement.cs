/*
 * Binds the outgoingEmail element to the list of SMTP servers and to the sending and throttling
 * numbers, all reached through NewsletterStudioConfig.OutgoingEmail.
 */
using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    public class ConfigurationOutgoingEmailElement : ConfigurationElement
    {
        /// <summary>
        /// There is no setter, so servers are added or removed on the returned collection itself.
        /// ConfigurationExtentions.ToViewModels turns this collection into view models.
        /// </summary>
        [ConfigurationProperty("smtpServers")]
        public ConfigurationSmtpServerCollection SmptServers
        {
            get { return (ConfigurationSmtpServerCollection)this["smtpServers"]; }
        }

        [ConfigurationProperty("messagesBeforeJumpingToNextServer")]
        public int MessagesBeforeJumpingToNextServer
        {
            get { return (int)this["messagesBeforeJumpingToNextServer"]; }
            set { this["messagesBeforeJumpingToNextServer"] = value; }
        }

        [ConfigurationProperty("throttlingEnabled")]
        public bool ThrottlingEnabled
        {
            get { return (bool)this["throttlingEnabled"]; }
            set { this["throttlingEnabled"] = value; }
        }

        /// <summary>
        /// Batch size and the wait between batches are only stored here. Nothing in this class
        /// checks them against ThrottlingEnabled.
        /// </summary>
        [ConfigurationProperty("throttlingMessagesPerBatch")]
        public int ThrottlingMessagesPerBatch
        {
            get { return (int)this["throttlingMessagesPerBatch"]; }
            set { this["throttlingMessagesPerBatch"] = value; }
        }

        [ConfigurationProperty("throttlingSecondsBetweenBatches")]
        public int ThrottlingSecondsBetweenBatches
        {
            get { return (int)this["throttlingSecondsBetweenBatches"]; }
            set { this["throttlingSecondsBetweenBatches"] = value; }
        }

        /// <summary>
        /// This is read-only in code, so the address can only come from the configuration file.
        /// </summary>
        [ConfigurationProperty("sendConnectionTestEmailsTo")]
        public string SendConnectionTestEmailsTo
        {
            get { return (string)this["sendConnectionTestEmailsTo"]; }
        }
    }
}
