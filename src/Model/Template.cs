/*
 * Exposes the core skin model here under the name Template, unchanged.
 */
namespace NewsletterStudio.Model
{
    public class Template : NewsletterStudio.Core.Model.Skin
    {
    }
}
