/*
 * Provides static entry points for checking addresses and adding e-mail subscribers to mailing
 * lists. Every Subscribe overload ends in the three-argument version. When no name is given, the
 * name is derived from the address; when no list is given, the first list the mailing list
 * repository returns is used. That final version validates its input, then either reactivates an
 * existing subscriber on the same list or saves a new one with status Added. Unsubscribing is
 * handed to the subscription provider factory, which works by list alias.
 */
using System;
using System.Linq;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;

namespace NewsletterStudio
{
    public static class Api
    {
        #region E-mail

        public static bool IsValidEmail(string email)
        {
            return Common.IsValidEmail(email);
        }

        /// <summary>
        /// Subscribes a email to the default subscription
        /// </summary>
        /// <returns>Success</returns>
        /// <remarks>
        /// Name will automatically be Etracted from email (e.g john.smith@domain.com becomes John Smith)
        /// </remarks>
        public static bool Subscribe(string email)
        {
            return Subscribe(email, ExtractNameFromEmail(email));
        }

        /// <summary>
        /// Subscribes a email to the default subscription
        /// </summary>
        /// <returns>Success</returns>
        public static bool Subscribe(string email, string name)
        {
            // First() throws when the repository returns no mailing lists, so this overload needs
            // at least one list to exist.
            var mailingList = GlobalFactory.Current.MailingListRepository.GetAll().First();
            return Subscribe(email, name, mailingList.Id);
        }

        /// <summary>
        /// Subscribes a email to the given subscription
        /// </summary>
        /// <returns>Success</returns>
        /// <remarks>
        /// Name will automatically be Etracted from email (e.g john.smith@domain.com becomes John Smith)
        /// </remarks>
        public static bool Subscribe(string email, int subscriptionId)
        {
            return Subscribe(email, ExtractNameFromEmail(email), subscriptionId);
        }

        /// <summary>
        /// Subscribes A email and name to a mailinglist (using the mailingListId)
        /// </summary>
        /// <returns>Success</returns>
        public static bool Subscribe(string email, string name, int mailingListId)
        {
            //Do a little validation
            if (string.IsNullOrWhiteSpace(email) || !IsValidEmail(email.Trim()))
            {
                throw new ArgumentException("Did not provide a valid e-mail");
            }

            // The name check runs after any derivation, so an address like "@host" produces an
            // empty derived name and is rejected here.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Dit not provide a valid name");
            }

            // Only zero is rejected; negative or nonexistent ids go on to the repository
            // unchanged.
            if (mailingListId == 0)
            {
                throw new ArgumentException("SubscriptionId can't be zero");
            }

            //Create subscriber object
            ISubscriberRepository repository = GlobalFactory.Current.SubscriberRepository;
            var subscriberService = new SubscriberService(repository);
            // An address already on this list is reactivated instead of being added twice. The
            // lookup uses the e-mail as passed, while a new subscriber is stored with the trimmed
            // value.
            if (subscriberService.EmailExsistsInMailingList(email, mailingListId))
            {
                // The list predicate relies on EmailExsistsInMailingList having just confirmed
                // that a matching entry exists.
                var subscriber = repository.GetSubscribersByEmail(email).First(x => x.SubscriptionId == mailingListId);
                subscriber.Status = Core.Model.SubscriberStatus.Active;
                return repository.Save(subscriber) > 0;
            }
            var newSubscriber = new Core.Model.Subscriber
                             {
                                 Status = Core.Model.SubscriberStatus.Added,
                                 SubscriptionId = mailingListId,
                                 SubscribeDate = DateTime.Now,
                                 Name = name.Trim(),
                                 Email = email.Trim()
                             };

            // Success means Save returned a positive number.
            return repository.Save(newSubscriber) > 0;
        }

        /// <summary>
        /// Removes the email from a MailingList alias
        /// </summary>
        public static bool UnSubscribe(string email, string subscriptionAlias)
        {
            // The provider factory identifies the list by alias rather than by id.
            return Bll.Providers.SubscriptionProviderFactory.Unsubscribe(email, subscriptionAlias);
        }

        #endregion

        #region Email input processing

        public static string ExtractNameFromEmail(string email)
        {
            return Common.UpperCaseFirstCharInEachWord((email ?? "").Split('@')[0].Replace(".", " "));
        }
        #endregion

    }
}
