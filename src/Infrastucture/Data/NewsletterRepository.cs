/*
 * Queries and saves Newsletter rows in ns_Newsletters through the inherited _db. Sent newsletters
 * are split into recent and archived by a cutoff 90 days before the repository was created. Every
 * other status counts as a draft. GetScheduledThatShouldBeSent lists unsent newsletters that are
 * either due or paused.
 */
using System;
using System.Collections.Generic;
using NewsletterStudio.Core;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Data
{
    public class NewsletterRepository : PPRepositoryBase, INewsletterRepository
    {
        /// <summary>
        /// Computed once per instance. A repository created on day 100 uses day 10 as its cutoff
        /// for as long as it lives, so a newsletter sent on day 10 counts as sent and one sent on
        /// day 9 as archived.
        /// </summary>
        private DateTime compareDate = DateTime.Now.AddDays(-90);

        public NewsletterRepository() : base() { }

        public virtual Newsletter GetById(int id)
        {
            return _db.First<Newsletter>("SELECT * FROM ns_Newsletters WHERE Id = @0", id);
        }

        public virtual IList<Newsletter> GetByStatus(params int[] statusIds)
        {
            // The status array is expanded into the IN list, one parameter per value.
            return _db.Fetch<Newsletter>("SELECT * FROM ns_Newsletters WHERE Status IN (@0) ORDER BY CreatedDate DESC", statusIds);
        }

        public virtual int CountDraft()
        {
            return _db.ExecuteScalar<int>("SELECT COUNT(id) FROM ns_Newsletters WHERE Status != @0", NewsletterStatus.Sent);
        }

        public virtual int CountSent()
        {
            return _db.ExecuteScalar<int>("SELECT COUNT(id) FROM ns_Newsletters WHERE Status = @0 AND SentDate >= @1", NewsletterStatus.Sent, compareDate);
        }

        public virtual int CountArchive()
        {
            return _db.ExecuteScalar<int>("SELECT COUNT(id) FROM ns_Newsletters WHERE Status = @0 AND SentDate < @1", NewsletterStatus.Sent, compareDate);
        }

        public virtual IList<Newsletter> GetDraft()
        {
            return _db.Fetch<Newsletter>("SELECT * FROM ns_Newsletters WHERE Status != @0", NewsletterStatus.Sent);
        }

        public virtual IList<Newsletter> GetSent()
        {
            return _db.Fetch<Newsletter>("SELECT * FROM ns_Newsletters WHERE Status = @0 AND SentDate >= @1 ORDER BY SentDate DESC", NewsletterStatus.Sent, compareDate);
        }

        public virtual IList<Newsletter> GetArchived()
        {
            return _db.Fetch<Newsletter>("SELECT * FROM ns_Newsletters WHERE Status = @0 AND SentDate < @1 ORDER BY SentDate DESC", NewsletterStatus.Sent, compareDate);
            
		}

        public virtual IList<Newsletter> GetScheduledThatShouldBeSent()
        {
			// A row qualifies when SentDate is null, its status is not Sending, and either
			// ScheduledSendDate is before now or the status is Pausing. A paused newsletter is
			// therefore picked up whatever its schedule.
			return _db.Fetch<Newsletter>("SELECT * FROM ns_Newsletters WHERE SentDate IS NULL AND " + Syntaxt.GetQuotedName("Status") + " != @0 AND (ScheduledSendDate < @1 OR " + Syntaxt.GetQuotedName("Status") + " = @2)", NewsletterStatus.Sending, DateTime.Now, NewsletterStatus.Pausing);
        }

        public virtual IList<Newsletter> GetBy(string name)
        {
            return _db.Fetch<Newsletter>("SELECT * FROM ns_Newsletters WHERE Name = @0", name);
        }

		public Newsletter GetByContentNodeId(int nodeId)
		{
			// FirstOrDefault returns null when no newsletter has this content node, unlike
			// GetById, which throws.
			return _db.FirstOrDefault<Newsletter>("SELECT * FROM ns_Newsletters WHERE ContentNodeId = @0", nodeId);
		}

        public virtual int Save(Newsletter newsletter)
        {
            // An Id of 0 inserts and returns the new Id. Otherwise the method returns the number
            // of updated rows.
            if (newsletter.Id == 0)
            {
                _db.Insert("ns_Newsletters", "Id", newsletter);
                return newsletter.Id;              
            }
            else
            {
                return _db.Update("ns_Newsletters", "Id", newsletter);
            }
        }

        public virtual bool Remove(int id)
        {
            return _db.Execute("DELETE FROM ns_Newsletters WHERE Id = @0", id) > 0;            
        }
    }
}
