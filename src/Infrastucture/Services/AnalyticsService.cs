/*
 * Builds statistics for a sent newsletter from the analytics and tracking repositories: open
 * percentages, an overview view model, filtered and paged recipient details, per-link click rates
 * and an hourly opens timeline. GetOverViewById is the main path. It gathers counts from the
 * analytics repository, passes the opens count to GetClickSummery, reads sender and list data from
 * the newsletter repository and calls GetTimelineItems for the hours after sending.
 * GetDetailsViewModel and GetAllSubscribersForFilter turn a request into the same choice of filter
 * (status, clicked URL or free text) before querying the details repository. Ratios go through
 * DivideInts so they are computed in decimal.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Providers;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Web;

#endregion

namespace NewsletterStudio.Infrastucture.Services
{
    public class AnalyticsService
    {

        private IAnalyticsRepository _analyticsRepository;
        private readonly IAnalyticsDetailsRepository _analyticsDetailsRepository;
        private INewsletterRepository _newsletterRepository;
        /// <summary>
        /// The only use is the long date format of the sent date in GetOverViewById; the
        /// constructor assigns it again from the same global factory.
        /// </summary>
        protected ILocalizationService Localize = GlobalFactory.Current.LocalizationService;


        public AnalyticsService(IAnalyticsRepository analyticsRepo, IAnalyticsDetailsRepository analyticsDetailsRepository,INewsletterRepository newsletterRepository)
        {

            _analyticsRepository = analyticsRepo;
            _analyticsDetailsRepository = analyticsDetailsRepository;
            _newsletterRepository = newsletterRepository;
            Localize = GlobalFactory.Current.LocalizationService;
        }


        public decimal GetOpenPercent(int newsletterId, int decimalCount = 0)
        {
            // Any failure yields 0 instead of an exception, and that includes zero receivers,
            // because decimal division by zero throws. Example: 50 opened of 200 receivers gives
            // 0.25, times 100 is 25, then rounded to decimalCount places.
            try
            {
                var total = _analyticsRepository.CountRecivers(newsletterId);
                var opened = _analyticsRepository.CountOpened(newsletterId);

                return Math.Round(DivideInts(opened, total) * 100, decimalCount);
            }

            catch (Exception)
            {
                return decimal.Zero;
            }
        }

        public AnalyticsOverviewViewModel GetOverViewById(int newsletterId)
        {
            var item = new AnalyticsOverviewViewModel();

            // Errors, Opens and NotOpened are measured against all receivers, while Clicked and
            // Unsubscribed use receivers minus errors, that is the mails that were delivered.
            item.TotalRecivers = _analyticsRepository.CountRecivers(newsletterId);

            item.Errors = new PercentItemViewModel(item.TotalRecivers, _analyticsRepository.CountErrors(newsletterId));

            item.Opens = new PercentItemViewModel(item.TotalRecivers, _analyticsRepository.CountOpened(newsletterId));

            item.Clicked = new PercentItemViewModel(item.TotalRecivers - item.Errors.Count, _analyticsRepository.CountClicks(newsletterId));

            item.Unsubscribed = new PercentItemViewModel(item.TotalRecivers - item.Errors.Count, _analyticsRepository.CountUnsubscribe(newsletterId));

            // Not opened is what remains after opens and errors: with 1000 receivers, 50 errors
            // and 300 opens it is 650 of 1000.
            item.NotOpened =
                new PercentItemViewModel(item.TotalRecivers, item.TotalRecivers - (item.Opens.Count + item.Errors.Count));

            // Click rates are taken relative to the opens count, not to receivers.
            item.Clicks = GetClickSummery(newsletterId, item.Opens.Count);

            var newsletter = _newsletterRepository.GetById(newsletterId);

            // Leading commas are trimmed from the joined list names.
            item.Lists = SubscriptionProviderFactory.GetSubscriptionsNameByAliases(newsletter.SubscriptionAlias).TrimStart(',');
            
            item.SenderName = newsletter.SenderName;
            item.SenderEmail = newsletter.EmailFrom;
            // SentDate is read with .Value, so this method expects a newsletter that has been
            // sent.
            item.Sent = newsletter.SentDate.Value.ToString(Localize.Get("general_longDateFormat"));
            item.Subject = newsletter.EmailSubject;
            item.Name = newsletter.Name;
            item.FolderName = newsletter.ToViewModel(false).FolderName;

            item.OpensAfterSendOut = GetTimelineItems(newsletter);

            item.DatabaseType = DatabaseFactory.GetConnectionType().Type.ToString();
            return item;
        }

        public AnalyticsDetailsViewModel GetDetailsViewModel(GetAnalyticsDetailsRequest req)
        {
            string searchOnWhat = string.Empty;
            string searchOnWhatExact = string.Empty;
            // Only one filter applies, checked in this order: status, then clicked URL, then
            // search text. With none set, both filter strings stay empty.
            if (!string.IsNullOrEmpty(req.Status))
            {
                searchOnWhat = "status";
                searchOnWhatExact = req.Status;
            }
            else if (!string.IsNullOrEmpty(req.Url))
            {
                // req.Url carries the id of a distinct click entry, not the URL itself. It is
                // matched against the parsed URL list and replaced by that entry's URL, and First
                // throws if no entry has that id.
                var urls = _analyticsDetailsRepository.GetUrlsByNewsletterId(req.NewsletterId);
                searchOnWhat = "click";
                searchOnWhatExact = new UrlListParser(urls).DistinctClicks.First(x => x.Id.ToString() == req.Url).Url;
            }
            else if (!string.IsNullOrEmpty(req.SearchText))
            {
                searchOnWhat = "text";
                searchOnWhatExact = req.SearchText;
            }

            var model = _analyticsDetailsRepository.GetViewBy(req.NewsletterId, searchOnWhat, searchOnWhatExact, new Pager(req.PageSize, req.CurrentPageNumber));

            // Newsletter details and the URL list are loaded only when the request asks for them,
            // so other page requests skip two repository calls.
            if (req.IncludeInitialInformationInResponse)
            {
                model.Newsletter = _newsletterRepository.GetById(req.NewsletterId).ToViewModel(false);
                model.UrlItems = _analyticsDetailsRepository.GetUrlsByNewsletterId(req.NewsletterId).ToListItemViewModels();
            }

            return model;
        }

        /// <summary>
        /// Each click's rate is its count divided by totalOpens, as a percent with two decimals,
        /// or 0 when totalOpens is zero.
        /// </summary>
        public IList<ClickSummeryViewModel> GetClickSummery(int newsletterId, int totalOpens)
        {
            var clicks = _analyticsRepository.GetClickSummery(newsletterId);

            // The items returned by the repository are updated in place and the same list is
            // returned. Example: 30 clicks with 120 opens gives 0.25, so ClickRate is "25.00",
            // written with the current culture's decimal separator.
            foreach (var click in clicks)
            {
                decimal rate = totalOpens == 0 ? 0 : DivideInts(click.ClickCount, totalOpens);
                click.ClickRate = string.Format("{0}", Math.Round(rate * 100, 2));
            }

            return clicks;
        }


        /// <summary>
        /// One bucket per hour for the first 120 hours (five days) after sending, counting unique
        /// opens in each hour. An unsent newsletter gives an empty list.
        /// </summary>
        public IList<AnalyticsOpenTimelineItem> GetTimelineItems(Newsletter newsletter)
        {
            var list = new List<AnalyticsOpenTimelineItem>();

            if (!newsletter.SentDate.HasValue) return list;
            try
            {
                // Each hour makes one CountUniqueBy call, so a full timeline takes 120 repository
                // queries. Every bucket ends where the next begins, so the hours follow each other
                // without gaps.
                for (int i = 0; i < 120; i++)
                {
                    var from = newsletter.SentDate.Value.AddHours(i);
                    var to = newsletter.SentDate.Value.AddHours(i + 1);
                    var opens = _analyticsDetailsRepository.CountUniqueBy(newsletter.Id, (int)TrackingType.Open, from, to);

                    // DayAndHour shows the bucket start as a two-digit day, a slash, the month
                    // without a leading zero, then 24-hour time. The slash is escaped so it stays
                    // a literal slash rather than the culture's date separator.
                    list.Add(new AnalyticsOpenTimelineItem()
                                 {
                                     DayAndHour = string.Format("{0:dd\\/M HH:mm}", from),
                                     Count = opens
                                 });
                }
            }
            catch (Exception e)
            {
                // An error is logged and the buckets collected so far are returned, so the list
                // can hold fewer than 120 items.
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Error, 0, "NewsletterService:GetTimelineItems: " + e.Message);
            }

            return list;
        }

        #region private methods

        /// <summary>
        /// Both values become decimals so the quotient keeps its fraction (1 and 4 give 0.25, not
        /// 0). A zero divisor throws DivideByZeroException, which GetOpenPercent catches and
        /// GetClickSummery avoids.
        /// </summary>
        private decimal DivideInts(int x, int y)
        {
            var divident = Convert.ToDecimal(x);
            var divisor = Convert.ToDecimal(y);
            return divident / divisor;
        }

        /// <summary>
        /// Uses the same filter choice as GetDetailsViewModel, but fetches every matching row at
        /// once rather than one page.
        /// </summary>
        public List<AnalyticsDetailsItemViewModel> GetAllSubscribersForFilter(ExportToMailingListRequest req)
        {
            string searchOnWhat = string.Empty;
            string searchOnWhatExact = string.Empty;
            if (!string.IsNullOrEmpty(req.Status))
            {
                searchOnWhat = "status";
                searchOnWhatExact = req.Status;
            }
            else if (!string.IsNullOrEmpty(req.Url))
            {
                var urls = _analyticsDetailsRepository.GetUrlsByNewsletterId(req.NewsletterId);
                searchOnWhat = "click";
                searchOnWhatExact = new UrlListParser(urls).DistinctClicks.First(x => x.Id.ToString() == req.Url).Url;
            }
            else if (!string.IsNullOrEmpty(req.SearchText))
            {
                searchOnWhat = "text";
                searchOnWhatExact = req.SearchText;
            }

            // A page size of ten million with page number 0 makes a single page holding the
            // matching rows, and only its Items are returned.
            return _analyticsDetailsRepository.GetViewBy(req.NewsletterId, searchOnWhat, searchOnWhatExact, new Pager(10000000, 0)).Items;
        }
        #endregion

    }
}
