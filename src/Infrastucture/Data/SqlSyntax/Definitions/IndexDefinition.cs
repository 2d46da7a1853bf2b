/*
 * Holds one index for the syntax providers. Columns starts empty, and SqlServerSyntaxProvider
 * reads IndexType to choose CLUSTERED or NONCLUSTERED.
 */
using System.Collections.Generic;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    /// <summary>
    /// An index on TableName over Columns.
    /// </summary>
    public class IndexDefinition
    {
        public IndexDefinition()
        {
            Columns = new List<IndexColumnDefinition>();
        }

        public string Name { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public IndexTypes IndexType { get; set; }
        public bool IsClustered { get; set; }
        public bool IsUnique { get; set; }
        public List<IndexColumnDefinition> Columns { get; set; }
    }
}
