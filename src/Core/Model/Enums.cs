/*
 * Integer status codes for subscribers and newsletters, with alias constants, plus enums that
 * rename those codes or values of other tracking enums. Each alias shares its value with a base
 * constant. Aliases can therefore be swapped freely in comparisons, but they never come back as
 * their own name from a lookup.
 */
using System.Linq;
using System.Collections.Generic;

namespace NewsletterStudio.Core.Model
{
    public static class SubscriberStatus
    {
        public const int Added = 0;
        public const int Active = 1;
        public const int Bounced = 2;
        public const int Unsubscribed = 3;
        /// <summary>
        /// UnConfirmed and FromImport are the same value as Added, 0.
        /// </summary>
        public const int UnConfirmed = Added;
        public const int FromImport = Added;

        /// <summary>
        /// Only the four base names are listed, so aliases map back to their base name; for
        /// example, ToString(0) gives "Added".
        /// </summary>
        public static Dictionary<string, int> AsList()
        {
            var list = new Dictionary<string, int>();
            list.Add("Added", SubscriberStatus.Added);
            list.Add("Active", SubscriberStatus.Active);
            list.Add("Bounced", SubscriberStatus.Bounced);
            list.Add("Unsubscribed", SubscriberStatus.Unsubscribed);
            return list;
        }

        public static string ToString(int subscriberStatus)
        {
            // An int that is not in the list makes First throw InvalidOperationException.
            return SubscriberStatus.AsList().First(x => x.Value == subscriberStatus).Key;
        }
        public static int FromString(string subscriberStatusName)
        {
            if (string.IsNullOrEmpty(subscriberStatusName)) return SubscriberStatus.Added;
            // Names are matched case-sensitively. Null or empty gives Added, and an unknown name
            // throws from First.
            return SubscriberStatus.AsList().First(x => x.Key == subscriberStatusName).Value;
        }
    }

    public static class NewsletterStatus
    {
        public const int Created = 0;
        public const int Initializing = 1;
        public const int InProgress = 2;
        public const int Error = 3;
        public const int Completed = 4;
        public const int Paused = 5;
        /// <summary>
        /// Aliases reuse the six base values 0 to 5; for example, Sent and Complete both equal
        /// Completed, which is 4.
        /// </summary>
        public const int Queued = Created;
        public const int WaitingToSend = Created;
        public const int Sending = InProgress;
        public const int ErrorWhileSending = Error;
        public const int SendingError = Error;
        public const int Sent = Completed;
        public const int Complete = Completed;
        public const int Pausing = Paused;

        public static string GetStringFor(int status)
        {
            // The switch covers only the six base constants, since aliases would duplicate case
            // labels. An unknown code returns an empty string.
            switch (status)
            {
                case (Model.NewsletterStatus.Created):
                    return "created";
                case (Model.NewsletterStatus.Initializing):
                    return "initializing";
                case (Model.NewsletterStatus.InProgress):
                    return "inProgress";
                case (Model.NewsletterStatus.Error):
                    return "error";
                case (Model.NewsletterStatus.Completed):
                    return "completed";
                case (Model.NewsletterStatus.Paused):
                    return "paused";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// The newsletter statuses under the names the send-out uses; Ready is a stopped, unfinished send-out.
    /// </summary>
    public enum NewsletterStatuses
    {
        /// <summary>
        /// Each member equals its NewsletterStatus code, so casting an int Status to this enum
        /// keeps its meaning. Code 0 has no member here.
        /// </summary>
        Initializing = NewsletterStatus.Initializing,
        Sending = NewsletterStatus.InProgress,
        Error = NewsletterStatus.Error,
        Sent = NewsletterStatus.Completed,
        Ready = NewsletterStatus.Paused
    }

    public enum EmailTrackingItemStatus
    {
        /// <summary>
        /// Values come from EmailTrackingStatus, so an int status can be cast between the two
        /// enums.
        /// </summary>
        NotSent = (int)EmailTrackingStatus.Ready,
        Succeeded = (int)EmailTrackingStatus.Sent
    }

    public enum TrackingItemStatus
    {
        Error = (int)EmailTrackingStatus.Error
    }

    /// <summary>
    /// Send results of an e-mail tracking item, and the tracking type counted as a visit.
    /// </summary>
    public enum EmailTrackingItemTypes
    {
        /// <summary>
        /// Members take their values from two different enums, so this declaration alone does not
        /// make them distinct.
        /// </summary>
        Error = (int)EmailTrackingStatus.Error,
        SentSuccessfully = (int)EmailTrackingStatus.Sent,
        WentToWebsite = (int)TrackingType.Open
    }
}
