/*
 * Builds the main dashboard view model. It first records an application-start tracking event, then
 * fills the headline, version texts, trial flag and three newsletter lists from NewsletterService,
 * and returns the model as JSON.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using NewsletterStudio.Core.Extensions;
using System;
using NewsletterStudio.Bll;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using Umbraco.Web.Mvc;
using NewsletterStudio.Web.Licensing;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture.Tracking;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginControllerAttribute("NewsletterStudio")]
    public class DashboardDataController : NewsletterStudioApiController
    {
        [HttpGet]
        public HttpResponseMessage GetMainDashboardViewModel(HttpRequestMessage request) {

            // Tracking runs on every dashboard load, before any newsletter data is read.
            var tracker = new TrackingManager();
            tracker.TrackApplicationStart();

            var newsletterService = new NewsletterService(GlobalFactory.Current.NewsletterRepository);

            var viewModel = new DashboardNewsletterMainViewModel();

            var version = Helper.GetNewsletterStudioVersionAsString();
            viewModel.IsTrialMode = LicenseManager.Current.IsTrial();

            // Trial mode only changes the headline suffix. The text is "Newsletter Studio v" plus
            // the version, with " (trial-mode)" appended when IsTrial returns true.
            viewModel.Headline = viewModel.IsTrialMode ? string.Format("Newsletter Studio v{0} (trial-mode)", version) : string.Format("Newsletter Studio v{0}", version);
            viewModel.Drafts = newsletterService.GetDraft().ToDraftViewModelList();
            // Only sent newsletters whose SentDate is after the current time minus 14 days are
            // kept, so one sent 15 days ago is left out. Drafts and in-progress newsletters are
            // not filtered by date.
            viewModel.Sent = newsletterService.GetSent().Where(x => x.SentDate > (DateTime.Now.AddDays(-14))).ToSentViewModelList();
            viewModel.InProgress = newsletterService.GetInProgress().ToInProgressViewModelList();

            viewModel.UmbracoVersion = GlobalFactory.Current.UmbracoUtilities.GetCurrentUmbracoVersion.AsDisplayText(3);
            // The version is read a second time here rather than reusing the local variable used
            // for the headline.
            viewModel.NewsletterStudioVersion = Helper.GetNewsletterStudioVersionAsString();

            return request.CreateResponse(HttpStatusCode.OK, viewModel);
        }
    }
}
