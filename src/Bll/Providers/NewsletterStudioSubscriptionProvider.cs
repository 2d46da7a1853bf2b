/*
 * Subscription provider backed by the package's mailing list and subscriber repositories, which it
 * takes from GlobalFactory when constructed. List items are mailing lists with the numeric id as
 * value. That same value comes back as listItemValue in GetSubscribersForSendOut and GetCount to
 * select the valid subscribers of one list. Unsubscribing changes a subscriber's status and saves
 * it through the repository; it does not delete rows. Implementing ICountable lets callers ask for
 * a list's subscriber count without loading the subscribers.
 */
using System;
using NewsletterStudio.Bll.Providers.Model;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Core.Model;
using System.Collections.Generic;

namespace NewsletterStudio.Bll.Providers
{
    public class NewsletterStudioSubscriptionProvider : SubscriptionProviderBase, ICountable
    {
        private IMailingListRepository _mailingListRepository;
        private ISubscriberRepository _subscriberRepository;

        /// <summary>
        /// Repositories are resolved once per instance, so a provider keeps whatever
        /// GlobalFactory.Current held when it was constructed.
        /// </summary>
        public NewsletterStudioSubscriptionProvider()
        {
            _mailingListRepository = GlobalFactory.Current.MailingListRepository;
            _subscriberRepository = GlobalFactory.Current.SubscriberRepository;
        }

        public override string UniqueName
        {
            get { return "NewsletterStudioSubscriptionProvider"; }
        }

        public override string DisplayName
        {
            get { return "Newsletter Studio Subscriptions"; }
        }

        public override List<Receiver> GetSubscribersForSendOut(string listItemValue, SendOutParams parameters)
        {
            // Expects a mailing list id from GetListItems. Convert.ToInt32 throws a
            // FormatException for non-numeric text and returns 0 for null.
            int mailingListId = Convert.ToInt32(listItemValue);

            // The repository decides which subscribers are valid. Each one becomes a Receiver
            // whose DataProviderKey is the subscriber id.
            IList<Subscriber> subscribers = this._subscriberRepository.GetAllValidSubscribers(mailingListId);

            var receivers = new List<Receiver>();

            foreach (Subscriber subscriber in subscribers)
            {
                receivers.Add(new Receiver
                {
                    Email = subscriber.Email,
                    Fullname = subscriber.Name,
                    DataProviderKey = subscriber.Id.ToString()
                });
            }

            return receivers;
        }

        /// <summary>
        /// This is an iterator, so the repository is queried only when the result is enumerated,
        /// and again on each enumeration.
        /// </summary>
        public override IEnumerable<ListItem> GetListItems()
        {
            IEnumerable<MailingList> mailingLists = this._mailingListRepository.GetAll();

            foreach (MailingList mailingList in mailingLists)
            {

                yield return new ListItem
                {
                    Text = mailingList.Name,
                    Value = mailingList.Id.ToString()
                };

            }
        }

        public override bool CanEditSubsciber
        {
            get { return true; }
        }

        public override string GetEditUrl(string subscribeListId, string email)
        {

            // subscribeListId is an alias such as NewsletterStudioSubscriptionProvider_1. The text
            // after the first underscore, here 1, must be numeric. Example: that alias with e-mail
            // x+y gives ...subscription.aspx?id=1&searchEmail=x%2by.
            int id = Convert.ToInt32(this.GetProviderDataKeyFromSubscriptionId(subscribeListId));

            return String.Format("/umbraco/newsletterstudio/pages/subscription.aspx?id={0}" + "&searchEmail={1}", id, System.Web.HttpUtility.UrlEncode(email));
        }

        /// <summary>
        /// Unsubscribed is written to every subscription that shares the e-mail; true if at least one
        /// save reported affected rows.
        /// </summary>
        public override bool Unsubscribe(string email)
        {
            int unsubscribed = 0;
            // With no matching subscribers the loop never runs and the result is false.
            foreach (Subscriber subscriber in _subscriberRepository.GetSubscribersByEmail(email))
            {
                subscriber.Status = SubscriberStatus.Unsubscribed;
                if (_subscriberRepository.Save(subscriber) > 0)
                {
                    unsubscribed++;
                };
            }

            return unsubscribed > 0;
        }

        public override bool Unsubscribe(string email, string listItemId)
        {
            int unsubscribed = 0;

            // Only subscriptions whose SubscriptionId equals listItemId change. listItemId is
            // parsed inside the loop, so a non-numeric value throws only when at least one
            // subscriber has this e-mail.
            foreach (Subscriber subscriber in _subscriberRepository.GetSubscribersByEmail(email))
            {
                if (subscriber.SubscriptionId == Convert.ToInt32(listItemId))
                {
                    subscriber.Status = SubscriberStatus.Unsubscribed;
                    if (_subscriberRepository.Save(subscriber) > 0)
                    {
                        unsubscribed++;
                    }
                    ;
                }
            }

            return unsubscribed > 0;
        }

        /// <summary>
        /// Parses listItemValue the same way as GetSubscribersForSendOut and leaves the counting to
        /// the repository.
        /// </summary>
        public int GetCount(string listItemValue)
        {
            var id = Convert.ToInt32(listItemValue);
            return _subscriberRepository.CountAllValidSubscribers(id);
        }
    }
}
