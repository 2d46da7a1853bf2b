/*
 * Takes part in the installer's action list, but both its install and undo steps do nothing.
 */
using NewsletterStudio.Infrastucture;
using umbraco.cms.businesslogic.macro;

namespace NewsletterStudio.Install.Actions
{
    public class AddMacroParameterAction : InstallActionBase
    {
        public override void Do()
        {
        }

        public override void Undo()
        {
        }
    }
}
