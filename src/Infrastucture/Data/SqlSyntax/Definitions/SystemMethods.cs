/*
 * Database-side functions a definition can name, such as generating GUIDs or reading the current
 * time.
 */
namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    public enum SystemMethods
    {
        NewGuid,
        NewSequentialId,
        CurrentDateTime,
        CurrentUTCDateTime
    }
}
