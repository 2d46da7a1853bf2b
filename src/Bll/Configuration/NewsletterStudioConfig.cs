/*
 * Maps the newsletterStudio configuration section. The static Section property fetches it from the
 * configuration manager, and the typed properties expose its child elements (outgoing email,
 * bounce mailbox, render tasks, subscription providers) and its scalar settings. Child elements
 * only have getters, so changes are made on the returned objects, and the whole section is written
 * out whenever it is saved.
 */
using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    /// <summary>
    /// The newsletterStudio section, kept in config/newsletterStudio.config through configSource.
    /// </summary>
    public class NewsletterStudioConfig : ConfigurationSection
    {
        /// <summary>
        /// Asks the configuration manager on every call instead of holding a field. The cast yields
        /// null when no section of that name is declared.
        /// </summary>
        public static NewsletterStudioConfig Section
        {
            get { return (NewsletterStudioConfig)ConfigurationManager.GetSection("newsletterStudio"); }
        }

        /// <summary>
        /// Always writes the whole section: Mono's default save leaves out the child elements that
        /// were not changed, and the section file is rewritten as a whole.
        /// </summary>
        protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
        {
            return base.SerializeSection(parentElement, name, ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Child element properties have no setter, so edits are made on the element returned,
        /// which belongs to this section.
        /// </summary>
        [ConfigurationProperty("outgoingEmail")]
        public ConfigurationOutgoingEmailElement OutgoingEmail
        {
            get { return (ConfigurationOutgoingEmailElement)this["outgoingEmail"]; }
        }

        [ConfigurationProperty("bounceManagement")]
        public ConfigurationBounceManagement BounceManagement
        {
            get { return (ConfigurationBounceManagement)this["bounceManagement"]; }
        }

        [ConfigurationProperty("renderTasks")]
        public ConfigurationRenderTaskCollection RenderTasks
        {
            get { return (ConfigurationRenderTaskCollection)this["renderTasks"]; }
        }

        /// <summary>
        /// SubscriptionProviderFactory.GetProviders reads this list and creates one provider per
        /// entry, in the order listed.
        /// </summary>
        [ConfigurationProperty("subscriptionProviders")]
        public ConfigurationSubscriptionProviderCollection SubscriptionProviders
        {
            get { return (ConfigurationSubscriptionProviderCollection)this["subscriptionProviders"]; }
        }

        /// <summary>
        /// These hold the default sender name and address. SenderDefaultsForced below is a separate
        /// flag, and nothing in this class combines the three.
        /// </summary>
        [ConfigurationProperty("senderDefaultName")]
        public string SenderDefaultName
        {
            get { return (string)this["senderDefaultName"]; }
            set { this["senderDefaultName"] = value; }
        }

        [ConfigurationProperty("senderDefaultEmail")]
        public string SenderDefaultEmail
        {
            get { return (string)this["senderDefaultEmail"]; }
            set { this["senderDefaultEmail"] = value; }
        }

        [ConfigurationProperty("senderDefaultsForced")]
        public bool SenderDefaultsForced
        {
            get { return (bool)this["senderDefaultsForced"]; }
            set { this["senderDefaultsForced"] = value; }
        }

        /// <summary>
        /// Stored as given; no URL check happens when it is read or set.
        /// </summary>
        [ConfigurationProperty("unsubscribeConfirmUrl")]
        public string UnsubscribeConfirmUrl
        {
            get { return (string)this["unsubscribeConfirmUrl"]; }
            set { this["unsubscribeConfirmUrl"] = value; }
        }

        /// <summary>
        /// Boolean attributes like this one are unboxed on read. The conversion from attribute text
        /// happens when the section is read, not in this getter.
        /// </summary>
        [ConfigurationProperty("forceUnsubscribeFooter")]
        public bool ForceUnsubscribeFooter
        {
            get { return (bool)this["forceUnsubscribeFooter"]; }
            set { this["forceUnsubscribeFooter"] = value; }
        }

        [ConfigurationProperty("settingsOnlyForAdmins")]
        public bool SettingsOnlyForAdmins
        {
            get { return (bool)this["settingsOnlyForAdmins"]; }
            set { this["settingsOnlyForAdmins"] = value; }
        }

        /// <summary>
        /// The integer id of a data type. The getter unboxes, so the attribute must parse as an int
        /// when the section loads.
        /// </summary>
        [ConfigurationProperty("tinyMCEDataTypeId")]
        public int TinyMCEDataTypeId
        {
            get { return (int)this["tinyMCEDataTypeId"]; }
            set { this["tinyMCEDataTypeId"] = value; }
        }

        /// <summary>
        /// A count of failures. The section sets no range on it, so 0 or a negative value is stored
        /// as given.
        /// </summary>
        [ConfigurationProperty("sendFailuresBeforeUnsubscribingSubscriber")]
        public int SendFailuresBeforeUnsubscribingSubscriber
        {
            get { return (int)this["sendFailuresBeforeUnsubscribingSubscriber"]; }
            set { this["sendFailuresBeforeUnsubscribingSubscriber"] = value; }
        }

        [ConfigurationProperty("allowUseOfSendOutPropertyEditorWithoutApplicationAccess")]
        public bool AllowUseOfSendOutPropertyEditorWithoutApplicationAccess
        {
            get { return (bool)this["allowUseOfSendOutPropertyEditorWithoutApplicationAccess"]; }
            set { this["allowUseOfSendOutPropertyEditorWithoutApplicationAccess"] = value; }
        }

        [ConfigurationProperty("activateCustomDataCollection")]
        public bool ActivateCustomDataCollection
        {
            get { return (bool)this["activateCustomDataCollection"]; }
            set { this["activateCustomDataCollection"] = value; }
        }

        [ConfigurationProperty("activateCssInliner")]
        public bool ActivateCssInliner
        {
            get { return (bool)this["activateCssInliner"]; }
            set { this["activateCssInliner"] = value; }
        }

        /// <summary>
        /// The tracking flag and the four campaign strings after it are independent settings. No
        /// getter checks that the strings are set when the flag is on.
        /// </summary>
        [ConfigurationProperty("enableGoogleAnalyticsTracking")]
        public bool EnableGoogleAnalyticsTracking
        {
            get { return (bool)this["enableGoogleAnalyticsTracking"]; }
            set { this["enableGoogleAnalyticsTracking"] = value; }
        }

        /// <summary>
        /// Free text, used as given. This getter supplies no fallback when the attribute is absent.
        /// </summary>
        [ConfigurationProperty("googleAnalyticsSource")]
        public string GoogleAnalyticsSource
        {
            get { return (string)this["googleAnalyticsSource"]; }
            set { this["googleAnalyticsSource"] = value; }
        }

        [ConfigurationProperty("googleAnalyticsMedium")]
        public string GoogleAnalyticsMedium
        {
            get { return (string)this["googleAnalyticsMedium"]; }
            set { this["googleAnalyticsMedium"] = value; }
        }

        [ConfigurationProperty("googleAnalyticsName")]
        public string GoogleAnalyticsName
        {
            get { return (string)this["googleAnalyticsName"]; }
            set { this["googleAnalyticsName"] = value; }
        }

        [ConfigurationProperty("googleAnalyticsContent")]
        public string GoogleAnalyticsContent
        {
            get { return (string)this["googleAnalyticsContent"]; }
            set { this["googleAnalyticsContent"] = value; }
        }

        /// <summary>
        /// Comma separated template aliases; empty by default so callers can split it.
        /// </summary>
        [ConfigurationProperty("allowedTemplatesForRenderUrl", DefaultValue = "")]
        public string AllowedTemplatesForRenderUrl
        {
            get { return (string)this["allowedTemplatesForRenderUrl"]; }
            set { this["allowedTemplatesForRenderUrl"] = value; }
        }

        /// <summary>
        /// Because it has a setter, code can record a value and save the section, which then writes
        /// the whole section out.
        /// </summary>
        [ConfigurationProperty("lastInstalledVersion")]
        public string LastInstalledVersion
        {
            get { return (string)this["lastInstalledVersion"]; }
            set { this["lastInstalledVersion"] = value; }
        }
    }
}
