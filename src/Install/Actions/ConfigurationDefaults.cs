/*
 * Fills the package's configuration section and records the installed version, which the upgrade
 * steps read later through VersionHelper. Do picks the path: an upgrade only refreshes the
 * version, while a first install runs SetConfigDefaults, which the 1.3.2 upgrade step also calls
 * directly. Each path opens the configuration, edits the section object in memory and saves it
 * once at the end, so nothing reaches the file before that save.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.interfaces;
using Version = System.Version;

namespace NewsletterStudio.Install.Actions
{
    /// <summary>
    /// Writes the default SMTP server, render tasks and subscription providers, and records the
    /// installed version. The defaults are written on first install only, or from the 1.3.2
    /// upgrade; an upgrade records the version alone.
    /// </summary>
    public class ConfigurationDefaults : InstallActionBase
    {
        public override void Do()
        {
            // UpgradeHelper decides this from whether the package tables already existed when the
            // run began, and keeps the answer for the whole run.
            if (IsUpgrade)
            {
                // An upgrade records just the version, so the next upgrade runs only newer steps.
                var config = ConfigManager.OpenConfiguration();
                // Helper supplies the running package version as a string; IsLastInstallLowerThan
                // later parses it with System.Version, so it must stay in a form such as 2.1.6.
                ConfigManager.GetSection(config).LastInstalledVersion = Helper.GetNewsletterStudioVersionAsString();
                config.Save();
                return;
            }

            SetConfigDefaults();
        }

        /// <summary>
        /// Public so the 1.3.2 upgrade can call it. It only adds elements and never checks for ones
        /// that are already there.
        /// </summary>
        public void SetConfigDefaults()
        {
            // All edits below go through this one Configuration object and are written only by
            // config.Save at the end.
            var config = ConfigManager.OpenConfiguration();
            var configSection = ConfigManager.GetSection(config);

            //Outgoing
            configSection.OutgoingEmail.SmptServers.Add(new ConfigurationSmtpServerElement
            {
                Name = "Default",
                Host = "localhost",
                Port = 25
            });

            //RenderFilters
            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "AddTrackingPixelRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.AddTrackingPixelRenderTask, NewsletterStudio"
            });

            // Each Type is an assembly-qualified name: the full class name, a comma, then the
            // assembly name, the form Type.GetType accepts.
            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "FitIntoTemplateRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.FitIntoTemplateRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "RenderUrlRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.RenderUrlRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "ReplaceUnsubscribeRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.ReplaceUnsubscribeRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "ReadOnlineRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.ReadOnlineRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "ReplaceLocalLinksRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.ReplaceLocalLinksRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "AddFullDomainToRelativeSrcsRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.AddFullDomainToRelativeSrcsRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "ReplaceRelativeLinksRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.ReplaceRelativeLinksRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "GoogleAnalyticsRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.GoogleAnalyticsRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "AddClickTagsRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.AddClickTagsRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "ReplaceUniqMergeFieldsRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.ReplaceUniqMergeFieldsRenderTask, NewsletterStudio"
            });

            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "InsertCustomDataRenderTask",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.InsertCustomDataRenderTask, NewsletterStudio"
            });

            // The 2.1.6 upgrade looks for this exact type string to decide whether to add the same
            // task, so the two strings must stay identical.
            configSection.RenderTasks.Add(new ConfigurationRenderTaskElement
            {
                Name = "PreMailer",
                Type = "NewsletterStudio.Services.RenderTasks.Tasks.CssPremailerRenderTask, NewsletterStudio"
            });


            // The package's own subscription provider is added on every call; exactly one of the
            // two Umbraco providers below follows it.
            configSection.SubscriptionProviders.Add(new ConfigurationSubscriptionProviderElement
            {
                Name = "NewsletterStudioSubscriptionProvider",
                Type = "NewsletterStudio.Bll.Providers.NewsletterStudioSubscriptionProvider, NewsletterStudio"
            });

            //Set either UmbracoProvider
            var version = Infrastucture.GlobalFactory.Current.UmbracoUtilities.CurrentUmbracoVersion();
            // 7.1 and later pick the new provider; older versions the legacy one.
            if (version >= new Version(7, 1))
            {
                // A version such as 7.1.0 or 7.2.8 takes this branch and 7.0.3 the legacy one; new
                // Version(7, 1) has no build part, so a version read as 7.1.0 compares greater and
                // counts.
                configSection.SubscriptionProviders.Add(new ConfigurationSubscriptionProviderElement
                {
                    Name = "UmbracoNewSubscriptionProvider",
                    Type = "NewsletterStudio.Bll.Providers.UmbracoNewSubscriptionProvider, NewsletterStudio"
                });
            }
            else
            {
                configSection.SubscriptionProviders.Add(new ConfigurationSubscriptionProviderElement
                {
                    Name = "UmbracoLegacySubscriptionProvider",
                    Type = "NewsletterStudio.Bll.Providers.UmbracoLegacySubscriptionProvider, NewsletterStudio"
                });
                
            }
           
            // The upgrade steps compare this version, the one a later upgrade starts from.
            configSection.LastInstalledVersion = Helper.GetNewsletterStudioVersionAsString();
            // One save writes every element added above together with the version.
            config.Save();
        }
        /// <summary>
        /// Uninstalling leaves the entries written here in the configuration.
        /// </summary>
        public override void Undo()
        {
            
        }
    }
}
