using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Bll.Providers
{

    /// <summary>
    /// Handles what params you can choose to send to the SubscriptionProvider.
    /// This soulution is to hide which object you get. If we for example pass the isntance of a
    /// Newsletter object we need to make sure we do not introduce breaking changes.
    /// So this is a DTO instead.
    /// </summary>
    public class SendOutParams
    {
        public Newsletter Newsletter { get; set; }
    }
}
