/*
 * Drives a newsletter's send-out from its content node: loading the send-out view model, sending a
 * test email, saving settings, starting the send, and reporting status and a preview. Most actions
 * look the newsletter up by content node id, while SendTestEmail uses the newsletter's own id.
 * StartSendNewsletter and GetPreviewFor use the looked-up newsletter directly, so a newsletter
 * must already exist for that node. Validation failures answer 400 with an ApiResponse carrying a
 * localized message.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Web.Http;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Services;
using NewsletterStudio.Services.RenderTasks;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using NewsletterStudio.Core.Interfaces.Services;
using System.Collections.Generic;
namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginControllerAttribute("NewsletterStudio")]
    [IsBackOffice]
    public class SendContentController : global::Umbraco.Web.Editors.UmbracoAuthorizedJsonController
    {
        /// <summary>
        /// Both repositories come from GlobalFactory.Current in the constructor and are shared by
        /// all actions of the instance.
        /// </summary>
        private readonly INewsletterRepository _newsletterRepository;
        private readonly IEmailTrackingItemRepository _emailTrackingItemRepository;
        protected ILocalizationService Localize = GlobalFactory.Current.LocalizationService;
        
        public SendContentController()
        {
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
            _emailTrackingItemRepository = GlobalFactory.Current.EmailTrackingItemRepository;
        }

        [HttpPost]
        public HttpResponseMessage GetSendViewModelForNewsletter(HttpRequestMessage request, GetSendViewModelRequest model) {
            // The test recipient defaults to the current back-office user's email. Access is
            // granted either by the configuration flag or by the user's access to the
            // NewsletterStudio section.
            var viewModel = new SendOutPropertyViewModel {
                SendTestEmailTo = UmbracoUser.Email,
                Subscriptions = new SubscriptionService().GetSubscriptions(),
                ContentNodeId = model.Id,
                CurrentUserHasAccess = ConfigManager.NewsletterStudio.AllowUseOfSendOutPropertyEditorWithoutApplicationAccess || GlobalFactory.Current.UmbracoUtilities.CurrentUserHasAccessToSection("NewsletterStudio")
            };

            // Load newsletter with id. If no newsletter is found, return newsletter with no id
            var newsletter = _newsletterRepository.GetByContentNodeId(model.Id);

            if(newsletter != null) {
                // Once a newsletter exists, its view model replaces the empty one, and its subject
                // and sender fields are copied below.
                viewModel.Newsletter = newsletter.ToViewModel(false);

                // Completed status marks the newsletter as sent; a sent one is never shown as scheduled
                // even if a date remains.
                if(newsletter.Status == NewsletterStatus.Completed) {
                    viewModel.IsSent = true;
                } else if (viewModel.Newsletter.ScheduledSendDate.HasValue) {
                    // The "schedule" action is preselected only when the newsletter is not
                    // completed and still has a scheduled date.
                    viewModel.SelectedAction = "schedule";
                    viewModel.SelectSavedSubscriptions();
                }

                viewModel.EmailSubject = newsletter.EmailSubject;
                viewModel.SenderEmail = newsletter.EmailFrom;
                viewModel.SenderName = newsletter.SenderName;

            } else {
                // When the node has no newsletter yet, the view model carries only the node id, so
                // a later SaveNewsletter can create one for that node.
                viewModel.Newsletter = new NewsletterViewModel();
                viewModel.Newsletter.ContentNodeId = model.Id;
            }
            {
                // This block runs for both branches and after the sender fields were copied from
                // the newsletter. When defaults are forced, the configured email and name
                // overwrite the saved ones.
                viewModel.ForceSenderDefaults = ConfigManager.NewsletterStudio.SenderDefaultsForced;
                if (viewModel.ForceSenderDefaults)
                {
                    viewModel.SenderEmail = ConfigManager.NewsletterStudio.SenderDefaultEmail;
                    viewModel.SenderName = ConfigManager.NewsletterStudio.SenderDefaultName;
                }
            }
            return request.CreateResponse(HttpStatusCode.OK, viewModel);
        }

        [HttpPost]
        public HttpResponseMessage SendTestEmail(HttpRequestMessage request, SendOutPropertyViewModel vm)
        {
            // The address is checked first. An invalid one returns 400 with
            // ns_couldNotSendDueToEmail without loading the newsletter.
            if (Common.IsValidEmail(vm.SendTestEmailTo))
            {
                var newsletter = _newsletterRepository.GetById(vm.Newsletter.Id);

                var validationErrors = new List<string>();

                // Validation errors are collected into the list and joined with commas into the
                // message; for example, errors "A" and "B" become "A,B".
                if (!newsletter.ValidForSubscription(ref validationErrors))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse
                    {
                        Success = false,
                        Message = string.Format(Localize.Get("ns_couldNotSendDueToValidationErrors"), string.Join(",", validationErrors.ToArray())),
                    });
                }

                var service = new SendService(_newsletterRepository);
                // A false result is answered with 400 and a generic error message, without details
                // of what failed.
                var wasSent = service.SendTestEmail(newsletter, vm.SendTestEmailTo);
                if (wasSent)
                {
                    return request.CreateResponse(HttpStatusCode.OK, new ApiResponse
                    {
                        Success = true,
                        Message = string.Format(Localize.Get("ns_testEmailWasSent"), vm.SendTestEmailTo)
                    });
                }

                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse
                {
                    Success = false,
                    Message = Localize.Get("ns_couldNotSendDueToError")
                });
            }

            return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse
            {
                Success = false,
                Message = Localize.Get("ns_couldNotSendDueToEmail")
            });
        }

        [HttpPost()]
        public HttpResponseMessage SaveNewsletter(HttpRequestMessage request, SendOutPropertyViewModel vm) {

            var service = new SendService(_newsletterRepository);

            // Any action other than "test" needs at least one selected mailing list, or the
            // request is rejected before anything is loaded.
            if (vm.SelectedAction != "test" && !vm.Subscriptions.GetSelectedLists().Any()) {
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse {
                    Success = false,
                    Message = Localize.Get("ns_errorNoMailingListWasSelected")
                });
            }

            // Scheduling requires a date, unless the request is cancelling a scheduled send.
            if(vm.SelectedAction == "schedule" && vm.RequestAction != "cancelScheduled") {
                if (vm.Newsletter.ScheduledSendDate == null) {
                    return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse {
                        Success = false,
                        Message = Localize.Get("ns_errorNeedDateAndTimeToSchedule")
                    });
                }
            }

            var newsletter = _newsletterRepository.GetByContentNodeId(vm.ContentNodeId);

            try { 
                if (newsletter == null) {
                    // A node without a newsletter gets a new one built from the view model, and an
                    // existing one is updated in place.
                    newsletter = service.CreateNewsletterFromNode(vm);
                } else {
                    service.UpdateNewsletterFromViewModel(newsletter, vm);
                }
            } catch (WebException ex) {
                // A WebException from creating or updating is answered with 500 and the exception,
                // before anything is saved.
                return request.CreateErrorResponse(HttpStatusCode.InternalServerError, "An error has occurred. Could not download the current node as HTML. Are your templates configured correctly?", ex);
            }

            // The date is copied after the create or update, so the saved newsletter always takes
            // the view model's value, including null.
            newsletter.ScheduledSendDate = vm.Newsletter.ScheduledSendDate;
            //save the newsletter to the database
            _newsletterRepository.Save(newsletter);

            return request.CreateResponse(HttpStatusCode.OK, new ApiResponse {
                Success = true,
                Message = Localize.Get("ns_newsletterSaved"),
                Data = newsletter.Id
            });
        }

        [HttpGet]
        public HttpResponseMessage StartSendNewsletter(HttpRequestMessage request, int id)
        {
            // This looks the newsletter up by content node id, not by newsletter id, through the
            // factory's repository rather than the field.
            var newsletter = GlobalFactory.Current.NewsletterRepository.GetByContentNodeId(id);

            var smtpHelper = new SmtpHelper();
            var errorList = new System.Collections.Generic.List<string>();
            // Connection test errors go into the same list as validation errors, so either kind
            // stops ValidForSending and the send out.
            smtpHelper.TestAllConfiguredConnections(ref errorList);
            if(newsletter.ValidForSending(ref errorList)){
                // The factory supplies the send service for the newsletter's own id, and Start
                // begins the send-out. The success message is fixed English text rather than a
                // localized one.
                var service = SendNewsLetterServiceFactory.GetService(newsletter.Id);
                service.Start();
                return request.CreateResponse(HttpStatusCode.OK, new ApiResponse {
                    Success = true,
                    Message = "The send out was started"
                });
            }

            return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse {
                Success = false,
                Message = string.Format(Localize.Get("ns_couldNotSendDueToValidationErrors"), string.Join(",", errorList.ToArray()))
            });

        }

        [HttpGet]
        public HttpResponseMessage GetSendingStatus(HttpRequestMessage request, int id)
        {
            var sendInfoService = new SendInfoService(_newsletterRepository, _emailTrackingItemRepository);

            // Status is looked up by content node id and returned as the service builds it.
            var sendInfoViewModel = sendInfoService.GetInfoByNodeId(id);

            return request.CreateResponse(HttpStatusCode.OK, sendInfoViewModel);
        }

        [HttpGet]
        public HttpResponseMessage GetPreviewFor(HttpRequestMessage request, int id) {
            var newsletter = _newsletterRepository.GetByContentNodeId(id);
            // The preview is rendered from the newsletter stored for the node. The HTML is
            // returned as raw text/html rather than JSON.
            var engine = new RenderEngine(newsletter);
            var response = new HttpResponseMessage();
            response.Content = new StringContent(engine.RenderPreview());
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/html");

            return response;
        }
    }
}
