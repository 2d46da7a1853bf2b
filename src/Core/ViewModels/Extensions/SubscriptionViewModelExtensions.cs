/*
 * Flattens subscription groups into their checked items lazily, so the result reflects Checked
 * values at the moment it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace NewsletterStudio.Core.ViewModels.Extensions
{
    public static class SubscriptionViewModelExtensions
    {
        public static IEnumerable<SubscriptionListItemViewModel> GetSelectedLists(this IEnumerable<SubscriptionViewModel> vm)
        {
            return vm.SelectMany(x => x.Subscriptions.Where(s => s.Checked));
        }
    }
}
