/*
 * Describes a SQL CE connection. It has a fixed type, a provider invariant name and a syntax
 * provider. The caller sets the connection string.
 */
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Infrastucture.Data.Detection
{
    public class SqlCeDatabaseType : IDatabaseConnectionInfo
    {
        public string ConnectionString { get; set; }

        public DatabaseType Type
        {
            get { return DatabaseType.SqlCe; }
        }

        public string ProviderName
        {
            get { return "System.Data.SqlServerCe.4.0"; }
        }

       
        public ISqlSyntaxProvider SyntaxProvider
        {
            // Each read of this property creates a new SqlCeSyntaxProvider, so callers do not
            // share one instance.
            get { return new SqlCeSyntaxProvider(); }
        }
    }
}
