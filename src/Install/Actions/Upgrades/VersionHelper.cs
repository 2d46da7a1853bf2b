using System;
using NewsletterStudio.Bll;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class VersionHelper
    {
        /// <summary>
        /// Removes the dots and compares the results as integers: "1.3.5" becomes 135 and "2.1.6"
        /// becomes 216. Versions with parts of different digit counts compare wrongly: "1.10.0"
        /// becomes 1100 and ranks above 216.
        /// </summary>
        public static bool IsCurrentInstallHigherThan(string version)
        {
            var compareVersion = Convert.ToInt32(version.Replace(".", ""));
            var currentVersion = Convert.ToInt32(Helper.GetNewsletterStudioVersionAsString().Replace(".", ""));

            return currentVersion > compareVersion;
        }
    }
}
