/*
 * Detects the database connection type once and caches it in a static field for the life of the
 * process.
 */
using System.Configuration;
using NewsletterStudio.Core.Interfaces.Data;

namespace NewsletterStudio.Infrastucture.Data.Detection
{
    public class DatabaseDetector
    {
        private static IDatabaseConnectionInfo _currentType;

        public static IDatabaseConnectionInfo  DetectServerType()
        {
            // The cache is only filled when it is empty. If a detector returns null, detection
            // runs again on the next call.
            if (_currentType == null)
            {
                //If there is no connectionstrings detaults to appsettings.
              if (ConfigurationManager.ConnectionStrings["umbracoDbDSN"] != null)
              {
                // A connection string entry named umbracoDbDSN decides the path and takes
                // precedence over appSettings.
                _currentType = new DefaultConnectionStringsDatabaseDetector().DetectServerType();
              }

              //Otherwise check for legacy connection strings configured via appSettings
              else
              {
                _currentType = new LegacyAppSettingsDatabaseDetector().DetectServerType();
              }
            }

            return _currentType;
        }
    }
}
