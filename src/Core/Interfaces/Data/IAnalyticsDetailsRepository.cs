/*
 * Read side of per-newsletter analytics detail: the distinct tracked URLs, a paged view filtered
 * by one parameter, and unique counts within a date range.
 */
using NewsletterStudio.Core.ViewModels;
using System.Collections.Generic;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IAnalyticsDetailsRepository
    {
        IEnumerable<string> GetUrlsByNewsletterId(int newsletterId);

        AnalyticsDetailsViewModel GetViewBy(int newsletterId, string paramName, string paramValue, IPager pager);
        int CountUniqueBy(int newsletterId, int trackingType, System.DateTime startCompare, System.DateTime endCompare);
    }
}
