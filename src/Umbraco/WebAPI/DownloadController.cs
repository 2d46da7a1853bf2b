/*
 * Streams a mailing list as a downloadable CSV file. MailingListService produces the CSV text and
 * the list's name gives the file name. The headers mark the response as an attachment that clients
 * should not reuse from cache.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;
using Umbraco.Web.WebApi.Filters;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginControllerAttribute("NewsletterStudio")]
    [UmbracoUserTimeoutFilter]
    [global::Umbraco.Web.WebApi.UmbracoAuthorize]
    [IsBackOffice]
    public class DownloadController : UmbracoAuthorizedApiController
    {
        [HttpGet]
        public HttpResponseMessage ExportToCsv(HttpRequestMessage request, int id)
        {
            var mailingListRepo = GlobalFactory.Current.MailingListRepository;
            var service = new MailingListService(mailingListRepo, GlobalFactory.Current.SubscriberRepository);
            // The list entity is loaded separately, and only its name is used, to build the file
            // name.
            var mailingList = mailingListRepo.GetById(id);

            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(service.GetCsvForId(id), Encoding.GetEncoding("windows-1250"))
            };
            // The file name is the list name plus ".csv"; for example, a list named News downloads
            // as News.csv.
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = mailingList.Name + ".csv"
            };
            // Setting no-cache makes clients revalidate instead of reusing a stored copy, so each
            // export reflects the current subscribers.
            response.Headers.CacheControl = new CacheControlHeaderValue {
                NoCache = true
            };
            return response;

        }
    }
}
