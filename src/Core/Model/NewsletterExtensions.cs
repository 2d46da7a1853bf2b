/*
 * Builds an identifier from a newsletter's Id; for example, Id 42 gives "newsletter42".
 */
namespace NewsletterStudio.Core.Model
{
    public static class NewsletterExtensions
    {
        public static string GetUniqueID(this Newsletter newsletter)
        {
            return string.Format("newsletter{0}", newsletter.Id);
        }
    }
}
