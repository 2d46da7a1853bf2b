/*
 * Builds the data for the subscription picker: one group per subscription provider, and one
 * unchecked entry for each list item the provider offers. An entry's alias joins the provider's
 * UniqueName and the item value with an underscore; for example "ns" and "12" give "ns_12".
 * Subscriber counts are filled in only for providers that implement ICountable. Other entries keep
 * a count of zero and IsCountable false.
 */
using System.Collections.Generic;
using NewsletterStudio.Bll.Providers;
using NewsletterStudio.Core.ViewModels;

namespace NewsletterStudio.Infrastucture.Services
{
    public class SubscriptionService
    {
        public List<SubscriptionViewModel> GetSubscriptions()
        {
            var subscriptions = new List<SubscriptionViewModel>();

            foreach (var provider in SubscriptionProviderFactory.GetProviders())
            {
                var subscription = new SubscriptionViewModel();
                subscription.Name = provider.DisplayName;

                foreach (var item in provider.GetListItems())
                {
                    var listItem = new Core.ViewModels.SubscriptionListItemViewModel()
                    {
                        Alias = string.Format("{0}_{1}", provider.UniqueName, item.Value),
                        Name = item.Text,
                        Checked = false,
                        SubscribersCount = 0,
                        IsCountable = false
                    };

                    // An ICountable provider is asked for a count once for each list item.
                    if (provider is Bll.Providers.ICountable)
                    {
                        listItem.SubscribersCount = ((Bll.Providers.ICountable)provider).GetCount(item.Value);
                        listItem.IsCountable = true;
                    }

                    subscription.Subscriptions.Add(listItem);
                }

                subscriptions.Add(subscription);
            }


            return subscriptions;
        }
    }
}
