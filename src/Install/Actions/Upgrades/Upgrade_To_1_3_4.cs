/*
 * When upgrading from a version before 1.3.4, makes the NewsletterId and Email columns of
 * ns_TrackingItems non-nullable. Both statements share one try, so if the first fails the second
 * is skipped and the error is only logged.
 */
using System;
using NewsletterStudio.Bll;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.DataLayer;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public class Upgrade_To_1_3_4 : InstallActionBase
    {
        public override void Do()
        {
            if (IsUpgrade && VersionHelper.IsLastInstallLowerThan("1.3.4"))
            {
                try
                {
                    Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_TrackingItems ALTER COLUMN NewsletterId INT NOT NULL");
                    Application.SqlHelper.ExecuteNonQuery("ALTER TABLE ns_TrackingItems ALTER COLUMN Email nvarchar(MAX) NOT NULL");
                }
                catch (Exception exc)
                {
                    Log.Add(LogTypes.Error, 0, exc.Message + exc);
                }
            }
        }

        public override void Undo()
        {
        }
    }
}
