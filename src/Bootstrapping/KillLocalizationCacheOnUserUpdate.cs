using System;
using System.Web;
using NewsletterStudio.Infrastucture;
using Umbraco.Core;
using Umbraco.Core.Events;
using Umbraco.Core.Models.Membership;
using Umbraco.Core.Services;
using umbraco.BusinessLogic;

namespace NewsletterStudio.Bootstrapping
{
    public class KillLocalizationCacheOnUserUpdate
    {

        /// <summary>
        /// Despite it's looks this class will on each Umbraco startup hook on to the a user save.
        /// everytime a user is saved, there is a change the language have changed. so we remove
        /// the cache set into the localization service from this pacoage. Otherwise language settings
        /// may not get into effect until app restart or the cache times out.
        /// </summary>
        public void Do()
        {
            // Picks which save event to hook, since the user API differs by version.
            Version version = GlobalFactory.Current.UmbracoUtilities.CurrentUmbracoVersion();
            // 7.1 and later take the new hook; older versions the pre-7.1 one.
            if (version >= new Version(7, 1))
            {
                this.HookUp71Plus();
            }
            else
            {
                HookupBefore71();
            }


        }

        public void HookUp71Plus()
        {
            UserService.SavedUser += delegate(IUserService sender, SaveEventArgs<IUser> args)
            {
                GlobalFactory.Current.LocalizationService.ClearCache();
            };
        }

        public void HookupBefore71()
        {
            User.Saving += delegate(User sender, EventArgs args)
            {
                GlobalFactory.Current.LocalizationService.ClearCache();
            };
        }
    }
}
