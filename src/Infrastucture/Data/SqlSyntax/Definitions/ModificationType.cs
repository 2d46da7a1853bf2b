/*
 * Kinds of schema or data change, from creating and renaming objects to inserting, updating and
 * deleting rows.
 */
namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    public enum ModificationType
    {
        Create,
        Alter,
        Drop,
        Rename,
        Insert,
        Update,
        Delete
    }
}
