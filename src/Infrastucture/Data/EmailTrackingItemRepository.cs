/*
 * Reads and writes the per-recipient sendout rows of ns_EmailTrackingItems through the _db object
 * inherited from PPRepositoryBase. DequeueForSendout picks the next batch of unsent rows for a
 * newsletter, and SetAsSucceeded marks a batch as sent. Picking a row does not change its status,
 * so it comes back in later batches until it is marked. Other methods look up, count, update and
 * delete rows by newsletter, email or status.
 */
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Data
{
    public class EmailTrackingItemRepository : PPRepositoryBase, IEmailTrackingItemRepository
    {
        public EmailTrackingItemRepository() : base() { }

        /// <summary>
        /// An Id of 0 means a new row: after Insert the object's Id holds the generated key, which
        /// is returned. Otherwise the method returns the number of updated rows, so the result
        /// means different things in the two cases.
        /// </summary>
        public virtual int Save(EmailTrackingItem emailTrackingItem)
        {
            if (emailTrackingItem.Id == 0)
            {
                _db.Insert("ns_EmailTrackingItems", "Id", emailTrackingItem);
                return emailTrackingItem.Id;              
            }
            else
            {
                return _db.Update("ns_EmailTrackingItems", "Id", emailTrackingItem);
            }
        }
       
        public virtual bool Remove(int emailTrackingItemId)
        {
            _db.Execute("DELETE FROM ns_EmailTrackingItems WHERE id = @0", emailTrackingItemId);
            return true;
        }

        public virtual bool RemoveByNewsletterId(int newsletterId)
        {
            _db.Execute("DELETE FROM ns_EmailTrackingItems WHERE Newsletter_Id = @0", newsletterId);
            return true;
        }

        public virtual EmailTrackingItem GetById(int emailTrackingItemId)
        {
            return _db.First<EmailTrackingItem>("SELECT * FROM ns_EmailTrackingItems WHERE id = @0", emailTrackingItemId);
        }

        public virtual IList<EmailTrackingItem> DequeueForSendout(int newsletterId, int count)
        {
            // Page 1 with count items gives the first count NotSent rows by ascending Id. For
            // example, with count 50 and rows 1 to 120 unsent, rows 1 to 50 come back.
            return _db.Page<EmailTrackingItem>(1, count, "SELECT * FROM ns_EmailTrackingItems WHERE " + Syntaxt.GetQuotedName("Status") + " = @0 AND Newsletter_Id = @1 ORDER BY Id", (int)EmailTrackingItemStatus.NotSent, newsletterId).Items;
        }

        public virtual bool SetAsSucceeded(int[] arrIds)
        {
            if (arrIds.Count() <= 0)
            {
                return false;
            }
            // The integer ids are written into the SQL text as an IN list, e.g. {4, 7, 9} gives
            // "4,7,9". SendDate gets this process's local time, and the result is true when at
            // least one row changed.
            var list = string.Join(",", arrIds.Select(x => x.ToString()).ToArray());
            list = list.TrimEnd(",");

            return _db.Execute("UPDATE ns_EmailTrackingItems SET SendDate = @0, " + Syntaxt.GetQuotedName("Status") + " = @1 WHERE Id IN (" + list + ")", System.DateTime.Now, (int)EmailTrackingItemStatus.Succeeded) > 0;
        }

        public virtual void SetStatus(List<string> listHardBounceEmails, string errorMessage, int status)
        {
            // A null or empty list returns before any SQL runs.
            if (listHardBounceEmails == null || listHardBounceEmails.Count == 0)
            {
                return;
            }
            // PetaPoco expands the list argument into one parameter per address inside IN (...).
            _db.Execute("UPDATE ns_EmailTrackingItems SET " + Syntaxt.GetQuotedName("Status") + " = @0, Error = @1 WHERE email in (@2)", status, errorMessage, listHardBounceEmails);
        }

        public virtual IList<EmailTrackingItem> GetBy(int newsletterId, int emailTrackingItemStatus)
        {
            return _db.Fetch<EmailTrackingItem>("SELECT * FROM ns_EmailTrackingItems WHERE Newsletter_Id = @0 AND " + Syntaxt.GetQuotedName("Status") + " = @1", newsletterId, emailTrackingItemStatus);
        }

        public EmailTrackingItem GetBy(string email, int newsletterId)
        {
            // First throws when no row matches both the email and the newsletter.
            return _db.First<EmailTrackingItem>("SELECT * FROM ns_EmailTrackingItems WHERE Email = @0 AND Newsletter_Id = @1", email, newsletterId);            
        }

        public virtual int CountBy(int status, int newsletterId)
        {
            var sql = new NewsletterStudio.Infrastucture.Data.PetaPoco.Sql("SELECT COUNT(id) FROM ns_EmailTrackingItems WHERE " + Syntaxt.GetQuotedName("Status") + " = @0 AND Newsletter_Id = @1", status, newsletterId);

            return _db.ExecuteScalar<int>(sql);
        }
        
        public virtual int CountBy(int newsletterId)
        {
            return _db.ExecuteScalar<int>("SELECT COUNT(id) FROM ns_EmailTrackingItems WHERE Newsletter_Id = @0", newsletterId);
        }
    }
}
