/*
 * Turns newsletters into the row models of the dashboard's sent, draft and in-progress lists. Each
 * method walks the input once and adds one row per newsletter, in input order. The sent and
 * in-progress methods create their service once per call and query it per newsletter for the
 * opened or finished percentage. Dates become text through ToString, so they follow the current
 * culture.
 */
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;

namespace NewsletterStudio.Core.Extensions
{
    public static class NewsletterListExtentions
    {
        public static IList<DashboardSentNewsletterViewModel> ToSentViewModelList(this IEnumerable<Model.Newsletter> newsletters)
        {
            // The service is built from the shared factory's repositories, and every row below
            // reuses it.
            var analyticsService = new AnalyticsService(GlobalFactory.Current.AnalyticsRepository, GlobalFactory.Current.AnalyticsDetailsRepository, GlobalFactory.Current.NewsletterRepository);
            var viewModels = new List<DashboardSentNewsletterViewModel>();
            foreach (var newsletter in newsletters)
            {
                // OpenedPercent is Convert.ToInt32 of GetOpenPercent. SentDate is nullable, so an
                // unsent newsletter shows an empty string rather than throwing.
                viewModels.Add(new DashboardSentNewsletterViewModel {
                    Id = newsletter.Id,
                    Name = newsletter.Name,
                    OpenedPercent = System.Convert.ToInt32(analyticsService.GetOpenPercent(newsletter.Id, 0)),
                    SentDate = newsletter.SentDate.ToString()
                });
            }
            // ToList returns a copy of the buffer as the IList result.
            return viewModels.ToList();
        }

        public static IList<DashboardDraftNewsletterViewModel> ToDraftViewModelList(this IEnumerable<Model.Newsletter> newsletters)
        {
            var viewModels = new List<DashboardDraftNewsletterViewModel>();
            foreach (var newsletter in newsletters)
            {
                // ScheduledSendDate is nullable too and renders as an empty string when it is
                // unset.
                viewModels.Add(new DashboardDraftNewsletterViewModel
                {
                    Id = newsletter.Id,
                    Name = newsletter.Name,
                    CreatedDate = newsletter.CreatedDate.ToString(),
                    ScheduledDate = newsletter.ScheduledSendDate.ToString()
                });	 
            }
            return viewModels.ToList();
        }

        public static IList<DashboardInProgressNewsletterViewModel> ToInProgressViewModelList(this IEnumerable<Model.Newsletter> newsletters)
        {
            var viewModels = new List<DashboardInProgressNewsletterViewModel>();
            var sendInfoService = new SendInfoService(GlobalFactory.Current.NewsletterRepository, GlobalFactory.Current.EmailTrackingItemRepository);
            foreach (var newsletter in newsletters)
            {
                // There is one send-info lookup per newsletter, so the cost grows with the length
                // of the list.
                viewModels.Add(new DashboardInProgressNewsletterViewModel
                {
                    Id = newsletter.Id,
                    Name = newsletter.Name,
                    CreatedDate = newsletter.CreatedDate.ToString(),
                    ProgressPercent = sendInfoService.GetInfoById(newsletter.Id).PercentFinished
                });
            }
            return viewModels.ToList();

        }
    }
}
