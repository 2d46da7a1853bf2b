/*
 * Holds the description of one database column, built from schema query values and exposed as
 * settable properties.
 */
using System;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    public class ColumnInfo
    {
        public ColumnInfo(string tableName, string columnName, int ordinal, string columnDefault, string isNullable, string dataType)
        {
            TableName = tableName;
            ColumnName = columnName;
            Ordinal = ordinal;
            ColumnDefault = columnDefault;
            // Only the exact string "YES" gives true; "yes", "NO" or any other value gives false,
            // and a null isNullable throws.
            IsNullable = isNullable.Equals("YES");
            DataType = dataType;
        }

        /// <summary>
        /// Overload for columns without a default; ColumnDefault becomes null.
        /// </summary>
        public ColumnInfo(string tableName, string columnName, int ordinal, string isNullable, string dataType)
            : this(tableName, columnName, ordinal, null, isNullable, dataType)
        {}

        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public int Ordinal { get; set; }
        public string ColumnDefault { get; set; }
        public bool IsNullable { get; set; }
        public string DataType { get; set; }
    }
}
