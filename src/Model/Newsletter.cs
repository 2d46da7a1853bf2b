/*
 * Exposes the core newsletter model under this namespace, unchanged.
 */
namespace NewsletterStudio.Model
{
    public class Newsletter : NewsletterStudio.Core.Model.Newsletter
    {
    }
}
