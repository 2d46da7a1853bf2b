/*
 * Builds PetaPoco Database objects for whichever server the connection info points at. The server
 * type is detected once by DatabaseDetector and kept for all threads, while the Database is kept
 * per thread in a ThreadStatic field. SQL CE and MySQL drivers are loaded by reflection from their
 * assembly names, so those assemblies are needed only when that server type is used. A missing
 * driver turns into an exception with a readable message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.Detection;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Infrastucture.Data
{
    public static class DatabaseFactory
    {
        /// <summary>
        /// With ThreadStatic, a Database stored here is seen only by the thread that stored it. A
        /// field initializer would run only once, so the field is left to start null on each
        /// thread.
        /// </summary>
        [ThreadStatic]
        private static Database _dbInstance;
        private static IDatabaseConnectionInfo _dbConnectionInfoType;

        public static IDatabaseConnectionInfo GetConnectionType()
        {
            if (_dbConnectionInfoType == null)
            {
                _dbConnectionInfoType = DatabaseDetector.DetectServerType();
            }

            return _dbConnectionInfoType;
        }

        public static Database GetNewDatabaseInstance()
        {
            if (_dbInstance == null)
            {
                var dbInfo = GetConnectionType();
                if (dbInfo.Type == DatabaseType.SqlCe)
                {
                    try
                    {
                        // Asks SqlCeContextGuardian.Open for a connection and returns a new
                        // Database on every call without storing it. Type.GetType returns null
                        // when the assembly is missing, so the chained calls fail and land in the
                        // catch below.
                        return new Database((DbConnection) Type.GetType("SQLCE4Umbraco.SqlCeContextGuardian, SQLCE4Umbraco").GetMethod("Open").Invoke(null, new object[] {dbInfo.ConnectionString}));                            
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Your connectionstring points to a SQLCE-database but we could not connect to the db. Please check that the dlls \"SQLCE4Umbraco.dll\" and \"System.Data.SqlServerCe.dll\" are installed. If they are there is probably something wrong with your connectionstring. Inner ex: " + ex.Message);
                    }                   
                }
                else if (dbInfo.Type == DatabaseType.MySql)
                {
                    DbConnection connection;

                    try
                    {
                        var type = Type.GetType("MySql.Data.MySqlClient.MySqlConnection, MySql.Data");
                        connection = (DbConnection)Activator.CreateInstance(type);
                        var dll = Assembly.GetAssembly(type);
                        if (dll.GetName().Version.IsEqualOrHigherThan(new System.Version(6, 5, 4, 0)) == false)
                        {
                            throw new VersionNotFoundException(string.Format("The version of MySql.Data.dll is older than 6.5.4.0. Newsletter Studio needs at least this version to run, you are running version {0}. Please upgrade the MySql Connector.", dll.GetName().Version.AsDisplayText(4)));
                        }

                        connection.ConnectionString = dbInfo.ConnectionString;
                        connection.Open();
                        _dbInstance = new Database(connection);
                    }
                    catch (VersionNotFoundException ex)
                    {
                        // This catch comes before the general one, so the version message reaches
                        // the caller instead of being replaced by the generic driver text.
                        throw new VersionNotFoundException(ex.Message);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Your connectionstring points to a MySQL database but your drivers are not up to date. Please you at least version 6.5.4.0 of the MySql Connector");
                    }
                    
                }
                else
                {
                    _dbInstance = new Database(dbInfo.ConnectionString, dbInfo.ProviderName);
                }
            }

            return _dbInstance;
        }
    }
}
