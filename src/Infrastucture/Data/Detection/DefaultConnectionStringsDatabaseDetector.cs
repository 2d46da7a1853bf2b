/*
 * Picks the connection info whose provider name matches the provider of the umbracoDbDSN
 * connection string, and copies that string's text onto it. MySQL, SQL CE and SQL Server
 * candidates are checked in that order, and the first exact match wins. If nothing matches, it
 * logs an error and returns a SQL Server type that carries the same connection string.
 */
using NewsletterStudio.Core.Interfaces.Data;
using System.Collections.Generic;
using System.Configuration;
using umbraco.BusinessLogic;

namespace NewsletterStudio.Infrastucture.Data.Detection
{
    public class DefaultConnectionStringsDatabaseDetector
    {
        public IDatabaseConnectionInfo DetectServerType()
        {
            var connStr = ConfigurationManager.ConnectionStrings["umbracoDbDSN"];
            var coll = new List<IDatabaseConnectionInfo>();

            coll.Add(new MySqlDatabaseType());
#pragma warning disable 612,618
            coll.Add(new SqlCeDatabaseType());
#pragma warning restore 612,618
            coll.Add(new SqlDatabaseType());

            foreach (var t in coll)
            {
                // This is plain string equality, so a provider name that differs only in letter
                // case does not match and falls through to the logged default.
                if (t.ProviderName == connStr.ProviderName)
                {
                    t.ConnectionString = connStr.ConnectionString;
                    return t;
                }
            }

            Log.Add(umbraco.BusinessLogic.LogTypes.Error, 0,
                    "NewsletterStudio: The DefaultConnectionStringsDatabaseDetector could not find the current database type. It returned a default SqlDatabaseType (works with SqlServer). If you are having problems related to data - this is probablt why.");     
            return new SqlDatabaseType { ConnectionString = connStr.ConnectionString };

        }
    }
}
