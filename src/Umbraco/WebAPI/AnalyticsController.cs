/*
 * Serves back-office JSON endpoints for newsletter analytics. Each action builds a fresh
 * AnalyticsService or TrackingService over repositories taken from GlobalFactory.Current and
 * returns its view model with status 200. The export action runs a filter through
 * AnalyticsService, saves a new mailing list to get its id, then saves one Subscriber per result
 * under that id. A missing email or list name returns 400 with an ApiResponse before any query or
 * save runs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using Umbraco.Web.Editors;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;
using Umbraco.Web.WebApi.Filters;
namespace NewsletterStudio.Umbraco.WebAPI {
    [PluginControllerAttribute("NewsletterStudio")]
    [IsBackOffice]
    public class AnalyticsController : UmbracoAuthorizedJsonController {
        /// <summary>
        /// These repositories are resolved once per controller instance in the constructor, handed
        /// to every AnalyticsService the actions create, and never reassigned.
        /// </summary>
        IAnalyticsRepository _analyticsRepository;
        IAnalyticsDetailsRepository _analyticsDetailsRepository;
        INewsletterRepository _newsletterRepository;
        IMailingListRepository _mailingListRepository;
        ISubscriberRepository _subscriberRepository;

        /// <summary>
        /// This supplies messages by localization key. As a field initializer it runs before the
        /// constructor body, so it is ready in every action.
        /// </summary>
        protected ILocalizationService Localize = GlobalFactory.Current.LocalizationService;

        public AnalyticsController() {
            _analyticsRepository = GlobalFactory.Current.AnalyticsRepository;
            _analyticsDetailsRepository = GlobalFactory.Current.AnalyticsDetailsRepository;
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
            _mailingListRepository = GlobalFactory.Current.MailingListRepository;
            _subscriberRepository = GlobalFactory.Current.SubscriberRepository;
        }
        [HttpGet]
        public HttpResponseMessage GetOverViewById(HttpRequestMessage request, int id)
        {
            // A new service is built per request, and its overview model is returned unchanged.
            // The id is passed through without a check.
            var service = new AnalyticsService(_analyticsRepository, _analyticsDetailsRepository, _newsletterRepository);
            var overViewViewModel = service.GetOverViewById(id);
            
            return request.CreateResponse(HttpStatusCode.OK, overViewViewModel);
        }

        [HttpPost]
        public HttpResponseMessage GetDetails(HttpRequestMessage request, GetAnalyticsDetailsRequest req)
        {
            var service = new AnalyticsService(_analyticsRepository, _analyticsDetailsRepository, _newsletterRepository);
            // The request object goes straight to the service, which decides how the details are
            // filtered.
            var analyticsDetailsViewModel = service.GetDetailsViewModel(req);
            
            return request.CreateResponse(HttpStatusCode.OK, analyticsDetailsViewModel);
        }

        [HttpPost]
        public HttpResponseMessage GetTrackingItemDetails(HttpRequestMessage request, GetTrackingItemDetailsRequest reqObj)
        {
            var service = new TrackingService(GlobalFactory.Current.TrackingItemRepository);
            // A null or empty email is rejected with 400. NewsletterId is forwarded as given.
            if (string.IsNullOrEmpty(reqObj.Email))
            {
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse
                {
                    Success = false,
                    Message = "Could not load tracking items without email."
                });
            }
            var viewModel = service.GetTrackingItemsFor(reqObj.NewsletterId, reqObj.Email);
            return request.CreateResponse(HttpStatusCode.OK, viewModel);
        }

        [HttpPost()]
        public HttpResponseMessage ExportToMailingList(HttpRequestMessage request, ExportToMailingListRequest reqObj)
        {
            // A null or empty name stops the export before any subscribers are loaded or any list
            // is saved, so no nameless list is created.
            if (string.IsNullOrEmpty(reqObj.MailingListName)) 
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse { Success = false, Message = Localize.Get("ns_errorCantCreateMalingListWithEmptyName") });

            var service = new AnalyticsService(_analyticsRepository, _analyticsDetailsRepository, _newsletterRepository);
            var subscribers = service.GetAllSubscribersForFilter(reqObj);

            var mailingList = new MailingList { Name = reqObj.MailingListName };
            // Save returns the new list's id. Every imported Subscriber needs it as
            // SubscriptionId, so the list must be saved before the loop.
            var mailingListId = _mailingListRepository.Save(mailingList);

            foreach (var subscriber in subscribers) {
                // Each copy keeps only name and email. It gets the current local time as
                // SubscribeDate and the FromImport status.
                var newSubscriber = new Subscriber {
                    Name = subscriber.Name,
                    Email = subscriber.Email,
                    SubscribeDate = DateTime.Now,
                    Status = SubscriberStatus.FromImport,
                    SubscriptionId = mailingListId
                };
                // Subscribers are saved one at a time. A failure partway leaves the list and the
                // subscribers saved so far.
                _subscriberRepository.Save(newSubscriber);
            }

            // subscribers.Count fills the localized message's placeholder; for example, 12
            // matching subscribers put 12 into the text. The new list id is returned with it.
            return request.CreateResponse(HttpStatusCode.OK, new ExportToMailingListResponse
            {
                Success = true,
                Message = string.Format(Localize.Get("ns_mailingListSavedWithCount"), subscribers.Count), 
                MailingListId = mailingListId
            });
        }
    }
    /// <summary>
    /// Extends the standard ApiResponse with the created list's id, serialized under the JSON name
    /// "mailingListId".
    /// </summary>
    public class ExportToMailingListResponse : ApiResponse
    {
        [Newtonsoft.Json.JsonProperty("mailingListId")]
        public int MailingListId { get; set; }
    }

}
