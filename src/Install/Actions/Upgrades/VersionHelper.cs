using System;
using NewsletterStudio.Bll;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class VersionHelper
    {
        /// <summary>
        /// Compares the running version with the given one part by part, so "2.1.6" ranks below
        /// "2.1.10" and "1.10.0" below "2.1.6".
        /// </summary>
        public static bool IsCurrentInstallHigherThan(string version)
        {
            var compareVersion = new Version(version);
            var currentVersion = new Version(Helper.GetNewsletterStudioVersionAsString());

            return currentVersion > compareVersion;
        }

        /// <summary>
        /// Compares the version recorded by the last install, the one being upgraded from, with the
        /// given one. A config that records none (laid out anew, e.g. after an uninstall) counts as
        /// older than every version.
        /// </summary>
        public static bool IsLastInstallLowerThan(string version)
        {
            var lastInstalledVersion = ConfigManager.NewsletterStudio.LastInstalledVersion;

            return string.IsNullOrEmpty(lastInstalledVersion) || new Version(lastInstalledVersion) < new Version(version);
        }
    }
}
