/*
 * Database servers MySql and SQL Server, numbered 0 and 1; unlike DatabaseType it has no SQL CE
 * member.
 */
namespace NewsletterStudio.Model
{
    public enum ServerType
    {
        MySql,
        SqlServer,
    }
}
