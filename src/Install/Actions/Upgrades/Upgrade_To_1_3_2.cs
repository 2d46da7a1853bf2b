/*
 * When the running package version is above 1.3.2, renames an old web.config in the package's
 * folder under umbraco and then writes fresh configuration defaults. Without that file nothing
 * happens, so after the rename the step does not run again.
 */
using System.IO;
using System.Web.Hosting;
using NewsletterStudio.Bll;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.DataLayer;
using umbraco.IO;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class Upgrade_To_1_3_2 : IInstallAction
    {
        public void Do()
        {
            if (VersionHelper.IsCurrentInstallHigherThan("1.3.2"))
                RenameOldWebConfigFile();
        }

        public void Undo()
        {

        }


        private static void RenameOldWebConfigFile()
        {
            var webConfigDir = HostingEnvironment.MapPath("/umbraco/newsletterstudio/");

            if (File.Exists(webConfigDir + "web.config"))
            {
                File.Move(webConfigDir + "web.config", webConfigDir + "_web.config.old");

                var installer = new ConfigurationDefaults();
                installer.SetConfigDefaults();
            }
        }

    }
}
