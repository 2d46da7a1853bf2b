/*
 * Ascending or descending sort order used by the SQL syntax definitions.
 */
namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    public enum Direction
    {
        Ascending,
        Descending
    }
}
