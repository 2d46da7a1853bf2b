/*
 * Default source of the services that the rest of the code gets through GlobalFactory.Current.
 * Every getter constructs a new object on each access and keeps nothing, so two reads of the same
 * property return different instances, and a caller that needs one shared instance must hold on to
 * it. All members are virtual, so a subclass can replace single services while inheriting the
 * rest, and can be installed with GlobalFactory.SetGlobalFactory.
 */
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Infrastucture.Compression;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Helpers;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Infrastucture.Umbraco;

namespace NewsletterStudio.Infrastucture
{
    public class DefaultNewsletterStudioGlobalFactory : INewsletterStudioGlobalFactory
    {
        public virtual IMailingListRepository MailingListRepository
        {
            get { return new MailingListRepository(); }
        }

        public virtual ISubscriberRepository SubscriberRepository
        {
            get { return new SubscriberRepository(); }
        }

        public virtual INewsletterRepository NewsletterRepository
        {
            get { return new NewsletterRepository(); }
        }

        public virtual IEmailTrackingItemRepository EmailTrackingItemRepository
        {
            get { return new EmailTrackingItemRepository(); }
        }

        public virtual ITrackingItemRepository TrackingItemRepository
        {
            get { return new TrackingItemRepository(); }
        }

        public virtual ISkinRepository SkinRepository
        {
            // The folder-based repository is passed into CachedFolderSkinRepository, which wraps
            // it; a new pair is built on every access.
            get { return new CachedFolderSkinRepository(new SkinFolderRepository()); }
        }

        public virtual IAnalyticsDetailsRepository AnalyticsDetailsRepository
        {
            // These are the same types that RepositoryFactory creates, so both routes give the
            // same default analytics repositories.
            get { return new PPAnalyticsDetailsRepository(); }
        }

        public virtual IAnalyticsRepository AnalyticsRepository
        {
            get { return new PPAnalyticsRepository(); }
        }


        public virtual ITemplateRepository TemplateRepository
        {
            get { return new TemplateFolderRepository(); }
        }

        public virtual IJsonSerializer JsonSerializer
        {
            get { return new JavaScriptJsonSerializer(); }
        }

        public virtual ICompressor Compressor
        {
            // New values are written in the SimpleAES format, while reads can still fall back to
            // the legacy DES format.
            get { return new LegacySimpleAESProxyCompressor(); }
        }

        public virtual ICache Cache
        {
            // Its methods read HttpContext.Current, so they need a running request.
            get { return new HttpContextCache(); }
        }

        public virtual IUmbracoUtilityFacade UmbracoUtilities
        {
            get { return new UmbracoUtilityStandardFacade(); }
        }

        public virtual ILocalizationService LocalizationService
        {
            get { return new LocalizationService(); }
        }

        public virtual IFileSystemHelper FileSystemHelper
        {
            get { return new FileSystemHelper(); }
        }
    }
}
