/*
 * Declares the Umbraco version and string truncation helpers for this layer.
 */
namespace NewsletterStudio.Bll
{
    public interface IUmbracoUtilityFacade
    {
        System.Version GetCurrentUmbracoVersion { get; }

        string TruncateString(string source, int count, string addText);
    }
}
