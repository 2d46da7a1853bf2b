/*
 * Handles back-office requests for newsletters: fetching one as a view model, rendering a preview,
 * saving, removing and copying. Reads go straight to the newsletter repository taken from
 * GlobalFactory.Current. Saving, removal and copying go through a NewsletterService built for each
 * call on that same repository.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Services.RenderTasks;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using umbraco;
using Umbraco.Web.Mvc;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginController("NewsletterStudio")]
    public class NewsletterController : NewsletterStudioApiController
    {
        INewsletterRepository _newsletterRepository;

        public NewsletterController()
        {
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
        }

        /// <summary>
        /// Returns the view model itself, so Web API serializes it with a 200 and without an
        /// ApiResponse wrapper.
        /// </summary>
        public NewsletterViewModel GetById(int id)
        {
            return _newsletterRepository.GetById(id).ToViewModel();
        }

        public HttpResponseMessage GetPreviewById(HttpRequestMessage request, int id)
        {
            // Any exception from loading or rendering becomes a 500 response whose body is the
            // exception's full text, including its stack trace.
            try
            {
                var newsletter = _newsletterRepository.GetById(id);

                var engine = new RenderEngine(newsletter);
                var output = engine.RenderPreview();
                return request.CreateResponse(HttpStatusCode.OK, output);
            }
            catch (Exception e)
            {
                return request.CreateResponse(HttpStatusCode.InternalServerError, e.ToString());
            }
        }

        public HttpResponseMessage Save(HttpRequestMessage request, NewsletterViewModel vm)
        {
            // A missing name is rejected before the service is called. Both failure paths here
            // answer with a Tuple<bool,string> body rather than an ApiResponse, so errors reach
            // the client in a different JSON shape than success.
            if (string.IsNullOrEmpty(vm.Name))
                return request.CreateResponse(HttpStatusCode.BadRequest, new Tuple<bool, string>(false, Localize.Get("ns_newsletterCouldNotSaveWithoutName")));
            var service = new NewsletterService(_newsletterRepository);
            // vm.Id is read after the service call, so an Id assigned while saving is the one
            // returned.
            if (service.Save(vm))
                return request.CreateResponse(HttpStatusCode.OK, new ApiActionResponse(){Success = true, Message = Localize.Get("ns_newsletterWasSaved"), Id = vm.Id});
            else
                return request.CreateResponse(HttpStatusCode.BadRequest, new Tuple<bool, string>(false, Localize.Get("ns_newsletterCouldNotSave")));
        }

        [HttpGet]
        public HttpResponseMessage DeleteById(HttpRequestMessage request, int id)
        {
            var service = new NewsletterService(_newsletterRepository);
            // The boolean from RemoveById alone decides between 200 with the removal message and
            // 400 with the failure message.
            if (service.RemoveById(id))
            {
                return request.CreateResponse(HttpStatusCode.OK, new ApiResponse {Success = true, Message = Localize.Get("ns_newsletterRemoved") });
            }
            else
            {
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse { Success = false, Message = Localize.Get("ns_newletterCouldNotRemove") });
            }
        }

        [HttpPost]
        public HttpResponseMessage CopyToNew(HttpRequestMessage request, CopyToNewNewsletterRequest copyRequest)
        {
            var service = new NewsletterService(_newsletterRepository);
            // The copy is created under the requested name. Only its Id is returned, with an empty
            // message.
            var newNewsletter = service.CopyToNew(copyRequest.SourceNewsletterId, copyRequest.Name);
            return request.CreateResponse(HttpStatusCode.OK, new ApiActionResponse(){Id = newNewsletter.Id, Success = true, Message = ""});
        }
    }
}
