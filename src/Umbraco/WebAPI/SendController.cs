/*
 * Drives the back-office send screen: building its view model, sending a test email, saving the
 * chosen mailing lists and schedule, starting a send out and reporting its progress. The
 * newsletter and email-tracking repositories come from GlobalFactory.Current. Validation problems
 * are collected as strings in a list passed by ref and joined with commas into one localized
 * message. The client is expected to fetch the view model first and post it back to SendTestEmail
 * or SaveNewsletter, because both read the newsletter id, action and subscription data it carries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Services;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;

using Umbraco.Web.Mvc;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginController("NewsletterStudio")]
    public class SendController : NewsletterStudioApiController
    {
        
        private readonly INewsletterRepository _newsletterRepository;
        private readonly IEmailTrackingItemRepository _emailTrackingItemRepository;

        public SendController()
        {
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
            _emailTrackingItemRepository = GlobalFactory.Current.EmailTrackingItemRepository;
        }

        [HttpPost]
        public HttpResponseMessage GetSendViewModelForNewsletter(HttpRequestMessage request, GetSendViewModelRequest model)
        {
            var vm = new SendNewsletterViewModel();
            // The test address defaults to the email of the UmbracoUser from the base controller.
            vm.SendTestEmailTo = UmbracoUser.Email;
            
            vm.Subscriptions = new SubscriptionService().GetSubscriptions();

            // Section decides what the id means. For "NewsletterStudio" it is a stored newsletter
            // id. For any other section it is kept only as ContentNodeId on a new newsletter view
            // model.
            if (model.Section == "NewsletterStudio")
            {
                vm.Newsletter = _newsletterRepository.GetById(model.Id).ToViewModel();
            }
            else
            {
                vm.Newsletter = new NewsletterViewModel() {ContentNodeId = model.Id};
            }

            // A stored schedule date preselects the "schedule" action and has the view model
            // select its saved subscriptions, so the form reopens in its scheduled state.
            if (vm.Newsletter.ScheduledSendDate != null)
            {
                vm.SelectedAction = "schedule";
                vm.SelectSavedSubscriptions(); 
            }

            return request.CreateResponse(HttpStatusCode.OK, vm);

        }

        [HttpPost]
        public HttpResponseMessage SendTestEmail(HttpRequestMessage request, SendNewsletterViewModel vm)
        {
            // The address is checked before anything is loaded; an invalid one falls to the final
            // 400 branch.
            if (vm.SendTestEmailTo.IsValidEmail())
            {
                var newsletter = _newsletterRepository.GetById(vm.Newsletter.Id);
                var validationErrors = new List<string>();

                // ValidForSubscription appends its reasons to validationErrors. For example, the
                // errors "a" and "b" are joined as "a,b" into the localized format string.
                if (!newsletter.ValidForSubscription(ref validationErrors))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest,
                                              new ApiResponse{Success = false, Message = string.Format(Localize.Get("ns_couldNotSendDueToValidationErrors"),  string.Join(",", validationErrors.ToArray())) });
                }

                var sendService = new SendService(_newsletterRepository);
                // SendTestEmail reports only a bool, so a failure yields a generic error message
                // without details.
                if (sendService.SendTestEmail(newsletter, vm.SendTestEmailTo))
                {
                    return request.CreateResponse(HttpStatusCode.OK,
                                                  new ApiResponse{Success = true, Message = string.Format(Localize.Get("ns_testEmailWasSent"), vm.SendTestEmailTo) });

                }
                else
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest,
                                                  new ApiResponse { Success = false, Message = Localize.Get("ns_couldNotSendDueToError") });
                }
                
            }
            else
            {
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse { Success = false, Message = Localize.Get("ns_couldNotSendDueToEmail")});
            }
        }

        [HttpPost]
        public HttpResponseMessage SaveNewsletter(HttpRequestMessage request, SendNewsletterViewModel vm)
        {
            // Every action except "test" needs at least one selected mailing list. For example,
            // "schedule" with no list selected returns 400.
            if (vm.SelectedAction != "test" && !vm.Subscriptions.GetSelectedLists().Any())
            {
                return request.CreateResponse(HttpStatusCode.BadRequest,
                                              new ApiResponse { Success = false, Message = Localize.Get("ns_errorNoMailingListWasSelected") });
            }

            // Scheduling needs a date unless the request cancels the schedule. On a cancel, the
            // posted date is copied as is, so a null date clears the stored one.
            if (vm.SelectedAction == "schedule" && vm.RequestAction != "cancelScheduled")
            {
                if (vm.Newsletter.ScheduledSendDate == null)
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest,
                                                  new ApiResponse { Success = false,  Message = Localize.Get("ns_errorNeedDateAndTimeToSchedule") });
                }
            }

            // Only the schedule date and the subscription aliases, stored as one comma-separated
            // string, are written back. Other newsletter fields in the posted view model are not
            // applied.
            var newsletter = _newsletterRepository.GetById(vm.Newsletter.Id);
            newsletter.ScheduledSendDate = vm.Newsletter.ScheduledSendDate;
            newsletter.SubscriptionAlias = vm.Subscriptions.ValuesAsCommaSeparated();

            _newsletterRepository.Save(newsletter);
            return request.CreateResponse(HttpStatusCode.OK, new ApiResponse{Success = true, Message = Localize.Get("ns_newsletterSaved")});
        }

        [HttpGet]
        public HttpResponseMessage StartSendNewsletter(HttpRequestMessage request, int id)
        {
            // The newsletter is loaded through GlobalFactory.Current.NewsletterRepository, the
            // same source the constructor uses for the field.
            var newsletter = GlobalFactory.Current.NewsletterRepository.GetById(id);

            var validationErrors = new List<string>();
            var smtpHelper = new SmtpHelper();
            // SMTP connection test messages go into validationErrors first. The branch below
            // depends on the return value of ValidForSending, which receives the list already
            // holding those messages, and a failure reports both kinds together.
            smtpHelper.TestAllConfiguredConnections(ref validationErrors);

            if (newsletter.ValidForSending(ref validationErrors))
            {
                // Start send
                SendNewsLetterServiceFactory.GetService(newsletter.Id).Start();
                // The success text is a fixed English string, not a localized key.
                return request.CreateResponse(HttpStatusCode.OK, new ApiResponse{Success = true, Message = "The send out was started"});
            }
            else
            {
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse {Success = false, Message = string.Format(Localize.Get("ns_couldNotSendDueToValidationErrors"),  string.Join(",", validationErrors.ToArray())) });
            }
        }

        [HttpGet]
        public HttpResponseMessage GetSendingStatus(HttpRequestMessage request, int id)
        {
            // Progress info is built from both the newsletter repository and the email-tracking
            // repository.
            var service = new SendInfoService(_newsletterRepository, _emailTrackingItemRepository);
            var vm = service.GetInfoById(id);

            return request.CreateResponse(HttpStatusCode.OK,  vm);
        }
         
    }
}
