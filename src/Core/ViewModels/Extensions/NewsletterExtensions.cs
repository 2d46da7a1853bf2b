/*
 * Builds the editing view model for a newsletter. Header fields are copied from the model, and
 * unless ignoreProperties is true, a list of editable properties is added. The property aliases
 * match the ones FillFromViewModel reads back, so a field left out here ends up empty or untouched
 * when the newsletter is saved.
 */
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Umbraco.Properties;

namespace NewsletterStudio.Core.ViewModels.Extensions
{
    public static class NewsletterExtensions
    {
        public static NewsletterViewModel ToViewModel(this Model.Newsletter newsletter, bool ignoreProperties = false)
        {
            var localization = GlobalFactory.Current.LocalizationService;
            var skins = GlobalFactory.Current.SkinRepository.GetAll(false);

            // With exactly one skin, that skin's alias replaces whatever alias the newsletter
            // stored.
            var model = new NewsletterViewModel()
            {
                Id = newsletter.Id,
                Name = newsletter.Name,
                Created = newsletter.CreatedDate,
                SentDate = newsletter.SentDate,
                Status = newsletter.Status,
                ScheduledSendDate = newsletter.ScheduledSendDate,
                SubscriptionAlias = newsletter.SubscriptionAlias,
                SkinAlias = skins.Count == 1 ? skins.First().Alias : newsletter.SkinAlias,
                ErrorMessage = newsletter.ErrorMessage,
                ContentNodeId = newsletter.ContentNodeId,
                Initialized = newsletter.Initialized,
            };

            // Callers that only need the header fields stop here, which also skips the
            // localization lookups.
            if (ignoreProperties)
                return model;

            model.Properties.Add(PropertyFactory.GetProperty("textbox", "EmailSubject", localization.Get("ns_subject"), localization.Get("ns_subjectInfo"), newsletter.EmailSubject));

            if(!ConfigManager.NewsletterStudio.SenderDefaultsForced)
                model.Properties.Add(PropertyFactory.GetProperty("textbox", "SenderName", localization.Get("ns_senderName"), localization.Get("ns_senderNameInfo"), newsletter.SenderName));

            if(!ConfigManager.NewsletterStudio.SenderDefaultsForced)
                model.Properties.Add(PropertyFactory.GetProperty("textbox", "SenderEmail", localization.Get("ns_senderEmail"), localization.Get("ns_senderEmailInfo"), newsletter.EmailFrom));

            // The skin dropdown is added only when more than one skin exists; with a single skin,
            // the alias was already fixed above.
            if(GlobalFactory.Current.SkinRepository.GetAll(false).Count > 1)
                model.Properties.Add(PropertyFactory.GetProperty("dropdown", "SkinId", "Choose skin", "Please choose the skin that you would like to use.", newsletter.SkinAlias));

            // The skin and body labels are fixed English text, unlike the localized labels of the
            // other fields.
            model.Properties.Add(PropertyFactory.GetProperty("rte", "MessageBody", "Body text", "", newsletter.MessageBody));

            return model;
        }
    }
}
