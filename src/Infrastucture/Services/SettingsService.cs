/*
 * Moves general settings between the newsletter configuration section and the settings view model.
 * GetGeneralSettings copies the cached ConfigManager.NewsletterStudio section field by field. It
 * also lists every site template, marking as checked those in the comma-separated allow list. Save
 * opens the configuration afresh and overwrites the same fields from the view model. It then
 * writes the file and replaces the cached section, so later reads see the new values. If the
 * newsletterStudio section is missing, nothing is written and Save returns false.
 */
using System;
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration.Extentions;
using NewsletterStudio.Bll.Providers;
using NewsletterStudio.Core.ViewModels;

namespace NewsletterStudio.Infrastucture.Services
{
    public class SettingsService
    {
        public GeneralSettingsViewModel GetGeneralSettings()
        {
            var config = ConfigManager.NewsletterStudio;

            var vm = new GeneralSettingsViewModel();
            vm.Smtps = config.OutgoingEmail.SmptServers.ToViewModels();
            // When there is exactly one SMTP server, it starts expanded in the view; with zero or
            // several servers, none is expanded.
            if (vm.Smtps.Count == 1)
            {
                vm.Smtps.First().Expanded = true;
            }

            vm.DefaultSenderName = config.SenderDefaultName;
            vm.DefaultSenderEmail = config.SenderDefaultEmail;
            vm.ForceSenderDetaults = config.SenderDefaultsForced;

            vm.JumpToNextServerAfter = config.OutgoingEmail.MessagesBeforeJumpingToNextServer;
            vm.ThrottlingEnabled = config.OutgoingEmail.ThrottlingEnabled;
            vm.ThrottlingMessagesPerBatch = config.OutgoingEmail.ThrottlingMessagesPerBatch;
            vm.ThrottlingSecondsBetweenBatches = config.OutgoingEmail.ThrottlingSecondsBetweenBatches;

            vm.ForceUnsubscribe = config.ForceUnsubscribeFooter;
            vm.SettingsOnlyForAdmins = config.SettingsOnlyForAdmins;
            vm.TinyMceDataTypeId = config.TinyMCEDataTypeId;
            vm.UnsubscribeConfirmationUrl = config.UnsubscribeConfirmUrl;
            vm.SendFailuresBeforeUnsubscribing = config.SendFailuresBeforeUnsubscribingSubscriber;
            vm.AllowUseOfSendOutPropertyEditorWithoutApplicationAccess = config.AllowUseOfSendOutPropertyEditorWithoutApplicationAccess;
            vm.ActivateCustomDataCollection = config.ActivateCustomDataCollection;
            vm.ActivateCssInliner = config.ActivateCssInliner;

            vm.GaEnabled = config.EnableGoogleAnalyticsTracking;
            vm.GaSource= config.GoogleAnalyticsSource;
            vm.GaMedium = config.GoogleAnalyticsMedium;
            vm.GaName = config.GoogleAnalyticsName;
            vm.GaContent = config.GoogleAnalyticsContent;

            // Stray commas are dropped, so "a,,b" yields "a" and "b". The Checked test below is an
            // exact, case-sensitive match on each template key.
            var checkedTemplates = config.AllowedTemplatesForRenderUrl.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);

            // Each template pair supplies its key as the stored value and its value as the display
            // text.
            var templates = UmbracoTemplatesFacade.GetAll();
            foreach (var t in templates)
            {
                vm.Templates.Add(new TemplateListItemViewModel()
                {
                    Text = t.Value,
                    Value = t.Key,
                    Checked = checkedTemplates.Contains(t.Key)
                });
            }

