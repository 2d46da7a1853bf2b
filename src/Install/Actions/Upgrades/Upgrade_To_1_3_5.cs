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
            if (IsUpgrade && VersionHelper.IsLastInstallLowerThan("1.3.5"))
            {
                AddDatabaseIndexesForEmail();
            }
        }

        public override void Undo()
        {
        }

        public void AddDatabaseIndexesForEmail()
        {
            // Only runs on SQL Server, because LEN and the ALTER syntax are specific to it.
            if (DataLayerUntils.DetectServerType() == ServerType.SqlServer)
            {
                // LEN counts characters, so this deletes only the addresses of more than 100
                // characters, which the narrowed column cannot hold. The delete must come before
                // the ALTER, or narrowing the column fails on longer values.
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("DELETE FROM [ns_TrackingItems] WHERE LEN(Email) > 100");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_TrackingItems ALTER COLUMN Email nvarchar(100) NOT NULL");

                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("DELETE FROM ns_EmailTrackingItems WHERE LEN(Email) > 100");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_EmailTrackingItems ALTER COLUMN Email nvarchar(100) NOT NULL");

                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("DELETE FROM [ns_Subscribers] WHERE LEN(Email) > 100");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_Subscribers ALTER COLUMN Email nvarchar(100) NOT NULL");


                // Creating an index that already exists fails, so running this a second time
                // throws.
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("CREATE NONCLUSTERED INDEX [NCI_TrackingItems_Email] ON [dbo].[ns_TrackingItems] ( [Email] ASC )");
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("CREATE NONCLUSTERED INDEX [NCI_EmailTrackingItems_Email] ON [dbo].[ns_EmailTrackingItems] ( [Email] ASC )");
            }
        }
    }
}
