/*
 * Serves the back-office HTTP calls for mailing lists: saving a list, loading one by id, deleting
 * it, and adding subscribers either from a posted array or from an uploaded file. The constructor
 * takes both repositories from GlobalFactory.Current and the actions reuse them. Each action
 * builds its own service object for the work it does. Most actions answer with an ApiResponse or
 * ApiActionResponse carrying a message looked up by key through Localize.Get.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.UI.HtmlControls;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Core.ViewModels.Extensions;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using umbraco;
using Umbraco.Core.IO;
using Umbraco.Web.Mvc;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginController("NewsletterStudio")]
    public class MailingListController : NewsletterStudioApiController
    {
        IMailingListRepository _mailingListRepository;
        ISubscriberRepository _subscriberRepository;

        public MailingListController()
        {
            _mailingListRepository = NewsletterStudio.Infrastucture.GlobalFactory.Current.MailingListRepository;
            _subscriberRepository = GlobalFactory.Current.SubscriberRepository;
        }

        [HttpPost]
        public HttpResponseMessage Save(HttpRequestMessage request, MailingListViewModel vm)
        {
            // A blank name skips the repository, yet the response below still reports success and
            // echoes the Id that came in. With a name, the Id the list holds after Save is copied
            // back to vm, so an Id set by the repository reaches the client.
            var mailingList = new MailingList();
            if(!string.IsNullOrEmpty(vm.Name))
            {
                mailingList.Name = vm.Name;
                mailingList.Id = vm.Id;
                _mailingListRepository.Save(mailingList);
                vm.Id = mailingList.Id;
            }

            return request.CreateResponse(HttpStatusCode.OK, new ApiActionResponse(){Id = vm.Id, Message = Localize.Get("ns_mailingListSaved"), Success = true});
        }

        public HttpResponseMessage GetById(HttpRequestMessage request, int id)
        {
            var vm = _mailingListRepository.GetById(id).ToViewModel();
            return request.CreateResponse(HttpStatusCode.OK, vm); 
        }

        [HttpGet]
        public HttpResponseMessage DeleteById(HttpRequestMessage request, int id)
        {
            // Deletion goes through MailingListService, which gets the subscriber repository as
            // well as the list repository. Its boolean result picks either 200 with a removal
            // message or 400 with a failure message.
            var service = new MailingListService(_mailingListRepository, GlobalFactory.Current.SubscriberRepository);
            if (service.DeleteById(id))
            {
                return request.CreateResponse(HttpStatusCode.OK,
                                                    new ApiResponse(){Message = Localize.Get("ns_mailingListRemoved"), Success = true});
            }
            else
            {
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse(){Message = Localize.Get("ns_couldNotDeleteMailingList"), Success = false});
            }
        }

        [HttpPost]
        public HttpResponseMessage ImportSubscibers(HttpRequestMessage request, ImportSubscribersRequest vm)
        {
            // Subscribers are gathered into a SubscriberList first. An entry whose email CanAccept
            // turns down is skipped without any message. Each accepted entry is stored as
            // UnConfirmed, dated with the server's local time and tied to vm.MailingListId.
            var list = new SubscriberList();
                foreach (var subscriber in vm.Subscribers)
                {
                    if (list.CanAccept(subscriber.Email))
                    {
                        list.Add(new Subscriber { Email = subscriber.Email, Name = subscriber.Name, Status = SubscriberStatus.UnConfirmed, SubscribeDate = DateTime.Now, SubscriptionId = vm.MailingListId });
                    }
                }
                var service = new SubscriberService(_subscriberRepository);
                // The service's result for the whole batch is returned as Data, and the status is
                // 200 whatever that result holds.
                var addResponse = service.AddListOfSubscribers(list);
                return request.CreateResponse(HttpStatusCode.OK, new ApiResponse() { Message = Localize.Get("ns_listWasImported"), Success = true, Data = addResponse});
        }

        public async Task<HttpResponseMessage> ImportFile()
        {
            // Non-multipart uploads are refused with 415 before anything is written to disk.
            if (!Request.Content.IsMimeMultipartContent())
                throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);

            // Uploaded parts are streamed to files in this App_Data folder. CreateDirectory makes
            // the folder when it is missing and does nothing when it already exists.
            var folder = IOHelper.MapPath("~/App_Data/Temp/FileUploads");
            System.IO.Directory.CreateDirectory(folder);
            var provider = new MultipartFormDataStreamProvider(folder);
            var result = await Request.Content.ReadAsMultipartAsync(provider);

            // The request needs a form field named model and at least one file, otherwise it gets
            // a 400. Only the first uploaded file is read below.
            if (result.FormData["model"] == null || result.FileData.Count == 0)
                throw new HttpResponseException(HttpStatusCode.BadRequest);

            // The model field is JSON giving the import type and the target mailing list id, which
            // are passed to the service together with the open file stream.
            var dto =
                GlobalFactory.Current.JsonSerializer.Deserialize<ImportSubscribersFileRequest>(result.FormData["model"]);
            var fStream = System.IO.File.Open(result.FileData[0].LocalFileName, System.IO.FileMode.Open);
            try
            {
                var service = new ImportSubscribersFileService(GlobalFactory.Current.SubscriberRepository);
                var serviceResponse = service.ImportFileFromPath(new Infrastucture.Services.DTO.ImportSubscibersFileDTO()
                    {
                        FileStream = fStream,
                        ImportSubscribersType = dto.ImportSubscribersType,
                        MailingListId = dto.MailingListId
                    });

                return Request.CreateResponse(HttpStatusCode.OK, serviceResponse);
            }
            finally
            {
                // The stream must be closed before the delete, because the open handle would
                // otherwise block removing the temporary file; both also happen when the import throws.
                fStream.Close();
                System.IO.File.Delete(result.FileData[0].LocalFileName);
            }
        }
    }
}
