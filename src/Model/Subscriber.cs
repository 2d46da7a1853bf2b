/*
 * Exposes the core subscriber model under this namespace, unchanged.
 */
namespace NewsletterStudio.Model
{
    public class Subscriber : Core.Model.Subscriber
    {
    }
}
