/*
 * Declares storage operations for the per-recipient send records of a newsletter, adding queue,
 * status, count and lookup queries to the generic save, remove and fetch-by-id contract.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IEmailTrackingItemRepository : IRepository<EmailTrackingItem>
    {
        IList<EmailTrackingItem> DequeueForSendout(int newsletterId, int count);

        bool SetAsSucceeded(int[] arrIds);
        
        /// <summary>
        /// Two overloads: this one filters by status as well as newsletter, the next by newsletter
        /// only.
        /// </summary>
        int CountBy(int status, int newsletterId);

        int CountBy(int newsletterId);

        bool RemoveByNewsletterId(int newsletterId);

        void SetStatus(List<string> listHardBounceEmails, string errorMessage, int status);
        
        IList<EmailTrackingItem> GetBy(int newsletterId, int emailTrackingItemStatus);

        EmailTrackingItem GetBy(string email, int newsletterId);
    }
}
