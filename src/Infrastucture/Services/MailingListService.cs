/*
 * Deletes mailing lists together with their subscribers, and exports a list's subscribers as CSV
 * text through CsvExport.
 */
using System.Collections.Generic;
using umbraco.BusinessLogic;
using System.Linq;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Bll;

namespace NewsletterStudio.Infrastucture.Services
{
    public class MailingListService
    {

        private readonly IMailingListRepository _mailingListRepository;
        private readonly ISubscriberRepository _subscriberRepository;


        public MailingListService(IMailingListRepository mailingListRepository, ISubscriberRepository subscriberRepository  )
        {
            _mailingListRepository = mailingListRepository;
            _subscriberRepository = subscriberRepository;
        }

        public bool DeleteById(int mailingListId)
        {
            // Because of &&, the mailing list is removed only when removing its subscribers
            // returned true.
            return _subscriberRepository.RemoveByMailingListId(mailingListId) && _mailingListRepository.Remove(mailingListId);
        }

        public string GetCsvForId(int mailingListId)
        {
            IList<Subscriber> subscribers = _subscriberRepository.GetAllSubscribers(mailingListId);
            List<SubscriberExportViewModel> exportViewModels = new List<SubscriberExportViewModel>();
          
            foreach (var sub in subscribers)
            {
                // Each subscriber becomes a row of strings. The status column is the key of the
                // first SubscriberStatus.AsList entry whose value equals the stored status, and
                // First throws if none matches. The added date uses the current culture's default
                // format.
                exportViewModels.Add( new SubscriberExportViewModel()
                {
                    Name = sub.Name,
                    Email = sub.Email,
                    Added = sub.SubscribeDate.ToString(),
                    Status = SubscriberStatus.AsList().First(x => x.Value == sub.Status).Key,
                    ErrorCount = sub.ErrorCount.ToString()
                });

            }

            CsvExport<SubscriberExportViewModel> export = new CsvExport<SubscriberExportViewModel>(exportViewModels);
            return export.Export();

        }
    }
}
