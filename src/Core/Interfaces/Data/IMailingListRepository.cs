/*
 * Declares storage for mailing lists: the generic repository operations plus a query that returns
 * every list.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IMailingListRepository : IRepository<MailingList>
    {
        IList<MailingList> GetAll();
    }
}
