/*
 * Renders table definitions in MySQL syntax. It overrides the base provider's type names, identity
 * keyword and quoting, and moves the primary key into CREATE TABLE.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    /// <summary>
    /// MySQL needs the key of an AUTO_INCREMENT column inside CREATE TABLE, so FormatPrimaryKey
    /// gives "".
    /// </summary>
    public class MySqlSyntaxProvider : SqlSyntaxProviderBase
    {
        /// <summary>
        /// The string type carries a {0} format slot, and booleans are stored as TINYINT(1).
        /// </summary>
        private static readonly IDictionary<DbType, string> Types = new Dictionary<DbType, string>
        {
            { DbType.String, "VARCHAR({0})" },
            { DbType.Int16, "SMALLINT" },
            { DbType.Int32, "INT" },
            { DbType.DateTime, "DATETIME" },
            { DbType.Boolean, "TINYINT(1)" }
        };

        protected override IDictionary<DbType, string> DbTypes
        {
            get { return Types; }
        }

        protected override string IdentitySql
        {
            get { return "AUTO_INCREMENT"; }
        }

        public override string GetQuotedName(string name)
        {
            return "`" + name + "`";
        }

        public override string GetSpecialDbType(SpecialDbTypes dbType)
        {
            // NTEXT becomes LONGTEXT; any other special type is emitted under its enum name.
            return dbType == SpecialDbTypes.NTEXT ? "LONGTEXT" : dbType.ToString();
        }

        public override string Format(TableDefinition table)
        {
            var column = table.Columns.FirstOrDefault(x => x.IsPrimaryKey);
            var sql = base.Format(table);
            if (column != null)
            {
                // Drops the last character of the base text, which must be its closing
                // parenthesis, and closes again after the key clause. PrimaryKeyColumns is split
                // on commas and passed to QuoteList.
                sql = sql.Substring(0, sql.Length - 1) + ", PRIMARY KEY (" + QuoteList(column.PrimaryKeyColumns.Split(',')) + "))";
            }
            // Every table is created with the InnoDB engine, including tables without a key.
            return sql + " ENGINE=InnoDB";
        }

        public override string FormatPrimaryKey(TableDefinition table)
        {
            return "";
        }
    }
}
