/*
 * Kinds of key or index constraint a table definition can declare: primary key, unique or
 * non-unique.
 */
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    public enum ConstraintType
    {
        PrimaryKey,
        Unique,
        NonUnique
    }
}
