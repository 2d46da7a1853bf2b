/*
 * Takes part in the install and uninstall sequence as an action whose install and uninstall steps
 * both do nothing, so running it leaves the site unchanged.
 */
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data.Schema;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions
{
    public class AddSkinTemplateAction : InstallActionBase
    {
        public override void Do()
        {
        }

        public override void Undo()
        {
        }
    }
}
