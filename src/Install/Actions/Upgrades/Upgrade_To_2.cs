/*
 * Upgrade step that adds a CustomData column to ns_EmailTrackingItems, typed with the database
 * provider's NTEXT equivalent, when an existing install older than 2.0.0 is upgraded.
 */
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Data.PetaPoco;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;
namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class Upgrade_To_2 : InstallActionBase
    {
        public override void Do()
        {
            // Fresh installs, and installs already at 2.0.0 or later, skip the change.
            if (IsUpgrade && VersionHelper.IsLastInstallLowerThan("2.0.0"))
            {
                Database db = DatabaseFactory.GetNewDatabaseInstance();
                // The syntax provider of the detected connection supplies the type name for NTEXT,
                // so the statement suits that database.
                ISqlSyntaxProvider syntax = DatabaseFactory.GetConnectionType().SyntaxProvider;

                db.Execute("ALTER TABLE ns_EmailTrackingItems ADD CustomData " + syntax.GetSpecialDbType(SpecialDbTypes.NTEXT));
            }
        }

        /// <summary>
        /// Undo does nothing, so the column stays if the installation is rolled back.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
