/*
 * Gives the rest of the code one place to reach the newsletterStudio configuration section. The
 * NewsletterStudio property loads the section from NewsletterStudioConfig.Section on first read
 * and keeps it in a static field, which the setter can replace. GetSection reads the section from
 * a given Configuration object, or else from the web configuration at the site root, and falls
 * back to ConfigurationManager if that read throws.
 */
using NewsletterStudio.Bll.Configuration;
using System.Configuration;
using System.Web.Configuration;

namespace NewsletterStudio.Bll
{
    public static class ConfigManager
    {
        /// <summary>
        /// Shared by every caller in the process; it stays null until the first read or until it is
        /// set.
        /// </summary>
        private static NewsletterStudioConfig _config;
        public static NewsletterStudioConfig NewsletterStudio
        {
            get
            {
                if (_config == null)
                {
                    _config = NewsletterStudioConfig.Section;
                }
                return _config;
            }
            set
            {
                _config = value;
            }
        }

        public static System.Configuration.Configuration OpenConfiguration()
        {
            return WebConfigurationManager.OpenWebConfiguration("~/");
        }

        public static NewsletterStudioConfig GetSection(System.Configuration.Configuration config = null)
        {
            object sect;
            if (config != null) sect = config.GetSection("newsletterStudio");
            else
            {
                try
                {
                    sect = WebConfigurationManager.GetSection("newsletterStudio", "~/");
                }
                catch (System.Exception)
                {
                    sect = ConfigurationManager.GetSection("newsletterStudio");
                }

            }
            // A missing section gives null here, while a section of another type would throw an
            // InvalidCastException.
            if (sect != null) return (NewsletterStudioConfig)sect;

            return null;
        }

    }
}
