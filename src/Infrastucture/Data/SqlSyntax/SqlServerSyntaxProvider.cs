/*
 * Renders table definitions in SQL Server syntax, supplying type names, IDENTITY(1,1), bracket
 * quoting and the clustered keywords for indexes and primary keys.
 */
using System.Collections.Generic;
using System.Data;
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    /// <summary>
    /// SQL Server: bracketed names, IDENTITY(1,1) and a clustered primary key added after the table.
    /// </summary>
    public class SqlServerSyntaxProvider : SqlSyntaxProviderBase
    {
        /// <summary>
        /// Strings map to NVARCHAR with a {0} format slot, and booleans map to BIT.
        /// </summary>
        private static readonly IDictionary<DbType, string> Types = new Dictionary<DbType, string>
        {
            { DbType.String, "NVARCHAR({0})" },
            { DbType.Int16, "SMALLINT" },
            { DbType.Int32, "INT" },
            { DbType.DateTime, "DATETIME" },
            { DbType.Boolean, "BIT" }
        };

        protected override IDictionary<DbType, string> DbTypes
        {
            get { return Types; }
        }

        protected override string IdentitySql
        {
            get { return "IDENTITY(1,1)"; }
        }

        public override string GetQuotedName(string name)
        {
            return "[" + name + "]";
        }

        public override string GetSpecialDbType(SpecialDbTypes dbType)
        {
            // Special types are emitted under their enum names unchanged.
            return dbType.ToString();
        }

        protected override string GetIndexType(IndexDefinition index)
        {
            // Appends a keyword to the base prefix: a clustered index gets "CLUSTERED " and every
            // other IndexType gets "NONCLUSTERED ". The trailing space separates the next keyword.
            return base.GetIndexType(index) + (index.IndexType == IndexTypes.Clustered ? "CLUSTERED " : "NONCLUSTERED ");
        }

        protected override string GetPrimaryKeyType()
        {
            // Primary keys are always clustered here.
            return "CLUSTERED ";
        }
    }
}
