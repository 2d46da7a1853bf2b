/*
 * Describes a SQL Server connection. It uses the System.Data.SqlClient provider name and the
 * SqlServer type. The caller assigns the connection string.
 */
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Infrastucture.Data.Detection
{
    public class SqlDatabaseType : IDatabaseConnectionInfo
    {
        public string ConnectionString { get; set; }
      
        public DatabaseType Type
        {
            get { return DatabaseType.SqlServer; }
        }

        public string ProviderName
        {
            get { return "System.Data.SqlClient"; }
        }

       
        public ISqlSyntaxProvider SyntaxProvider
        {
            // Each read creates a new SqlServerSyntaxProvider instance, so callers should hold on
            // to one if they need it again.
            get { return new SqlServerSyntaxProvider();  }
        }
    }
}
