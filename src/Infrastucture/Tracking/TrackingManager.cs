/*
 * Reports installs, upgrades, application starts and newsletter sends to a remote tracking URL.
 * Each public method builds a TrackingObject from the current request, server and configuration,
 * sets its TrackingType and passes it to SendTracking. SendTracking posts it through
 * TrackingClient at most once per key for the lifetime of the application. All of this reads
 * HttpContext.Current, so the methods are meant to run during a request. Every public method
 * except TrackInstallation swallows its own exceptions, and the small helpers fall back to empty
 * strings when a value can't be read.
 */
using System;
using System.Linq;
using System.Web;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Extensions;
using System.Net;
using System.Reflection;
using NewsletterStudio.Infrastucture.Data.Detection;
using NewsletterStudio.Web.Licensing;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture.Tracking
{
    /// <summary>
    /// Keeps track of Newsletter Studio installs, upgrades, app start and newsletter(s) sending
    /// </summary>
    public class TrackingManager
    {
        private string TrackUrl = "http://tracking.example/Tracking20.aspx";
        /// <summary>
        /// Prefix of the application-state keys that record which reports have already been sent.
        /// </summary>
        private string AppVarName = "NewsletterStudioTracking";

        /// <summary>
        /// Tracks installation
        /// </summary>
        public void TrackInstallation()
        {
            var trackingObject = GetDefaultTrackingObject();
            trackingObject.TrackingType = TrackingType.Install;

            // Unlike the other Track methods, this one has no try/catch, so a failure while
            // gathering data, such as a missing HttpContext, reaches the caller.
            SendTracking(trackingObject);
            
        }

        /// <summary>
        /// Track upgrade
        /// </summary>
        public void TrackUpgrade()
        {
            try
            {
                var trackingObject = GetDefaultTrackingObject();
                trackingObject.TrackingType = TrackingType.Upgrade;

                SendTracking(trackingObject);
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Track application start
        /// </summary>
        public void TrackApplicationStart()
        {
            try
            {
                var trackingObject = GetDefaultTrackingObject();
                trackingObject.TrackingType = TrackingType.AppStart;

                SendTracking(trackingObject);
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Track newsletter sending
        /// </summary>
        public void TrackNewsletterSending(int emailCount)
        {
            try
            {
                var trackingObject = GetDefaultTrackingObject();
                trackingObject.TrackingType = TrackingType.NewsletterSending;
                // The count becomes part of the deduplication key in SendTracking, so sends with
                // different counts are each reported.
                trackingObject.EmailCount = emailCount.ToString();

                SendTracking(trackingObject);
            }
            catch (Exception)
            {
                // Ignore
            }
        }


        private void SendTracking(TrackingObject trackingObject)
        {
            // Send tracking if it isn't sent already in this application
            var httpContext = HttpContext.Current;
            // Example: TrackNewsletterSending(250) gives the key
            // NewsletterStudioTracking_NewsletterSending_250; an app-start report, whose
            // EmailCount stays empty, gives NewsletterStudioTracking_AppStart_.
            var key = string.Format("{0}_{1}_{2}", AppVarName, trackingObject.TrackingType.ToString(), trackingObject.EmailCount);

            // Sends when AlwaysTrack is set or when the key is missing or empty. Application state
            // lasts until the application restarts, so a second identical report in the same run
            // is dropped.
            if (trackingObject.AlwaysTrack || httpContext.Application[key] == null || httpContext.Application[key].ToString() == "")
            {
                var client = new TrackingClient(TrackUrl, trackingObject);
                client.Send();
                // The key is marked as soon as the background post starts, whether or not the post
                // later succeeds.
                httpContext.Application[key] = "done";
            }
        }

        /// <summary>
        /// Collects the host and user details from the current request, plus the version, license
        /// mode, database type and bounce setting. A request is required, because UserAgent is read
        /// without a null check.
        /// </summary>
        private TrackingObject GetDefaultTrackingObject()
        {
            var httpContext = HttpContext.Current;
            return new TrackingObject
            {
                HostIp = GetServerIPAddress(),
                HostName = GetDomain(),
                UserIp = GetUserIPAdress(),
                UserAgent = httpContext.Request.UserAgent,
                UserLangs = GetUserLanguages(),
                UmbracoVersion = new UmbracoUtilityFacade().GetCurrentUmbracoVersion.AsDisplayText(3),
                NewsletterStudioVersion = Assembly.GetExecutingAssembly().GetName().Version.AsDisplayText(4),
                AppMode = LicenseManager.Current.IsTrial() ? "Trial" : "Full",
                DatabaseType = DatabaseDetector.DetectServerType().Type.ToString(),
                UsesBounceHandling = UsesBounceHandling(),
            };
        }

        private string UsesBounceHandling()
        {
            try
            {
                // bool.ToString gives "True" or "False", so the fallback "false" differs in case
                // from a value read from configuration.
                return ConfigManager.NewsletterStudio.BounceManagement.Enabled.ToString();
            }
            catch (Exception)
            {
                return "false";
            }
        }

        private static string GetUserLanguages()
        {
            try
            {
                var langs = "";
                if (HttpContext.Current.Request.UserLanguages != null)
                {
                    // Joins every language with a trailing separator: ["en-US", "da"] becomes
                    // "en-US|da|".
                    langs =
                        HttpContext.Current.Request.UserLanguages.Aggregate(langs,
                                                                            (current, item) => current + (item + "|"));
                }
                return langs;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string GetDomain()
        {
            try
            {
                return HttpContext.Current.Request.Url.Host;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string GetUserIPAdress()
        {
            try
            {
                if (HttpContext.Current.Request.UserHostAddress != null)
                {
                    // Colons are dropped, so the IPv6 loopback "::1" is reported as "1".
                    return HttpContext.Current.Request.UserHostAddress.Replace(":", "");
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string GetServerIPAddress()
        {
            try
            {
                // Resolves the host name of the request URL and reports the first address; a
                // failed lookup or an empty result ends in the catch and gives an empty string.
                var addrs = Dns.GetHostAddresses(HttpContext.Current.Request.Url.Host);
                return addrs[0].ToString().Replace(":", "");
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
