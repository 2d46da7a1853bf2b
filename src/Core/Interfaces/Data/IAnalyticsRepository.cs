/*
 * Supplies the headline figures of one newsletter's report, each a count keyed by newsletter id,
 * plus a per-link click breakdown as view models.
 */
using NewsletterStudio.Core.ViewModels;
using System.Collections.Generic;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IAnalyticsRepository 
    {
        int CountRecivers(int newsletterId);

        int CountSent(int newsletterId);

        int CountErrors(int newsletterId);

        int CountOpened(int newsletterId);
        
        int CountClicks(int newsletterId);

        int CountUnsubscribe(int newsletterId);

        IList<ClickSummeryViewModel> GetClickSummery(int newsletterId);
    }
}
