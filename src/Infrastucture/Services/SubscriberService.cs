/*
 * Adds a batch of subscribers to a mailing list and checks whether an address is already on a
 * list. AddListOfSubscribers saves every subscriber first. It then asks the repository for
 * duplicates only in the first subscriber's SubscriptionId, so the batch is treated as belonging
 * to one list. Those duplicates are deleted by id, and the response reports both them and the
 * total submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Bll.Providers;
using NewsletterStudio.Bll.Providers.Model;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Extentions;
using NewsletterStudio.Infrastucture.Services.DTO;
using NewsletterStudio.Core.ViewModels;

namespace NewsletterStudio.Infrastucture.Services
{
    public class SubscriberService
    {
        private ISubscriberRepository _subscriberRepository { get; set; }

        public SubscriberService(ISubscriberRepository subscriberRepository)
        {
            _subscriberRepository = subscriberRepository;
        }
        public AddListOfSubscribersResponse AddListOfSubscribers(SubscriberList list)
        {
            var response = new AddListOfSubscribersResponse();

            // Count is taken before saving; an empty list has no duplicates.
            response.TotalAddCount = list.Count();

            // save subscribers
            foreach (var s in list)
            {
                // The error count of each incoming subscriber is reset to zero before it is saved.
                s.ErrorCount = 0;
                _subscriberRepository.Save(s);
            }

            // check for duplicates
            response.Duplicates = list.Any() ? _subscriberRepository.GetDuplicates(list.First().SubscriptionId) : new List<Subscriber>();

            //Delete duplicates
            var ids = response.Duplicates.Select(x => x.Id);
            // Duplicate ids are removed in chunks of at most 2000. For example, 4500 ids make
            // three Remove calls, with 2000, 2000 and 500 ids.
            foreach (var idsInChuncks in ids.Batch(2000, p => p.ToArray()))
            {
                _subscriberRepository.Remove(idsInChuncks);
            }

            return response;
        }

        public bool EmailExsistsInMailingList(string email, int mailingListId)
        {
            // An invalid address returns false without querying the repository.
            if (!Common.IsValidEmail(email))
                return false;
            return _subscriberRepository.GetSubscribersByEmail(email).Any(x => x.SubscriptionId == mailingListId);
        }
    }
}
