/*
 * Holds one subscriber export row. Every field, including ErrorCount, is a preformatted string,
 * and there are no JSON key attributes.
 */
namespace NewsletterStudio.Core.ViewModels
{
    public class SubscriberExportViewModel
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public string Added { get; set; }

        public string Status { get; set; }

        public string ErrorCount { get; set; }
    }
}
