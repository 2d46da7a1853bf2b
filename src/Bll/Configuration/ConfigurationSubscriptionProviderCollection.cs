/*
 * Describes the subscriptionProviders list, where each entry names a provider and the type that
 * SubscriptionProviderFactory instantiates for it.
 */
using System.Configuration;

namespace NewsletterStudio.Bll.Configuration
{
    public class ConfigurationSubscriptionProviderCollection : ConfigurationCollectionBase<ConfigurationSubscriptionProviderElement>
    {
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by Name, so two entries with the same name map to one key in the
            // base collection.
            return ((ConfigurationSubscriptionProviderElement)element).Name;
        }
    }

    public class ConfigurationSubscriptionProviderElement : ConfigurationElement
    {
        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Assembly-qualified name of a subscription provider.
        /// </summary>
        [ConfigurationProperty("type")]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }
    }
}
