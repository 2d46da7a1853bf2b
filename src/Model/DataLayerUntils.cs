/*
 * Reads Umbraco's configured connection string. It uses the string's datalayer key to decide
 * between MySQL and SQL Server, and it can return the string with that key removed.
 */
using System;
using System.Data.Common;

namespace NewsletterStudio.Model
{    
    internal static class DataLayerUntils
    {        
        /// <summary>
        /// Filled by DetectServerType on first use and reused afterwards. ConnectionString ignores
        /// it and reads the setting again on every call.
        /// </summary>
        static string connectionString = "";       

        public static ServerType DetectServerType()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();

            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    connectionString = umbraco.GlobalSettings.DbDSN;                
                builder.ConnectionString = connectionString;
            }
            catch
            {
                // If the connection string cannot be parsed, the method falls back to SQL Server
                // instead of failing.
                return ServerType.SqlServer;
            }

            // Only a datalayer value equal to mysql, in any letter case, selects MySQL. For
            // example, datalayer=MySQL gives MySql, and a missing key gives SqlServer.
            if(builder.ContainsKey("datalayer") && builder["datalayer"].ToString().ToLower() == "mysql")
            {
                return ServerType.MySql;
            }
            else
            {
                return ServerType.SqlServer;  
            }
        }

        public static string ConnectionString()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();

            try
            {                
                builder.ConnectionString = umbraco.GlobalSettings.DbDSN;                
            }
            catch
            {
                // Unlike DetectServerType, a string that cannot be parsed raises an error here
                // instead of falling back.
                throw new ArgumentException("Invalid connection string");
            }

            if (builder.ContainsKey("datalayer"))
            {
                // Drops the key that DetectServerType reads, so the returned string holds only the
                // remaining keys.
                builder.Remove("datalayer");
            }

            return builder.ConnectionString;   
        }
    }
}
