/*
 * Every member is get-only, so callers take the instances handed out rather than setting their
 * own. The pages reach members by these names through GlobalFactory.Current, for example
 * NewsletterRepository, Compressor and UmbracoUtilities.
 */
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces.Services;
using System.Collections.Concurrent;

namespace NewsletterStudio.Core.Interfaces
{
    /// <summary>
    /// Used to get different services in the newsletter domain layer.
    /// </summary>
    public interface INewsletterStudioGlobalFactory
    {
        IMailingListRepository MailingListRepository { get; }
        ISubscriberRepository SubscriberRepository { get; }
        INewsletterRepository NewsletterRepository { get; }
        IEmailTrackingItemRepository EmailTrackingItemRepository { get; }
        ITrackingItemRepository TrackingItemRepository { get; }
        ISkinRepository SkinRepository { get; }
        IAnalyticsDetailsRepository AnalyticsDetailsRepository { get; }
        IAnalyticsRepository AnalyticsRepository { get; }
        ITemplateRepository TemplateRepository { get; }
        IJsonSerializer JsonSerializer { get; }
        ICompressor Compressor { get; }
        ICache Cache { get; }
        /// <summary>
        /// Typed as the IUmbracoUtilityFacade in this namespace, the one with GetRenderedContentFor
        /// and CurrentUmbracoVersion() that the pages call, not the smaller one in
        /// NewsletterStudio.Bll.
        /// </summary>
        IUmbracoUtilityFacade UmbracoUtilities { get; }
        ILocalizationService LocalizationService { get; }
        IFileSystemHelper FileSystemHelper { get; }
    }
}
