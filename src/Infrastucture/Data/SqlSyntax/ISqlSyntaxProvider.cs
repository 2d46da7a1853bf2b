using System.Collections.Generic;
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    /// <summary>
    /// Writes names, types and schema statements in one database's dialect.
    /// </summary>
    public interface ISqlSyntaxProvider
    {
        string GetQuotedName(string name);

        string GetSpecialDbType(SpecialDbTypes dbType);

        /// <summary>
        /// The CREATE TABLE statement.
        /// </summary>
        string Format(TableDefinition table);

        /// <summary>
        /// The statement that adds the primary key, or "" when CREATE TABLE already holds it.
        /// </summary>
        string FormatPrimaryKey(TableDefinition table);

        IEnumerable<string> Format(IEnumerable<ForeignKeyDefinition> foreignKeys);

        IEnumerable<string> Format(IEnumerable<IndexDefinition> indexes);
    }
}
