using NewsletterStudio.Model;
using umbraco;
using umbraco.DataLayer;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class Upgrade_To_1_3_5 : InstallActionBase
    {
        public override void Do()
        {
            // Because the test is "higher than" 1.3.5, this runs for installs above 1.3.5, not at
            // 1.3.5 itself.
            if (IsUpgrade && VersionHelper.IsCurrentInstallHigherThan("1.3.5"))
            {
                AddDatabaseIndexesForEmail();
            }
        }

        public override void Undo()
        {
        }

        public void AddDatabaseIndexesForEmail()
        {
            // Only runs on SQL Server, because DATALENGTH and the ALTER syntax are specific to it.
            if (DataLayerUntils.DetectServerType() == ServerType.SqlServer)
            {
                // DATALENGTH counts bytes, and nvarchar uses 2 bytes per character, so this
                // deletes addresses of 50 or more characters, not 100. The delete must come before
                // the ALTER, or narrowing the column fails on longer values.
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("DELETE FROM [ns_TrackingItems] WHERE DATALENGTH(Email) > 99");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_TrackingItems ALTER COLUMN Email nvarchar(100) NOT NULL");

                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("DELETE FROM ns_EmailTrackingItems WHERE DATALENGTH(Email) > 99");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_EmailTrackingItems ALTER COLUMN Email nvarchar(100) NOT NULL");

                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("DELETE FROM [ns_Subscribers] WHERE DATALENGTH(Email) > 99");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_Subscribers ALTER COLUMN Email nvarchar(100) NOT NULL");


                // Creating an index that already exists fails, so running this a second time
                // throws.
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("CREATE NONCLUSTERED INDEX [NCI_TrackingItems_Email] ON [dbo].[ns_TrackingItems] ( [Email] ASC )");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("CREATE NONCLUSTERED INDEX [NCI_EmailTrackingItems_Email] ON [dbo].[ns_EmailTrackingItems] ( [Email] ASC )");
            }
        }
    }
}
