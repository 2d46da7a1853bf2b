/*
 * Base for the data repositories: the constructor reads the configured connection type and builds
 * from it both the _db adaptor and the Syntaxt provider that subclasses use to quote column names.
 */
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Infrastucture.Data
{
    public abstract class PPRepositoryBase
    {
        protected IDatabase _db;

        protected ISqlSyntaxProvider Syntaxt { get; set; }

        public PPRepositoryBase()
        {
            var dbConnectionInfo = DatabaseFactory.GetConnectionType();
            Syntaxt = dbConnectionInfo.SyntaxProvider;
            _db = new PPDatabaseAdaptor(dbConnectionInfo);
        }
    }
}
