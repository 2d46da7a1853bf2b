/*
 * Lists the subscriber import formats, building a new dictionary on every read. It maps each
 * import type code used by ImportSubscribersFileService to a localization key for the format's
 * label.
 */
#region using

using System.Collections.Generic;

#endregion

namespace NewsletterStudio.Infrastucture.Services
{
    public class ImportSubscribersTypes
    {
        public Dictionary<int, string> All
        {
            get
            {
                // These keys must stay in step with the switch cases in ImportFileFromPath.
                return new Dictionary<int, string>()
                           {
                               {0, "ns_importSeperetedComma"},
                               {1, "ns_importSeperetedSemiColon"},
                               {2, "ns_importOnePerRow"},
                               {3, "ns_importOnePerRowWithNameSemiColon"},
                               {4, "ns_importCommaSeperetedComma" },
                               {5, "ns_importOutlook"}
                           };
            }

        }
    }
}
