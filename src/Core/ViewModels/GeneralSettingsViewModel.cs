/*
 * Holds the editable global settings: SMTP servers, default sender, throttling, unsubscribe
 * behaviour, Google Analytics tags, template choices and bounce mailbox credentials. All values
 * travel as JSON under explicit camelCase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class GeneralSettingsViewModel
    {
        public GeneralSettingsViewModel()
        {
            // The defaults are zero send failures, bounce port 110 and an empty template list.
            // Smtps is not initialized and stays null unless it is assigned.
            SendFailuresBeforeUnsubscribing = 0;
            BouncePort = 110;
            Templates = new List<TemplateListItemViewModel>();
        }

        /// <summary>
        /// Each entry is a separate SmtpSettingsViewModel, each with its own host, port,
        /// credentials and SSL flag.
        /// </summary>
        [JsonProperty("smtps")]
        public List<SmtpSettingsViewModel> Smtps { get; set; }

        [JsonProperty("defaultSenderName")]
        public string DefaultSenderName { get; set; }

        [JsonProperty("defaultSenderEmail")]
        public string DefaultSenderEmail { get; set; }

        /// <summary>
        /// The JSON key is forceSenderDetaults. SendOutPropertyViewModel uses forceSenderDefaults
        /// instead, so clients must send each key with its exact spelling.
        /// </summary>
        [JsonProperty("forceSenderDetaults")]
        public bool ForceSenderDetaults { get; set; }

        [JsonProperty("jumpToNextServerAfter")]
        public int JumpToNextServerAfter { get; set; }

        [JsonProperty("throttlingEnabled")]
        public bool ThrottlingEnabled { get; set; }

        /// <summary>
        /// These two throttling numbers are carried alongside ThrottlingEnabled. This model does
        /// not check their ranges.
        /// </summary>
        [JsonProperty("throttlingSecondsBetweenBatches")]
        public int ThrottlingSecondsBetweenBatches { get; set; }

        [JsonProperty("throttlingMessagesPerBatch")]
        public int ThrottlingMessagesPerBatch { get; set; }

        [JsonProperty("forceUnsubscribe")]
        public bool ForceUnsubscribe { get; set; }

        [JsonProperty("settingsOnlyForAdmins")]
        public bool SettingsOnlyForAdmins { get; set; }

        [JsonProperty("tinyMceDataTypeId")]
        public int TinyMceDataTypeId { get; set; }

        [JsonProperty("unsubscribeConfirmationUrl")]
        public string UnsubscribeConfirmationUrl { get; set; }

        [JsonProperty("sendFailuresBeforeUnsubscribing")]
        public int SendFailuresBeforeUnsubscribing { get; set; }

        [JsonProperty("allowUseOfSendOutPropertyEditorWithoutApplicationAccess")]
        public bool AllowUseOfSendOutPropertyEditorWithoutApplicationAccess { get; set; }

        [JsonProperty("activateCustomDataCollection")]
        public bool ActivateCustomDataCollection { get; set; }

        [JsonProperty("activateCssInliner")]
        public bool ActivateCssInliner { get; set; }

        /// <summary>
        /// GaMedium, GaSource, GaName and GaContent are plain strings carried next to the GaEnabled
        /// flag.
        /// </summary>
        [JsonProperty("gaEnabled")]
        public bool GaEnabled { get; set; }

        [JsonProperty("gaMedium")]
        public string GaMedium { get; set; }

        [JsonProperty("gaSource")]
        public string GaSource { get; set; }

        [JsonProperty("gaName")]
        public string GaName { get; set; }
        
        [JsonProperty("gaContent")]
        public string GaContent { get; set; }

        [JsonProperty("templates")]
        public List<TemplateListItemViewModel> Templates { get; set; }

        [JsonProperty("bounceEnabled")]
        public bool BounceEnabled { get; set; }

        [JsonProperty("bounceEmail")]
        public string BounceEmail { get; set; }

        [JsonProperty("bounceHost")]
        public string BounceHost { get; set; }

        [JsonProperty("bouncePort")]
        public int BouncePort { get; set; }

        [JsonProperty("bounceUsername")]
        public string BounceUsername { get; set; }

        /// <summary>
        /// The bounce password is carried as plain text inside the JSON payload, the same as the
        /// SMTP passwords.
        /// </summary>
        [JsonProperty("bouncePassword")]
        public string BouncePassword { get; set; }
    }
}
