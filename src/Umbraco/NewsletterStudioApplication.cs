/*
 * Registers the NewsletterStudio section with Umbraco; its Name constant matches the literal
 * section alias in the tree controllers' attributes.
 */
using umbraco.businesslogic;
using umbraco.interfaces;

namespace NewsletterStudio.Umbraco {
    [Application(NewsletterStudioApplication.Name, "Newsletter Studio", "icon-message", 15)] 
    public class NewsletterStudioApplication : IApplication {
        public const string Name = "NewsletterStudio";
    }
}
