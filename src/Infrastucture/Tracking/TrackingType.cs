/*
 * Kinds of event the tracking code reports; this is a different type from the Core TrackingType of
 * the same name.
 */
using System.Web;

namespace NewsletterStudio.Infrastucture.Tracking
{
    public enum TrackingType
    {
        Install,
        AppStart,
        NewsletterSending,
        Upgrade
    }
}