            // Bounce mailbox settings, including the password, are copied to the view model
            // exactly as stored.
            vm.BounceEnabled = config.BounceManagement.Enabled;
            vm.BounceEmail = config.BounceManagement.Email;
            vm.BouncePort = config.BounceManagement.Port;
            vm.BounceUsername = config.BounceManagement.Username;
            vm.BouncePassword = config.BounceManagement.Password;
            vm.BounceHost = config.BounceManagement.Host;
            return vm;
        }
        public bool Save(GeneralSettingsViewModel vm)
        {
            // Save edits a freshly opened configuration, not the cached section that
            // GetGeneralSettings reads.
            var config = ConfigManager.OpenConfiguration();
            var newsletterSection = config.GetSection("newsletterStudio") as Bll.Configuration.NewsletterStudioConfig;

            if (newsletterSection == null)
            {
                return false;
            }

            // The server list is cleared and rebuilt, so servers absent from the view model are
            // dropped. Each server's Name is set to its Host.
            newsletterSection.OutgoingEmail.SmptServers.Clear();

            foreach (var smtp in vm.Smtps)
            {
                newsletterSection.OutgoingEmail.SmptServers.Add(new Bll.Configuration.ConfigurationSmtpServerElement()
                {
                    Name = smtp.Host,
                    Host = smtp.Host,
                    Port = smtp.Port,
                    Username = smtp.Username,
                    Password = smtp.Password,
                    EnableSsl = smtp.EnableSsl
                });
            }
            newsletterSection.OutgoingEmail.MessagesBeforeJumpingToNextServer = vm.JumpToNextServerAfter;
            newsletterSection.OutgoingEmail.ThrottlingEnabled = vm.ThrottlingEnabled;
            newsletterSection.OutgoingEmail.ThrottlingMessagesPerBatch = vm.ThrottlingMessagesPerBatch;
            newsletterSection.OutgoingEmail.ThrottlingSecondsBetweenBatches = vm.ThrottlingSecondsBetweenBatches;

            newsletterSection.SenderDefaultEmail = vm.DefaultSenderEmail;
            newsletterSection.SenderDefaultName = vm.DefaultSenderName;
            newsletterSection.SenderDefaultsForced = vm.ForceSenderDetaults;

            newsletterSection.ForceUnsubscribeFooter = vm.ForceUnsubscribe;
            newsletterSection.SettingsOnlyForAdmins = vm.SettingsOnlyForAdmins;
            newsletterSection.TinyMCEDataTypeId = vm.TinyMceDataTypeId;
            newsletterSection.UnsubscribeConfirmUrl = vm.UnsubscribeConfirmationUrl;
            newsletterSection.SendFailuresBeforeUnsubscribingSubscriber = vm.SendFailuresBeforeUnsubscribing;
            newsletterSection.AllowUseOfSendOutPropertyEditorWithoutApplicationAccess = vm.AllowUseOfSendOutPropertyEditorWithoutApplicationAccess;
            newsletterSection.ActivateCustomDataCollection = vm.ActivateCustomDataCollection;
            newsletterSection.ActivateCssInliner = vm.ActivateCssInliner;

            newsletterSection.EnableGoogleAnalyticsTracking = vm.GaEnabled;
            newsletterSection.GoogleAnalyticsSource = vm.GaSource;
            newsletterSection.GoogleAnalyticsMedium = vm.GaMedium;
            newsletterSection.GoogleAnalyticsName = vm.GaName;
            newsletterSection.GoogleAnalyticsContent = vm.GaContent;

            newsletterSection.BounceManagement.Enabled = vm.BounceEnabled;
            newsletterSection.BounceManagement.Email = vm.BounceEmail;
            newsletterSection.BounceManagement.Host = vm.BounceHost;
            newsletterSection.BounceManagement.Port = vm.BouncePort;
            newsletterSection.BounceManagement.Username = vm.BounceUsername;
            newsletterSection.BounceManagement.Password = vm.BouncePassword;

            // enabled templates
            newsletterSection.AllowedTemplatesForRenderUrl = string.Join(",",
                vm.Templates.Where(x => x.Checked).Select(x => x.Value));

            // The file is written before the cache is swapped. If writing throws, the cached
            // section keeps its old values.
            config.Save();
            // The cached section is replaced, so GetGeneralSettings shows the saved values at
            // once.
            ConfigManager.NewsletterStudio = newsletterSection;

            return true;
        }
    }
}
