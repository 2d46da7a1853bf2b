/*
 * On a first install, grants the package's back-office section to the user running the install
 * and, when that user is not the one with id 0, also to user 0. Any exception is caught and logged
 * so the install goes on.
 */
using System;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Data.Schema;
using umbraco;
using umbraco.BusinessLogic;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.interfaces;
using File = System.IO.File;
using Version = System.Version;

namespace NewsletterStudio.Install.Actions
{
    public class UserAccessToSectionAction : InstallActionBase
    {
        /// <summary>
        /// Set access to NewsletterStudio section for admin and current user
        /// </summary>
        /// <returns></returns>
        public override void Do()
        {
            if(IsUpgrade)
                return;

            try
            {
                User currentUser = User.GetCurrent();

                // If this call throws, user 0 is not granted either, since both calls share one
                // try.
                currentUser.addApplication("NewsletterStudio");
                // Without this check, user 0 would be granted twice when it is the one running the
                // install.
                if (currentUser.Id != 0)
                {
                    var admin = new User(0);
                    admin.addApplication("NewsletterStudio");
                }
            }
            catch (Exception ex)
            {
                Log.Add(LogTypes.Error, 0, "Could not add user to section. Maybe already added?" + ex);
            }
        }

        public override void Undo()
        {

        }
    }
}
