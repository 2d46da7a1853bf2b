/*
 * Runs package setup as Umbraco starts. It watches the skin folder so the skin cache can be reset,
 * and copies editor plugin and script files into Umbraco's folders. It then adds the section name
 * to the language files, fills missing language keys from English, and hooks localization cache
 * clearing onto user saves.
 */
using NewsletterStudio.Infrastucture;
using System.Web;
using System.Web.Hosting;
using Umbraco.Core;

namespace NewsletterStudio.Bootstrapping
{
    public class BootstrapNewsletterStudio: ApplicationEventHandler
    {
        protected override void ApplicationStarting(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            new FolderSkinRepositoryFileSystemWatcher().StartWatching();
			// The editor plugin folders are copied with subfolders and overwritten every start.
			// The script files are copied flat, and existing files are left alone.
			new FolderSynchronizer().Synchronize("~/app_plugins/newsletterstudio/extentions/TinyMce4/newsletterstudio/", "~/umbraco/lib/tinymce/plugins/newsletterstudio/", true, true);
			new FolderSynchronizer().Synchronize("~/app_plugins/newsletterstudio/extentions/TinyMce4/newsletterstudiourlcontent/", "~/umbraco/lib/tinymce/plugins/newsletterstudiourlcontent/", true, true);
			new FolderSynchronizer().Synchronize("~/app_plugins/newsletterstudio/extentions/TinyMce4/newsletterstudiotemplate/", "~/umbraco/lib/tinymce/plugins/newsletterstudiotemplate/", true, true);
			new FolderSynchronizer().Synchronize("~/app_plugins/newsletterstudio/extentions/Cshtml/", "~/macroscripts/", false, false);

            new AddSectionNameToLangXmlAction().Do();

            new SynchronizeLanguageFiles().Do(HostingEnvironment.MapPath("/app_plugins/NewsletterStudio/langs/"));
            new KillLocalizationCacheOnUserUpdate().Do();
        }
    }
}
