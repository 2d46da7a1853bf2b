/*
 * Back-office API that lists, saves and deletes a mailing list's subscribers through a repository
 * taken from the global factory. Listing maps repository rows to view models with localized dates
 * and a total count. Saving creates a subscriber when the id is zero, but refuses an email that is
 * already in the same list; otherwise it loads and overwrites the stored one. Each action answers
 * with an HTTP status and a JSON body.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using NewsletterStudio.Web;
using Umbraco.Web.Mvc;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginController("NewsletterStudio")]
    public class SubscriberController : NewsletterStudioApiController
    {
        private ISubscriberRepository _subscriberRepository;

        public SubscriberController()
        {
            _subscriberRepository = GlobalFactory.Current.SubscriberRepository;
        }

        /// <summary>
        /// Returns one page of a list's subscribers plus the total count, with optional status and
        /// search text filters.
        /// </summary>
        [System.Web.Http.HttpPost]
        public HttpResponseMessage GetByMailingListId(HttpRequestMessage request, GetMailingListRequest requestObject)
        {
            var response = new SubscibersListViewModel();

            // The page number is passed on less one, so the client's page 1 arrives as 0.
            var pager = new Pager(requestObject.PageSize, requestObject.CurrentPageNumber - 1);

            // Empty status means no filter; otherwise the text goes through FromString and
            // ToString, so the repository gets it in that form.
            var status = string.IsNullOrEmpty(requestObject.Status) ? "" : SubscriberStatus.FromString(requestObject.Status).ToString();
            var result = _subscriberRepository.GetAllSubscribers(requestObject.MailingListId, status, requestObject.SearchText, pager);

            var list = new System.Collections.Generic.List<SubscriberViewModel>();
            foreach (var subscriber in result.Items)
            {
                // A null status becomes 0 for both the number and its name; the date uses the
                // localized long date format.
                list.Add(new SubscriberViewModel
                {
                    Email = subscriber.Email,
                    Name = subscriber.Name,
                    MailingListId = subscriber.SubscriptionId,
                    Status = subscriber.Status ?? 0,
                    StatusName = SubscriberStatus.ToString(subscriber.Status?? 0), 
                    Id = subscriber.Id,
                    Subscribed = subscriber.SubscribeDate.ToString(Localize.Get("general_longDateFormat"))
                });
            }

            // Holds all matches, not just this page's items.
            response.TotalCount = result.TotalCount;
            response.Subscribers = list;

            return request.CreateResponse(HttpStatusCode.OK, response);
        }

        /// <summary>
        /// Id 0 creates a subscriber; any other id loads and overwrites the stored one.
        /// </summary>
        [System.Web.Http.HttpPost]
        public HttpResponseMessage Save(HttpRequestMessage request, SubscriberViewModel vm)
        {
            var subscriberToSave = new Subscriber();
            var isNew = false;

            if (vm.Id == 0)
            {
                // Duplicates are checked only within the target list. An email already in list 4
                // can still be added to list 7, but adding it to list 4 again returns 400.
                var subscribersWithEmail = _subscriberRepository.GetSubscribersByEmail(vm.Email);
                if (subscribersWithEmail!= null && subscribersWithEmail.Any())
                {
                    foreach (var subscriber in subscribersWithEmail)
                    {
                        if (subscriber.SubscriptionId == vm.MailingListId)
                        {
                            var responseObj = new ApiActionResponse
                            {
                                Success = false,
                                Message = Localize.Get("ns_emailAlreadyInTheList", new object[] {vm.Email})
                            };
                            return request.CreateResponse(HttpStatusCode.BadRequest, responseObj);
                        }
                    }
                }
                subscriberToSave.SubscribeDate = DateTime.Now;
                subscriberToSave.Status = SubscriberStatus.Added;
                isNew = true;
            }
            else
            {
                // An existing subscriber's fields, including its list, are overwritten below
                // without the duplicate check.
                subscriberToSave = _subscriberRepository.GetById(vm.Id);
            }

            subscriberToSave.Email = vm.Email;
            // A missing name is stored as an empty string.
            subscriberToSave.Name = vm.Name ?? "";
            // This replaces the Added status set for new subscribers with the one parsed from
            // StatusName.
            subscriberToSave.Status =  SubscriberStatus.FromString(vm.StatusName);
            subscriberToSave.SubscriptionId = vm.MailingListId;
            _subscriberRepository.Save(subscriberToSave);

            var resp = new ApiActionResponse();
            // Id is read after Save, so the response carries the id the object holds once saved.
            resp.Id = subscriberToSave.Id;
            resp.Message = isNew ? Localize.Get("ns_subscriberAdded") : Localize.Get("ns_subscriberChanged");
            resp.Success = true;
            return request.CreateResponse(HttpStatusCode.OK, resp);
        } 

        /// <summary>
        /// Removes all given ids in one repository call and maps its result to 200 or 400 with a
        /// localized message.
        /// </summary>
        [System.Web.Http.HttpPost]
        public HttpResponseMessage DeleteByIds(HttpRequestMessage request,  int[] ids)
        {
            var boolResponse = _subscriberRepository.Remove(ids);

            if (boolResponse)
            {
                var resp = new ApiResponse();
                resp.Message = Localize.Get("ns_subscribersRemoved");
                resp.Success = true;

                return request.CreateResponse(HttpStatusCode.OK, resp);
            }
            else
            {
                var resp = new ApiResponse();
                resp.Message = Localize.Get("ns_subscribersNotRemoved");
                resp.Success = false;

                return request.CreateResponse(HttpStatusCode.BadRequest, resp);
            }
        }
    }
}
