/*
 * Stores MailingList objects in the ns_Subscriptions table through the inherited _db, with save,
 * delete, lookup by id and a list of all ordered by id.
 */
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.Extensions;

namespace NewsletterStudio.Infrastucture.Data
{
    public class MailingListRepository : PPRepositoryBase, IMailingListRepository
    {
        /// <summary>
        /// An Id of 0 inserts and returns the generated Id. Otherwise the method returns the number
        /// of updated rows.
        /// </summary>
        public virtual int Save(MailingList mailistList)
        {
            if (mailistList.Id == 0)
            {
                _db.Insert("ns_Subscriptions", "Id", mailistList);
                return mailistList.Id;
            }
            else
            {
                return _db.Update("ns_Subscriptions", "Id", mailistList);
            }
        }

        public virtual bool Remove(int mailingListId)
        {
            // True only when a row with this id existed and was deleted.
            return (_db.Execute("DELETE FROM ns_subscriptions WHERE id = @0", mailingListId) > 0);
        }

        public virtual MailingList GetById(int mailingListId)
        {
            // First throws when no mailing list has this id.
            return _db.First<MailingList>("select * from ns_subscriptions WHERE id = @0", mailingListId);
        }

        public virtual IList<MailingList> GetAll()
        {
            return _db.Fetch<MailingList>("select * from ns_subscriptions order by id");
        }
    }
}
