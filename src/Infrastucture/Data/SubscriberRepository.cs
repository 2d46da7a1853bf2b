/*
 * Reads and writes subscribers in ns_Subscribers through the _db adaptor, where SubscriptionId
 * holds the mailing list. Save inserts or updates by Id, and the read methods filter by list,
 * status, name or email, paging through _db.Page into a PagedResult. The remaining methods delete
 * rows or change Status and ErrorCount in bulk. A valid subscriber is one in the list with
 * ErrorCount below 4 or null and a status other than Unsubscribed; the fetch and the count of
 * valid subscribers apply the same three conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Infrastucture.Data
{
    public class SubscriberRepository : PPRepositoryBase, ISubscriberRepository
    {
        #region ISubscriberRepository Members
        /// <summary>
        /// Returns the new Id after an insert but the affected row count after an update, so the
        /// value means different things in the two branches.
        /// </summary>
        public virtual int Save(Subscriber subscriber)
        {
            if (subscriber.Id == 0)
            {
                _db.Insert("ns_Subscribers", "Id", subscriber);

                return subscriber.Id;
            }
            else
            {
                return _db.Update("ns_Subscribers", "Id", subscriber);
            }
        }

        public virtual Subscriber GetById(int subscriberId)
        {
            return _db.First<Subscriber>("select * from ns_Subscribers WHERE id = @0", subscriberId);
        }

        public virtual IList<Subscriber> GetAllSubscribers(int mailingListId)
        {
            return _db.Fetch<Subscriber>("SELECT * FROM ns_Subscribers WHERE SubscriptionId = @0" +                               
                                         " ORDER by id", mailingListId);
        }

        public virtual IList<Subscriber> GetAllValidSubscribers(int mailingListId)
        {
            // PetaPoco combines chained Where calls with AND and wraps each in parentheses, so the
            // OR on ErrorCount stays inside its own condition.
            var sql = new Sql("select * from ns_Subscribers")
              .Where("SubscriptionId = @0", mailingListId)
              .Where("ErrorCount < 4 OR ErrorCount is null")
              .Where("Status != @0", SubscriberStatus.Unsubscribed)
              .OrderBy("id");

            return _db.Fetch<Subscriber>(sql);
        }

        /// <summary>
        /// Only non-empty filters enter the condition string, yet all four values are always bound.
        /// A non-numeric status makes Convert.ToInt32 throw, and -1 merely fills the unused
        /// parameter. name and email match as substrings, e.g. "ann" becomes "%ann%".
        /// </summary>
        public virtual PagedResult<Subscriber> GetAllSubscribers(int mailingListId, string status, string name, string email, IPager page)
        {
            string myConditions = "SubscriptionId = @subscriptionId";

            if (!string.IsNullOrEmpty(status))
                myConditions += " AND Status = @status";

            if (!string.IsNullOrEmpty(name))
                myConditions += " AND name LIKE @name";

            if (!string.IsNullOrEmpty(email))
                myConditions += " AND email LIKE @email";

            var sql = new Sql("SELECT * FROM ns_Subscribers WHERE ")
                      .Append(myConditions, new {
                          subscriptionId = mailingListId,
                          status = !string.IsNullOrEmpty(status) ? Convert.ToInt32(status) : -1,
                          name = "%" + name + "%",
                          email = "%" + email + "%"
                      });

            sql.Append("ORDER BY id DESC");

            var result = _db.Page<Subscriber>(page.Page, page.PageSize, sql);

            return new PagedResult<Subscriber>()
            {
                Items = result.Items,
                TotalCount = result.TotalItems
            };
        }

        /// <summary>
        /// Text that passes Api.IsValidEmail is matched against email without wildcards, so only
        /// the same email matches, apart from LIKE's own % and _ characters. Any other text is
        /// matched as a substring of email or name.
        /// </summary>
        public virtual PagedResult<Subscriber> GetAllSubscribers(int mailingListId, string status, string searchText, IPager page)
        {
            string myConditions = "SubscriptionId = @subscriptionId";

            if (!string.IsNullOrEmpty(status))
                myConditions += " AND Status = @status";

            if (!string.IsNullOrEmpty(searchText))
            {
                if (Api.IsValidEmail(searchText))
                {
                    myConditions += " AND email LIKE @searchText";
                }
                else
                {
                    myConditions += " AND (email LIKE @searchTextWithWildCard OR name LIKE @searchTextWithWildCard)";
                }
            }
            var sql = new Sql("SELECT * FROM ns_Subscribers WHERE ")
                      .Append(myConditions, new
                      {
                          subscriptionId = mailingListId,
                          status = !string.IsNullOrEmpty(status) ? Convert.ToInt32(status) : -1,
                          searchText = searchText,
                          searchTextWithWildCard = "%" + searchText + "%"
                      });

            sql.Append("ORDER BY id DESC");

            var result = _db.Page<Subscriber>(page.Page, page.PageSize, sql);

            return new PagedResult<Subscriber>()
            {
                Items = result.Items,
                TotalCount = result.TotalItems
            };
        }

        public virtual IList<Subscriber> GetSubscribersByEmail(string email)
        {
            var sql = new Sql("select * from ns_Subscribers").Where("Email = @0", email);
           
            return _db.Fetch<Subscriber>(sql);
        }


        public virtual bool Remove(int id)
        {
            int result = _db.Execute("DELETE FROM ns_Subscribers WHERE Id = @0", id);

            return result > 0;
        }

        /// <summary>
        /// An empty array returns false before any query, and a null array throws on Count().
        /// Otherwise PetaPoco expands the array into one IN parameter per id, and true is returned
        /// whatever the number of deleted rows.
        /// </summary>
        public virtual bool Remove(int[] ids)
        {
            if (ids.Count() == 0)
                return false;

            var sql = new Sql("DELETE FROM ns_Subscribers WHERE ID IN (@0)", ids);
            _db.Execute(sql);

            return true;
        }

        public virtual bool RemoveByMailingListId(int mailingListId)
        {
            _db.Execute("DELETE FROM ns_Subscribers WHERE SubscriptionId = @0", mailingListId);

            return true;
        }

        /// <summary>
        /// The inner query finds emails that appear more than once in the list, and the join
        /// returns all their rows newest Id first. The loop keeps only the first row per email,
        /// which is the highest Id, e.g. rows 5, 9 and 12 for one email yield only 12.
        /// </summary>
        public virtual IList<Subscriber> GetDuplicates(int mailingListId)
        {

            var sql = string.Format(@"select *
                            from ns_Subscribers as s
                            inner join (
                                SELECT email, COUNT(*) AS dupeCount                                
                                FROM ns_Subscribers
                                WHERE SubscriptionId = {0}
                                GROUP BY email
                                HAVING COUNT(*) > 1
                            ) oc on s.email = oc.email
                           WHERE s.SubscriptionId = {0}
                           order by id desc", mailingListId);
            
            var list = _db.Fetch<Subscriber>(sql);

            var removingList = new List<Subscriber>();

            var distinctList = list.Select(x => x.Email).Distinct();

            foreach (var email in distinctList)
            {
                removingList.AddRange(list.Where(x => x.Email == email).Take(1));
            }

            return removingList;
        }

        /// <summary>
        /// Each filter is added only when given: an empty status counts all statuses, and a
        /// mailingListId of 0 or below counts across all lists. When both are given, the two Where
        /// clauses are joined with AND.
        /// </summary>
        public virtual int CountSubscribersBy(string status, int mailingListId)
        {
            var sql = new Sql("SELECT COUNT(id) FROM ns_Subscribers");

            if (!string.IsNullOrEmpty(status))
                sql = sql.Where("status = @status", new { status = Convert.ToInt32(status) });

            if (mailingListId > 0)
                sql = sql.Where("SubscriptionId = @mailingListId", new { mailingListId = mailingListId });

            return _db.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// An empty array returns true without touching the database; the Status name is quoted
        /// through the syntax provider, and the result is true only if some row changed.
        /// </summary>
        public virtual bool SetAsActive(int[] ids)
        {
            if (ids.Count() <= 0)
                return true;

            int result = _db.Execute("UPDATE ns_Subscribers SET " + Syntaxt.GetQuotedName("Status") + " = @0 WHERE Id IN (@1)", SubscriberStatus.Active, ids);

            return result > 0;
        }

        /// <summary>
        /// Matches by email across every mailing list, setting Status to Bounced and raising
        /// ErrorCount by one; a null ErrorCount stays null, since null + 1 is null in SQL.
        /// </summary>
        public virtual void SetAsBounced(List<string> listHardBounceEmails)
        {
            _db.Execute("UPDATE ns_Subscribers " +
                      "SET Status = @0, ErrorCount = ErrorCount + 1 WHERE email in (@1)",
                      SubscriberStatus.Bounced, listHardBounceEmails);
        }

        /// <summary>
        /// Applies to every list; e.g. an argument of 3 unsubscribes rows with ErrorCount 4 or
        /// more, and rows with a null ErrorCount never match.
        /// </summary>
        public virtual void SetAsUnsubscribed(int sendFailuresBeforeUnsubscribingSubscriber)
        {
            _db.Execute("UPDATE ns_Subscribers " +
                                     "SET Status = @0 WHERE ErrorCount > @1",
                                     SubscriberStatus.Unsubscribed, sendFailuresBeforeUnsubscribingSubscriber);
        }

        public virtual int CountAllValidSubscribers(int mailingListId)
        {
            var sql = new Sql("select count(*) from ns_Subscribers")
              .Where("SubscriptionId = @0", mailingListId)
              .Where("ErrorCount < 4 OR ErrorCount is null")
              .Where("Status != @0", SubscriberStatus.Unsubscribed);

            return _db.ExecuteScalar<int>(sql);
        }
        #endregion
    }
}
