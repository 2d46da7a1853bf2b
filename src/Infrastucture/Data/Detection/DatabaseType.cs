/*
 * Database engines to tell apart: MySql, SQL Server and SQL CE, numbered 0 to 2 by default.
 */
namespace NewsletterStudio.Infrastucture.Data.Detection
{
    public enum DatabaseType
    {
        MySql,
        SqlServer,
        SqlCe
    }
}
