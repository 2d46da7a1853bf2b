/*
 * Carries the data of one tracking report; TrackingManager fills it in and TrackingClient
 * serializes it to JSON.
 */
namespace NewsletterStudio.Infrastucture.Tracking
{
    public class TrackingObject
    {
        /// <summary>
        /// Strings start empty rather than null, so an unset field serializes as an empty string.
        /// UsesBounceHandling is the one string left null until it is assigned.
        /// </summary>
        public TrackingObject()
        {
            HostIp = "";
            HostName = "";
            UserIp = "";
            UserAgent = "";
            UserLangs = "";
            // AppStart is only the default; TrackingManager overwrites it for each report.
            TrackingType = TrackingType.AppStart;
            UmbracoVersion = "";
            NewsletterStudioVersion = "";
            DatabaseType = "";
            EmailCount = "";
            AppMode = "";
            AlwaysTrack = false;

        }
        public string HostIp { get; set; }
        public string HostName { get; set; }
        public string UserIp { get; set; }
        public string UserAgent { get; set; }
        public string UserLangs { get; set; }
        public TrackingType TrackingType { get; set; }
        public string UmbracoVersion { get; set; }
        public string NewsletterStudioVersion { get; set; }
        public string DatabaseType { get; set; }
        /// <summary>
        /// Part of the deduplication key in TrackingManager.SendTracking. Only newsletter-send
        /// reports set it, so for all other reports it stays empty.
        /// </summary>
        public string EmailCount { get; set; }
        public string AppMode { get; set; }
        public string UsesBounceHandling { get; set; }
        /// <summary>
        /// When true, SendTracking posts even if the same key has already been sent.
        /// </summary>
        public bool AlwaysTrack { get; set; }
    }

}
