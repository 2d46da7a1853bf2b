using System.Collections.Generic;
using NewsletterStudio.Bll.Providers.Model;

namespace NewsletterStudio.Bll.Providers
{
    /// <summary>
    /// Must be inherited by all Newsletter Studio Subscription Providers
    /// </summary>
    public abstract class SubscriptionProviderBase
    {
        public abstract string UniqueName { get; }
        public abstract string DisplayName { get; }

        public abstract List<Receiver> GetSubscribersForSendOut(string listItemValue, SendOutParams parameters);

        /// <summary>
        /// Returns available subscription lists
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<ListItem> GetListItems();

        /// <summary>
        /// Returns if the subscription provider is able to produce a valid url
        /// for the GetEditUrl method
        /// </summary>
        public abstract bool CanEditSubsciber { get; }
        public abstract string GetEditUrl(string subscriptionId, string email);

        public abstract bool Unsubscribe(string email);

        public abstract bool Unsubscribe(string email, string listItemId);

        /// <summary>
        /// Same split rule as SubscriptionAlias: everything after the first underscore; throws when
        /// there is none.
        /// </summary>
        internal string GetProviderDataKeyFromSubscriptionId(string value)
        {
            string prefix = value.Substring(0, value.IndexOf("_"));
            return value.Substring(prefix.Length + 1);
        }

    }
}
