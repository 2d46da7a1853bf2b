using System;
using System.Data.Common;
using System.Linq;
using NewsletterStudio.Core.Interfaces.Data;
using umbraco;
using umbraco.DataLayer;

namespace NewsletterStudio.Infrastucture.Data.Detection
{
    /// <summary>
    /// Legacy detector from version 6 that reads the connection string from the old settings.
    /// </summary>
    public class LegacyAppSettingsDatabaseDetector
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// Reads the connection string from the settings when none is set, then picks a type from
        /// its datalayer key.
        /// </summary>
        public IDatabaseConnectionInfo DetectServerType()
        {
            var builder = new DbConnectionStringBuilder();
            
            try
            {
                if (string.IsNullOrEmpty(ConnectionString))
                {
                    ConnectionString = GlobalSettings.DbDSN;

                }

                builder.ConnectionString = ConnectionString;
                
            }catch 
            {
                return new SqlDatabaseType { ConnectionString = builder.ConnectionString };
            }
            
            // The datalayer value is compared in lower case, so the configured casing does not
            // matter.
            if (builder.ContainsKey("datalayer") && builder["datalayer"].ToString().ToLower() == "mysql")
            {
                // Cuts the builder's rebuilt text at its first "datalayer", found without regard to
                // case, so the driver gets only its own settings.
                return new MySqlDatabaseType() { ConnectionString = builder.ConnectionString.Substring(0, builder.ConnectionString.IndexOf("datalayer", StringComparison.InvariantCultureIgnoreCase)) };
            }
#pragma warning disable 612,618
            if(builder.ContainsKey("datalayer") && builder["datalayer"].ToString().ToLower() == "SQLCE4Umbraco.SqlCEHelper,SQLCE4Umbraco".ToLower())
            {
                // Removes the datalayer part only when it matches this exact text and casing and
                // ends with the semicolon; any other form stays in the string.
                return new SqlCeDatabaseType() { ConnectionString = builder.ConnectionString.Replace("datalayer=SQLCE4Umbraco.SqlCEHelper,SQLCE4Umbraco;", "") };
            }
#pragma warning restore 612,618

            return new SqlDatabaseType() { ConnectionString = builder.ConnectionString };
        }
    }
}
