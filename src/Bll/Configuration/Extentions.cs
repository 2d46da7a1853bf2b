/*
 * Copies the configured SMTP servers into view models, one per entry, leaving out the entry name.
 */
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core.ViewModels;

namespace NewsletterStudio.Bll.Configuration.Extentions
{
    public static class ConfigurationExtentions
    {
        public static List<SmtpSettingsViewModel> ToViewModels(this ConfigurationSmtpServerCollection servers)
        {
            // Cast makes the enumeration typed for Select. An empty collection gives an empty
            // list.
            return servers.Cast<ConfigurationSmtpServerElement>().Select(x => new SmtpSettingsViewModel
            {
                Host = x.Host,
                Port = x.Port,
                Username = x.Username,
                Password = x.Password,
                EnableSsl = x.EnableSsl
            }).ToList();
        }
    }
}
