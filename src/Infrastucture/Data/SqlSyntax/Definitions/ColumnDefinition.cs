using System.Data;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    /// <summary>
    /// One column; when HasSpecialDbType is set, DbType gives the type instead of Type.
    /// </summary>
    public class ColumnDefinition
    {
        public string Name { get; set; }
        public DbType Type { get; set; }
        public SpecialDbTypes DbType { get; set; }
        public bool HasSpecialDbType { get; set; }
        /// <summary>
        /// Length of a string column; 0 gives 255.
        /// </summary>
        public int Size { get; set; }
        public bool IsNullable { get; set; }
        public object DefaultValue { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsPrimaryKey { get; set; }
        /// <summary>
        /// Comma-separated names of the key columns.
        /// </summary>
        public string PrimaryKeyColumns { get; set; }
        public string PrimaryKeyName { get; set; }
        public bool IsIndexed { get; set; }
        public bool IsForeignKey { get; set; }
    }
}
