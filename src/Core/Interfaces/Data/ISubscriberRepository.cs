/*
 * Declares storage for subscribers grouped by mailing list, adding listing, paging, counting,
 * duplicate lookup, bulk removal and status changes to the generic repository contract.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface ISubscriberRepository : IRepository<Subscriber>
    {
        IList<Subscriber> GetAllSubscribers(int mailingListId);

        IList<Subscriber> GetAllValidSubscribers(int mailingListId);

        int CountAllValidSubscribers(int mailingListId);

        /// <summary>
        /// Two paged search overloads, both filtered by mailing list and status string: this one
        /// takes separate name and email filters, the next one a single search text.
        /// </summary>
        PagedResult<Subscriber> GetAllSubscribers(int mailingListId, string status, string name, string email, IPager page);

        PagedResult<Subscriber> GetAllSubscribers(int mailingListId, string status, string searchText, IPager page);

        IList<Subscriber> GetSubscribersByEmail(string email);

        bool Remove(int[] ids);

        bool RemoveByMailingListId(int mailingListId);

        IList<Subscriber> GetDuplicates(int mailingListId);    

        int CountSubscribersBy(string status, int mailingListId);

        bool SetAsActive(int[] ids);


        /// <summary>
        /// Takes a list of hard-bounce email addresses rather than subscriber ids.
        /// </summary>
        void SetAsBounced(List<string> listHardBounceEmails);

        /// <summary>
        /// Takes a send-failure count rather than ids, so the implementation chooses which
        /// subscribers are affected.
        /// </summary>
        void SetAsUnsubscribed(int sendFailuresBeforeUnsubscribingSubscriber);
    }
}
