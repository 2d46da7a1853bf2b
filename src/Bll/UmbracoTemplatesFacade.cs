/*
 * Reads Umbraco templates as alias-to-content pairs, optionally narrowed to the aliases listed in
 * configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using umbraco.cms.businesslogic.template;

namespace NewsletterStudio.Bll
{
    public class UmbracoTemplatesFacade
    {
        public static Dictionary<string, string> GetAll()
        {
            var templates = Template.GetAllAsList();
            var retVal = new Dictionary<string, string>();
            foreach(var template in templates)
            {
                // Add throws an ArgumentException if two templates share an alias.
                retVal.Add(template.Alias, template.Text);
            }

            return retVal;
        }

        public static Dictionary<string, string> GetAllowed()
        {
            // AllowedTemplatesForRenderUrl is a comma-separated alias list. Empty entries are
            // dropped, but spaces are kept and matching is case-sensitive, so "a, b" allows a and
            // " b".
            string[] allowedIds = ConfigManager.NewsletterStudio.AllowedTemplatesForRenderUrl.Split(new string[] { ","}, System.StringSplitOptions.RemoveEmptyEntries);
            var retVal = new Dictionary<string, string>();
            foreach (var template in GetAll())
            {
                if(allowedIds.Contains(template.Key))
                {
                    retVal.Add(template.Key, template.Value);
                }
            }
            return retVal;
        }
    }
}
