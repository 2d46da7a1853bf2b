using System.Collections.Generic;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    /// <summary>
    /// A table to create, with its columns, foreign keys and indexes.
    /// </summary>
    public class TableDefinition
    {
        public TableDefinition()
        {
            Columns = new List<ColumnDefinition>();
            ForeignKeys = new List<ForeignKeyDefinition>();
            Indexes = new List<IndexDefinition>();
        }

        public string Name { get; set; }
        public List<ColumnDefinition> Columns { get; set; }
        public List<ForeignKeyDefinition> ForeignKeys { get; set; }
        public List<IndexDefinition> Indexes { get; set; }
    }
}
