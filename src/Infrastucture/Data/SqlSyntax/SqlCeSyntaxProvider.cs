namespace NewsletterStudio.Infrastucture.Data.SqlSyntax
{
    /// <summary>
    /// SQL Server Compact: as SQL Server, but it has no clustered keys.
    /// </summary>
    public class SqlCeSyntaxProvider : SqlServerSyntaxProvider
    {
        protected override string GetPrimaryKeyType()
        {
            return "";
        }
    }
}
