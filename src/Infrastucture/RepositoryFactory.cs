/*
 * Obsolete static access to the analytics repositories. It builds the same default types as
 * DefaultNewsletterStudioGlobalFactory but bypasses GlobalFactory.Current, so a factory installed
 * with SetGlobalFactory has no effect on what these methods return.
 */
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data;

namespace NewsletterStudio.Infrastucture
{
    public static class RepositoryFactory
    {
        [System.Obsolete("This static method is obsolete, use the new GlobalFacotry.Current.AnalyticsDetailsRepository")]
        public static IAnalyticsDetailsRepository GetAnalyticsDetailsRepository()
        {
            return new PPAnalyticsDetailsRepository();
        }

        [System.Obsolete("This static method is obsolete, use the new GlobalFacotry.Current.AnalyticsRepository")]
        public static IAnalyticsRepository GetAnalyticsRepository()
        {
            return new PPAnalyticsRepository();
        }
    }
}
