using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;

namespace NewsletterStudio.Infrastucture.Data.Schema
{
    /// <summary>
    /// Used to initialize new tables and their data
    /// </summary>
    interface ITableInstallDefinition
    {        
        /// <summary>
        /// Each implementation describes one table to set up at install.
        /// </summary>
        TableDefinition GetDefinition();
    }
}
