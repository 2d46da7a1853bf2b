/*
 * Decides once per application whether this is an upgrade, by asking the database whether exactly
 * one table name contains ns_Newsletters, and keeps that answer in a static field for every later
 * call.
 */
using umbraco.BusinessLogic;
using umbraco.DataLayer;
using System.Web;

namespace NewsletterStudio.Install.Actions.Upgrades
{
    public static class UpgradeHelper
    {
        private static bool? _isUpgrade;

        public static bool IsUpgrade
        {
            get
            {
                if (!_isUpgrade.HasValue)
                {
                    //check if we have updrade

                    var newslettersExists = Application.SqlHelper.ExecuteScalar<int>("SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE '%ns_Newsletters%'");

                    _isUpgrade = newslettersExists == 1;
                   
                }
                return _isUpgrade.Value;
            }
        }
    }
}
