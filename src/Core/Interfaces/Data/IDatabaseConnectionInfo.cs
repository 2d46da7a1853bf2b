/*
 * Describes a database connection: its connection string, the detected database type, the provider
 * name, and the SQL syntax provider for that type.
 */
using NewsletterStudio.Infrastucture.Data.Detection;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IDatabaseConnectionInfo
    {
        string ConnectionString { get; set; }
        DatabaseType Type { get; }
        string ProviderName { get; }
        ISqlSyntaxProvider SyntaxProvider { get; }
    }
}
