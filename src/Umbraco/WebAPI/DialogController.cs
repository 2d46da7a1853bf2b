/*
 * Supplies data for editor dialogs: the allowed templates and the directory-URL setting for
 * inserting URL content, the list of templates, and one template's raw content as HTML. Each
 * action reads its source on every request and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Services.RenderTasks;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;
using umbraco;
using umbraco.DataLayer;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginControllerAttribute("NewsletterStudio")]
    [IsBackOffice]
    public class DialogController : global::Umbraco.Web.Editors.UmbracoAuthorizedJsonController
    {
        /// <summary>
        /// There is no verb attribute here, so Web API's naming convention maps this method to GET
        /// because its name starts with "Get".
        /// </summary>
        public HttpResponseMessage GetInsertUrlContentViewModel(HttpRequestMessage request) {
            var viewModel = new InsertUrlContentViewModel
            {
                UseDirectoryUrls = GlobalSettings.UseDirectoryUrls
            };

            foreach (var template in UmbracoTemplatesFacade.GetAllowed())
            {
                // Value is the template key lower-cased, and Text is the display value.
                viewModel.AllowedTemplates.Add(new ListItemViewModel
                {
                    Value = template.Key.ToLower(),
                    Text = template.Value
                });
            }

            return request.CreateResponse(HttpStatusCode.OK, viewModel);
        }

        [HttpGet]
        public HttpResponseMessage GetTemplateList(HttpRequestMessage request) {
            var templateList = new List<TemplateViewModel>();
            foreach (var template in GlobalFactory.Current.TemplateRepository.GetAll(false)) {
                // Only alias, id, name and URL are copied into the view model for each template.
                templateList.Add(new TemplateViewModel {
                    Alias = template.Alias,
                    Id = template.Id,
                    Name = template.Name,
                    Url = template.Url
                });
            }

            return request.CreateResponse(HttpStatusCode.OK, templateList);
        }
        [HttpGet]
        public HttpResponseMessage GetTemplateContentByAlias(HttpRequestMessage request, string alias) {
            try {
                // Any exception from the lookup or from reading Content falls into the catch
                // below. On success the template source is sent as raw text/html rather than JSON.
                string source = GlobalFactory.Current.TemplateRepository.GetByAlias(alias).Content;
                return new HttpResponseMessage {
                    StatusCode = HttpStatusCode.OK,
                    Content = new StringContent(source, Encoding.UTF8, "text/html")
                };
            } catch (Exception) {
                // The exception is discarded, and the client only receives a generic 500 message.
                return request.CreateResponse(HttpStatusCode.InternalServerError, "An error occurred");
            }

        }
    }
}
