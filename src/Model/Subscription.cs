/*
 * Exposes the core mailing list model here under the name Subscription.
 */
namespace NewsletterStudio.Model
{
    public class Subscription : Core.Model.MailingList
    {
    }
}
