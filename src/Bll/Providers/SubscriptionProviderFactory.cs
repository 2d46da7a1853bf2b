/*
 * Turns the configured provider entries into provider instances and uses them to resolve a
 * comma-separated alias string. The aliases are used to collect receivers for a send-out, to build
 * a list of display names, or to unsubscribe one address. Every public call builds a fresh
 * provider list from configuration, so calls never share a provider instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Bll.Configuration;

namespace NewsletterStudio.Bll.Providers
{
    /// <summary>
    /// Builds the subscription providers named in the configuration and routes subscription
    /// aliases ("ProviderName_key", comma separated) to them.
    /// </summary>
    public static class SubscriptionProviderFactory
    {
        public static List<SubscriptionProviderBase> GetProviders()
        {
            var providers = new List<SubscriptionProviderBase>();

            foreach (ConfigurationSubscriptionProviderElement element in ConfigManager.NewsletterStudio.SubscriptionProviders)
            {
                // Type.GetType gives null for a name it cannot resolve, and
                // Activator.CreateInstance throws on that null. The type also needs a public
                // parameterless constructor and must derive from SubscriptionProviderBase, or the
                // cast throws.
                providers.Add((SubscriptionProviderBase)Activator.CreateInstance(Type.GetType(element.Type)));
            }

            return providers;
        }

        public static IEnumerable<string> ParseSubscriptionAliasesToListOfSubscriptionsAlias(string subscriptionAliases)
        {
            // Null becomes an empty sequence, and empty pieces are dropped before trimming. A
            // piece of spaces only survives as an empty string, e.g. " a_1, ,b_2," gives "a_1",
            // "", "b_2".
            return (subscriptionAliases ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim());
        }

        public static List<Receiver> GetReceiversBySubscriptionAlias(string subscriptionAliases, SendOutParams parameters)
        {
            var providers = GetProviders();
            var receivers = new List<Receiver>();

            foreach (var alias in ParseSubscriptionAliasesToListOfSubscriptionsAlias(subscriptionAliases))
            {
                var subscriptionAlias = new SubscriptionAlias(alias);
                // The first provider with a matching UniqueName wins. An alias whose provider is
                // not configured is skipped without error.
                var provider = providers.FirstOrDefault(x => x.UniqueName == subscriptionAlias.ProviderName);
                if (provider == null)
                {
                    continue;
                }

                foreach (var receiver in provider.GetSubscribersForSendOut(subscriptionAlias.ProviderDataKey, parameters))
                {
                    // Each receiver is tagged with the alias string as written, so an alias listed
                    // twice adds its receivers twice.
                    receiver.SubscriptionAlias = alias;
                    receivers.Add(receiver);
                }
            }

            return receivers;
        }

        public static string GetSubscriptionsNameByAliases(string subscriptionAliases)
        {
            var providers = GetProviders();
            var names = "";

            foreach (var alias in ParseSubscriptionAliasesToListOfSubscriptionsAlias(subscriptionAliases))
            {
                var subscriptionAlias = new SubscriptionAlias(alias);
                var provider = providers.FirstOrDefault(x => x.UniqueName == subscriptionAlias.ProviderName);
                var item = provider == null ? null : provider.GetListItems().FirstOrDefault(x => x.Value == subscriptionAlias.ProviderDataKey);
                if (item != null)
                {
                    // Each name is appended with a leading comma, e.g. two matches News and Offers
                    // give ",News,Offers". With no match the result is "".
                    names += "," + item.Text;
                }
            }

            return names;
        }

        public static bool Unsubscribe(string email, string subscriptionAlias)
        {
            var alias = new SubscriptionAlias(subscriptionAlias);
            var provider = GetProviders().FirstOrDefault(x => x.UniqueName == alias.ProviderName);

            // Returns false when no configured provider matches; otherwise returns the provider's
            // own result.
            return provider != null && provider.Unsubscribe(email, alias.ProviderDataKey);
        }
    }
}
