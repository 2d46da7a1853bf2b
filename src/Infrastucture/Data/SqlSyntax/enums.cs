/*
 * Enumerations for SQL syntax: index kinds, special text column types and SQL Server versions.
 */
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    public enum IndexTypes
    {
        Clustered, NonClustered, UniqueNonClustered
    }

    public enum SpecialDbTypes
    {
        NTEXT, NCHAR
    }

    internal enum SqlServerVersionName
    {
        /// <summary>
        /// Invalid is set to -1, so V7 gets 0 and each later member counts up from it, ending with
        /// Other at 5.
        /// </summary>
        Invalid = -1,
        V7,
        V2000,
        V2005,
        V2008,
        V2012,
        Other
    }
}
