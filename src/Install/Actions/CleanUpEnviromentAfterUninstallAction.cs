/*
 * Deletes the package's plugin folder and its config file on uninstall, while install does
 * nothing. Each removal catches any exception and writes it to the Umbraco log, so a missing or
 * locked path does not stop the other removal or the uninstall.
 */
using System;
using System.IO;
using System.Web.Hosting;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.IO;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions
{
    public class CleanUpEnviromentAfterUninstallAction : InstallActionBase
    {
        public override void Do()
        {
           
        }

        public override void Undo()
        {
             // The folder goes first; because each helper handles its own failure, the file is
             // still attempted if the folder delete fails.
             RemoveFolder("/app_plugins/newsletterstudio");
             RemoveFile("/config/newsletterStudio.config");
        }

        private void RemoveFile(string filepath)
        {
            try
            {
                File.Delete(HostingEnvironment.MapPath(filepath));
            }
            catch (Exception exc)
            {
                Log.Add(LogTypes.Error, new User(0), 0, "Newsletter Studio: CleanUpEnviromentAfterUninstallAction - Could not remove file: " + filepath + exc.Message + exc.StackTrace);
            }
        }

        private void RemoveFolder(string relativePath)
        {
            try
            {
                // The true flag deletes the folder together with all files and subfolders inside
                // it.
                Directory.Delete(HostingEnvironment.MapPath(relativePath), true);
            }
            catch (Exception exc)
            {
                Log.Add(LogTypes.Error, new User(0), 0, "Newsletter Studio: CleanUpEnviromentAfterUninstallAction - Could not remove file: " + relativePath + exc.Message + exc.StackTrace);
            }
        }
    }
}
