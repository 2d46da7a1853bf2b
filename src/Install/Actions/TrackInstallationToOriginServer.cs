using NewsletterStudio.Bll;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions
{
    public class TrackInstallationToOriginServer : InstallActionBase
    {
        /// <summary>
        /// Reports an upgrade or a new install to the tracking service. IsUpgrade keeps the answer
        /// it gave before the tables were created, so a first install still reads as one here.
        /// </summary>
        public override void Do()
        {
            if (IsUpgrade)
                new NewsletterStudio.Infrastucture.Tracking.TrackingManager().TrackUpgrade();
            else
                new NewsletterStudio.Infrastucture.Tracking.TrackingManager().TrackInstallation();
        }

        public override void Undo()
        {
            
        }
    }
}
