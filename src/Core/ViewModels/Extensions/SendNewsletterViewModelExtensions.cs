/*
 * Maps in both directions between a newsletter's comma-separated subscription aliases and the
 * checked items of the send view model's subscription groups.
 */
using System.Collections.Generic;
using System.Linq;

namespace NewsletterStudio.Core.ViewModels.Extensions
{
    public static class SendNewsletterViewModelExtensions
    {
        public static void SelectSavedSubscriptions(this SendNewsletterViewModel vm)
        {
            // Example: "news, offers,," gives {"news", "offers"}. SubscriptionAlias must not be
            // null.
            var savedAliases = vm.Newsletter.SubscriptionAlias
                .Split(new[] {','}, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(alias => alias.Trim())
                .ToArray();

            for (int i = 0; i < vm.Subscriptions.Count; i++)
            {
                for (int j = 0; j < vm.Subscriptions[i].Subscriptions.Count; j++)
                {
                    // Only sets Checked; an item that is already checked stays checked even if its
                    // alias is absent.
                    if (savedAliases.Contains(vm.Subscriptions[i].Subscriptions[j].Alias))
                        vm.Subscriptions[i].Subscriptions[j].Checked = true;
                }
            }
        }

        public static string ValuesAsCommaSeparated(this IList<SubscriptionViewModel> list)
        {
            var buffer = new List<string>();
            foreach (var sub in list)
            {
                foreach (var item in sub.Subscriptions.Where(x => x.Checked))
                {
                    buffer.Add(item.Alias);
                }
            }
            // Joins the checked aliases in group order without spaces, for example "news,offers";
            // with none checked it gives an empty string.
            return buffer.Count > 0 ? string.Join(",", buffer.ToArray()) : string.Empty;
        }
    }
}
