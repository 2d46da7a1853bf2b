namespace NewsletterStudio.Bll.Providers
{
    /// <summary>
    /// The member provider of hosts older than 7.1. This version only reads its name: the unsubscribe
    /// page tells receivers of its lists that they can't be removed by the link.
    /// </summary>
    public class UmbracoLegacySubscriptionProvider
    {
        public string UniqueName
        {
            get { return "UmbracoLegacySubscriptionProvider"; }
        }
    }
}
