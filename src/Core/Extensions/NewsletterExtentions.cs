/*
 * Copies an edited newsletter view model back onto a Newsletter, reading each field from the view
 * model's property list by alias. A property the view model lacks becomes an empty string. Sender
 * fields are skipped when configuration forces sender defaults. A missing or unknown skin alias
 * falls back to the only skin when exactly one skin exists.
 */
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;


namespace NewsletterStudio.Core.Extensions
{
    public static class NewsletterExtentions
    {
        public static void FillFromViewModel(this Newsletter ns, NewsletterViewModel vm)
        {
            ns.Id = vm.Id;
            ns.Name = vm.Name;
            ns.EmailSubject = TryGetValue(vm, "EmailSubject");
            ns.MessageBody = TryGetValue(vm, "MessageBody");
            
            if(!ConfigManager.NewsletterStudio.SenderDefaultsForced)
                ns.SenderName = TryGetValue(vm, "SenderName");

            if (!ConfigManager.NewsletterStudio.SenderDefaultsForced)
                ns.EmailFrom = TryGetValue(vm, "SenderEmail");

            if(vm.Properties.Any(x => x.PropertyAlias == "SkinId")) {
                ns.SkinAlias = TryGetValue(vm, "SkinId");
            }

            ns.Status = vm.Status;
            
            var skins = GlobalFactory.Current.SkinRepository.GetAll(false);
            // Example: with skins {"basic"}, a SkinAlias of "old" becomes "basic"; with two skins
            // an unknown alias is kept as it is.
            if (string.IsNullOrEmpty(ns.SkinAlias) || !skins.Any(x => x.Alias == ns.SkinAlias))
            {
                if(skins.Count == 1)
                ns.SkinAlias = skins.First().Alias;
            }
        }

        private static string TryGetValue( NewsletterViewModel vm, string propertyAlias)
        {
            // If an alias appears twice, the first match wins.
            return vm.Properties.Any(x => x.PropertyAlias == propertyAlias) ? vm.Properties.First(x => x.PropertyAlias == propertyAlias).Value : string.Empty;
        }
    }
}
