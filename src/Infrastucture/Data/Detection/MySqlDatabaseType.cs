/*
 * Describes a MySQL connection with a fixed type and provider name and a settable connection
 * string. Each read of SyntaxProvider builds a new MySqlSyntaxProvider.
 */
using System;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Infrastucture.Data.Detection
{
    public class MySqlDatabaseType : IDatabaseConnectionInfo
    {
        public DatabaseType Type { get { return DatabaseType.MySql; } }
        public string ConnectionString { get; set; }
        public string ProviderName { get { return "MySql.Data.MySqlClient"; } }
        public ISqlSyntaxProvider SyntaxProvider { get { return new MySqlSyntaxProvider(); } }
    }
}
