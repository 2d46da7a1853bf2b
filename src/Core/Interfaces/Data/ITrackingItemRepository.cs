/*
 * Declares storage for tracking records tied to a newsletter and an email address, with counts,
 * listings and removal by newsletter.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface ITrackingItemRepository : IRepository<TrackingItem>
    {
        bool RemoveByNewsletterId(int newsletterId);

        /// <summary>
        /// This overload adds a minutes argument to the same newsletter, email and type filter as
        /// the next one.
        /// </summary>
        int CountBy(int newsletterId, string email, int trackingType, int minutesSinceOpen);
        int CountBy(int newsletterId, string email, int trackingType);
        IList<TrackingItem> GetBy(int newsletterId, string email);
    }
}
