/*
 * Builds SQL schema statements from table, column, key and index definitions, while the subclass
 * supplies name quoting, type text per DbType, the identity clause and extra key or index words.
 * CREATE TABLE holds only the column clauses; the primary key comes separately from
 * FormatPrimaryKey as an ALTER TABLE, and foreign keys and indexes each become a list of
 * statements that need their tables to exist already.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    /// <summary>
    /// The schema statements shared by all dialects; subclasses give names, types and key syntax.
    /// </summary>
    public abstract class SqlSyntaxProviderBase : ISqlSyntaxProvider
    {
        /// <summary>
        /// Column type per DbType; {0} takes the size of a string column.
        /// </summary>
        protected abstract IDictionary<DbType, string> DbTypes { get; }

        /// <summary>
        /// Appended after the type, nullability and default of a column marked IsIdentity.
        /// </summary>
        protected abstract string IdentitySql { get; }

        public abstract string GetQuotedName(string name);

        public abstract string GetSpecialDbType(SpecialDbTypes dbType);

        public virtual string Format(TableDefinition table)
        {
            return "CREATE TABLE " + GetQuotedName(table.Name) + " (" + string.Join(", ", table.Columns.Select(Format)) + ")";
        }

        public virtual string FormatPrimaryKey(TableDefinition table)
        {
            // Only the first column marked IsPrimaryKey is used; its PrimaryKeyColumns comma list
            // names every key column, e.g. "Id, Name" gives two quoted names.
            var column = table.Columns.FirstOrDefault(x => x.IsPrimaryKey);
            if (column == null)
            {
                // No key column gives an empty string rather than a statement, which a caller must
                // not run.
                return "";
            }
            return "ALTER TABLE " + GetQuotedName(table.Name) + " ADD CONSTRAINT " + GetQuotedName(column.PrimaryKeyName) +
                   " PRIMARY KEY " + GetPrimaryKeyType() + "(" + QuoteList(column.PrimaryKeyColumns.Split(',')) + ")";
        }

        public IEnumerable<string> Format(IEnumerable<ForeignKeyDefinition> foreignKeys)
        {
            return foreignKeys.Select(x => "ALTER TABLE " + GetQuotedName(x.ForeignTable) + " ADD CONSTRAINT " + GetQuotedName(x.Name) +
                                           " FOREIGN KEY (" + QuoteList(x.ForeignColumns) + ") REFERENCES " +
                                           GetQuotedName(x.PrimaryTable) + " (" + QuoteList(x.PrimaryColumns) + ")").ToList();
        }

        public IEnumerable<string> Format(IEnumerable<IndexDefinition> indexes)
        {
            // GetIndexType's words carry their own trailing space, so an empty result gives plain
            // "CREATE INDEX"; every column that is not Descending gets ASC.
            return indexes.Select(x => "CREATE " + GetIndexType(x) + "INDEX " + GetQuotedName(x.Name) + " ON " + GetQuotedName(x.TableName) + " (" +
                                       string.Join(", ", x.Columns.Select(c => GetQuotedName(c.Name) + (c.Direction == Direction.Descending ? " DESC" : " ASC"))) + ")").ToList();
        }

        protected string Format(ColumnDefinition column)
        {
            // A size of 0 or less fills {0} with 255, so type text such as "NVARCHAR({0})" becomes
            // NVARCHAR(255).
            var sql = GetQuotedName(column.Name) + " " +
                      (column.HasSpecialDbType ? GetSpecialDbType(column.DbType) : string.Format(DbTypes[column.Type], column.Size > 0 ? column.Size : 255)) +
                      (column.IsNullable ? " NULL" : " NOT NULL");
            if (column.DefaultValue != null)
            {
                // A bool default becomes 1 or 0; any other value is quoted with its single quotes
                // doubled, so 5 gives '5' and O'Brien gives 'O''Brien'.
                sql += " DEFAULT " + (column.DefaultValue is bool ? ((bool)column.DefaultValue ? "1" : "0") : "'" + column.DefaultValue.ToString().Replace("'", "''") + "'");
            }
            return column.IsIdentity ? sql + " " + IdentitySql : sql;
        }

        /// <summary>
        /// Words before INDEX, e.g. "UNIQUE ".
        /// </summary>
        protected virtual string GetIndexType(IndexDefinition index)
        {
            return index.IsUnique || index.IndexType == IndexTypes.UniqueNonClustered ? "UNIQUE " : "";
        }

        /// <summary>
        /// Words between PRIMARY KEY and the columns, e.g. "CLUSTERED ".
        /// </summary>
        protected virtual string GetPrimaryKeyType()
        {
            return "";
        }

        protected string QuoteList(IEnumerable<string> names)
        {
            // Names are trimmed before quoting, which drops the spaces left by splitting "Id,
            // Name" on commas.
            return string.Join(", ", names.Select(x => GetQuotedName(x.Trim())));
        }
    }
}
