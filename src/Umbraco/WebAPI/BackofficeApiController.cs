/*
 * Returns every mailing list as id and name pairs for back-office pickers, reading the repository
 * again on each GET.
 */
using NewsletterStudio.Infrastucture;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginControllerAttribute("NewsletterStudio")]
    [IsBackOffice]
    public class BackofficeApiController : global::Umbraco.Web.Editors.UmbracoAuthorizedJsonController
    {
        /// <summary>
        /// Gets all mailinglists for usage in pickers
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>A response containing all mailinglists</returns>
        [HttpGet]
        public HttpResponseMessage GetAllMailingLists(HttpRequestMessage request)
        {
            // The Select is lazy, so the repository results are projected when the response
            // content is serialized. Value holds the id and Text holds the name.
            var model = GlobalFactory.Current.MailingListRepository.GetAll().Select(item => new
            {
                Value = item.Id,
                Text = item.Name,
            });

            return request.CreateResponse(HttpStatusCode.OK, model);
        }
    }
}
