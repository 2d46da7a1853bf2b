/*
 * When upgrading from a version before 2.1.6, adds the CSS premailer render task to the
 * configuration unless a task with the same type string is already registered. FindType does an
 * exact, case-sensitive string comparison over the collection, so the string here must equal the
 * one ConfigurationDefaults writes for new installs.
 */
using System;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.DataLayer;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class Upgrade_To_2_1_6 : InstallActionBase
    {
        public override void Do()
        {
            if (IsUpgrade && VersionHelper.IsLastInstallLowerThan("2.1.6")) //Adding rendertasks
            {
                // The check reads ConfigManager.NewsletterStudio, while the change goes through a
                // newly opened configuration that config.Save writes back.
                if (!FindType(ConfigManager.NewsletterStudio.RenderTasks, "NewsletterStudio.Services.RenderTasks.Tasks.CssPremailerRenderTask, NewsletterStudio"))
                {
                    //Add it!
                    var config = ConfigManager.OpenConfiguration();
                    var configSection = ConfigManager.GetSection(config);
                    configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
                    {
                        Name = "PreMailer",
                        Type = "NewsletterStudio.Services.RenderTasks.Tasks.CssPremailerRenderTask, NewsletterStudio"
                    });
                    config.Save();
                }
            }   
        }

        public bool FindType(ConfigurationRenderTaskCollection collection, string typeName)
        {
            foreach(ConfigurationRenderTaskElement element in collection)
            {
                if (element.Type == typeName)
                    return true;
            }
            return false;
        }
        public override void Undo()
        {
        }
    }
}
