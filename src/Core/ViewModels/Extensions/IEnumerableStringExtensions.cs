/*
 * Turns URL strings into list items, one for each entry that UrlListParser returns in
 * DistinctClicks. Each item's value is the click Id as text. Its label is the URL passed through
 * TruncateString with a limit of 65 and "..." as the suffix.
 */
using System.Collections.Generic;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Web;

namespace NewsletterStudio.Core.ViewModels.Extensions
{
    public static class IEnumerableStringExtensions
    {
        public static IList<ListItemViewModel> ToListItemViewModels(this IEnumerable<string> urlList)
        {
            var listItems = new List<ListItemViewModel>();
            foreach (var urlClick in new UrlListParser(urlList).DistinctClicks)
            {
                listItems.Add(new ListItemViewModel()
                                  {
                                      Value = urlClick.Id.ToString(),
                                      Text = GlobalFactory.Current.UmbracoUtilities.TruncateString(urlClick.Url, 65, "...")
                                  });
            }
            return listItems;
        }
    }
}
