/*
 * Declares storage for newsletters, adding counts and listings for draft, sent and archived
 * newsletters, a status filter, a name lookup and a content node lookup to the generic contract.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface INewsletterRepository : IRepository<Newsletter>
    {
        /// <summary>
        /// Takes a params array, so callers can pass any number of status ids.
        /// </summary>
        IList<Newsletter> GetByStatus(params int[] statusIds);

        int CountDraft();

        int CountSent();

        int CountArchive();

        IList<Newsletter> GetDraft();

        IList<Newsletter> GetSent();

        IList<Newsletter> GetArchived();

        IList<Newsletter> GetScheduledThatShouldBeSent();

        /// <summary>
        /// Returns a list, so one name can match several newsletters.
        /// </summary>
        IList<Newsletter> GetBy(string name);

        Newsletter GetByContentNodeId(int nodeId);
    }
}
