/*
 * Backs the settings screens: loading, saving, creating and deleting email skins by alias, testing
 * an SMTP connection, and reading and saving the general settings. Skins are handled directly
 * through GlobalFactory.Current.SkinRepository. General settings go through a SettingsService
 * created for each call.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Umbraco.WebAPI.Dto;
using NewsletterStudio.Umbraco.WebAPI.Foundation;
using Newtonsoft.Json;
using Umbraco.Web.Mvc;

namespace NewsletterStudio.Umbraco.WebAPI
{
    [PluginController("NewsletterStudio")]
    public class SettingsController : NewsletterStudioApiController
    {
        [HttpGet]
        public HttpResponseMessage GetSkinViewModelById(HttpRequestMessage request, string id)
        {
            var vm = new SkinViewModel();
            var skin = GlobalFactory.Current.SkinRepository.GetByAlias(id);
            vm.Alias = skin.Alias;
            vm.Content = skin.Content;
            vm.Id = skin.Id;
            vm.Name = skin.Name;
            return request.CreateResponse(HttpStatusCode.OK, vm);
        }

        [HttpPost]
        public HttpResponseMessage SaveSkin(HttpRequestMessage request, SkinViewModel vm)
        {
            var repo = GlobalFactory.Current.SkinRepository;
            // The alias serves only as the lookup key, and only content and name are taken from
            // the posted model. The stored skin's alias is copied back to vm before vm is returned
            // as Data.
            var skin = repo.GetByAlias(vm.Alias);
            skin.Content = vm.Content;
            skin.Name = vm.Name;
            repo.Save(skin);
            vm.Alias = skin.Alias;
            return request.CreateResponse(HttpStatusCode.OK, new ApiResponse(){Success = true, Data = vm, Message = Localize.Get("ns_skinSaved")});
        }

        [HttpPost]
        public HttpResponseMessage Create(HttpRequestMessage request, CreateSkinRequest createRequest)
        {
            var repo = GlobalFactory.Current.SkinRepository;
            var skin = new Skin();
            skin.Name = createRequest.Name;
            // A new skin starts with a heading and the [content] marker on the next line. Its
            // alias is read after Save and returned as Data, so the client can open the new skin
            // by that alias.
            skin.Content = "<h1>Skin</h1>" + System.Environment.NewLine + "[content]";
            repo.Save(skin);
            return request.CreateResponse(HttpStatusCode.OK, new ApiResponse(){Success = true, Data = skin.Alias, Message = Localize.Get("ns_skinSaved") });
        }

        [HttpPost]
        public HttpResponseMessage Delete(HttpRequestMessage request, DeleteSkinRequest deleteRequest)
        {
            var repo = GlobalFactory.Current.SkinRepository;

            // The status is 200 and the message is the removal text whatever Remove returns; only
            // Success carries the real outcome.
            return request.CreateResponse(HttpStatusCode.OK, new ApiResponse(){Success = repo.Remove(deleteRequest.Alias), Message = Localize.Get("ns_skinRemoved")});
        }

        [HttpPost]
        public HttpResponseMessage TestSmtpServer(HttpRequestMessage request, SmtpSettingsViewModel vm)
        {
            // A port of 0 becomes 25, and any other value, such as 587, is used unchanged.
            var port = vm.Port == 0 ? 25 : vm.Port;
            var smtpHelper = new SmtpHelper();
            if (smtpHelper.TestConnection(vm.Host, port, vm.Username, vm.Password, vm.EnableSsl))
            {
                return request.CreateResponse(HttpStatusCode.OK, new ApiResponse { Success = true, Message = Localize.Get("ns_smtpTestConnectionSuccess")});
            }
            else
            {
                // On failure, the helper's Messages are appended directly after the localized
                // failure text, with no separator.
                return request.CreateResponse(HttpStatusCode.BadRequest, new ApiResponse{Success = false, Message = Localize.Get("ns_smtpTestConnectionFail") + smtpHelper.Messages});

            }
        }

        [HttpGet]
        public HttpResponseMessage GetGeneralSettings(HttpRequestMessage request)
        {
            var settings = new SettingsService().GetGeneralSettings();
            return request.CreateResponse(HttpStatusCode.OK, settings);
        }

        [HttpPost]
        public HttpResponseMessage SaveGeneralSettings(HttpRequestMessage request, GeneralSettingsViewModel vm)
        {
            var service = new SettingsService();
            // The answer is 200 with the saved message once Save returns; nothing from Save is
            // inspected.
            service.Save(vm);
            return request.CreateResponse(HttpStatusCode.OK, new ApiActionResponse(){Message = Localize.Get("ns_settingsSaved"), Success = true});
        }
 
    }
}
