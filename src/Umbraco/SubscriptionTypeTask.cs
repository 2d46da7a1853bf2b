/*
 * Handles the legacy delete task for a mailing list: the id parsed from Alias is used first to
 * remove the list's subscribers and then to remove the list itself.
 */
using System;
using System.Collections.Generic;
using umbraco.interfaces;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Core.Interfaces.Data;

namespace NewsletterStudio.Umbraco
{
    public class SubscriptionTypeTask : ITask
    {

        #region ITask Members

        public int TypeID { get; set; }

        public int UserId { set { } }

        public string Alias { get; set; }

        public int ParentID { get; set; }

        public bool Save()
        {
            throw new NotImplementedException("Save is not implementet in Umbraco.SubscriptionTypeTask");
        }

        public bool Delete()
        {
            // Matches the node ids built by loadSubscriptions, so "mailinglist_5" yields 5;
            // Convert.ToInt32 throws if anything other than digits remains.
            var mailingListId = Convert.ToInt32(Alias.Replace("mailinglist_", ""));

            // && short-circuits: if removing the subscribers returns false, the list is not
            // removed and Delete returns false.
            return GlobalFactory.Current.SubscriberRepository.RemoveByMailingListId(mailingListId) && GlobalFactory.Current.MailingListRepository.Remove(mailingListId);
        }

        #endregion
    }
}
