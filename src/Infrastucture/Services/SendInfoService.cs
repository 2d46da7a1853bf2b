/*
 * Builds the sending status view for a newsletter, found either by content node id or by its own
 * id. Both paths go through CreateViewModel. It counts successful, failed and total email tracking
 * items and converts the newsletter to its view model.
 */
#region using
using NewsletterStudio.Bll.Providers;
using NewsletterStudio.Core;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels.Extensions;
using System.Linq;
using NewsletterStudio.Infrastucture.Tracking;
#endregion

namespace NewsletterStudio.Infrastucture.Services
{
    public class SendInfoService
    {
        private readonly INewsletterRepository _newsletterRepository;
        private readonly IEmailTrackingItemRepository _emailTrackingItemRepository;

        #region init
        public SendInfoService(INewsletterRepository newsletterRepository, IEmailTrackingItemRepository emailTrackingItemRepository)
        {
            _newsletterRepository = newsletterRepository;
            _emailTrackingItemRepository = emailTrackingItemRepository;
        }
        #endregion

        public SendInfoViewModel GetInfoByNodeId(int nodeId)
        {
            
          return CreateViewModel(_newsletterRepository.GetByContentNodeId(nodeId));
       }

        public SendInfoViewModel GetInfoById(int newsletterId)
        {
            return CreateViewModel(_newsletterRepository.GetById(newsletterId));
        }
        #region Private methods
        private SendInfoViewModel CreateViewModel(Newsletter newsletter)
        {
            var vm = new SendInfoViewModel();
            // Sent and error counts are filtered by tracking item type, while TotalCount counts
            // every tracking item for the newsletter.
            vm.SentCount = _emailTrackingItemRepository.CountBy((int)EmailTrackingItemTypes.SentSuccessfully, newsletter.Id);
            vm.ErrorCount = _emailTrackingItemRepository.CountBy((int)EmailTrackingItemTypes.Error, newsletter.Id);
            vm.TotalCount = _emailTrackingItemRepository.CountBy(newsletter.Id);

            vm.Newsletter = newsletter.ToViewModel(true);

            // For a completed newsletter, each call reports the total count to
            // TrackingManager.TrackNewsletterSending, so every repeated view reports it again.
            if (vm.Newsletter.Status == NewsletterStatus.Complete)
            {
                TrackingManager tracking = new TrackingManager();
                tracking.TrackNewsletterSending(vm.TotalCount);
            }

            return vm;
        }

        #endregion
    }
}
