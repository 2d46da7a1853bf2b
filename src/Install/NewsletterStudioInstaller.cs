/*
 * Runs as the package action with the alias NewsletterStudio. On install, Execute calls Do on each
 * action in a fixed list. On uninstall, Undo calls Undo on the same list in the same order. If an
 * action throws, the error is logged and the remaining actions still run. Both entry points return
 * true.
 */
using System;
using System.Collections.Generic;
using NewsletterStudio.Install.Actions;
using NewsletterStudio.Install.Actions.Upgrades;
using umbraco.BusinessLogic;

namespace NewsletterStudio.Install
{
    public class NewsletterStudioInstaller : umbraco.interfaces.IPackageAction
    {
        private List<IInstallAction> _actions;

        public NewsletterStudioInstaller()
        {
            // Both Execute and Undo walk this list from top to bottom, and Undo does not reverse
            // it. An action added here must therefore cope with running at this position in both
            // directions.
            _actions = new List<IInstallAction>
            {
                new CreateDatabaseTablesAction(),
                new AddTinyMceConfig(),
                new UserAccessToSectionAction(),
                new CreateTinyMceDataTypeAction(),
                new ResetClientDependencyAction(),
                new AddSkinTemplateAction(),
                new CleanUpEnviromentAfterUninstallAction(),
                new SetupTinyMceConfigAction(),
                new AddMacroParameterAction(),
                new AddStyleSheetProperties(),
                new Upgrade_To_1_3_2(),
                new Upgrade_To_1_3_4(),
                new Upgrade_To_1_3_5(),
                new Upgrade_To_2(),
                new Upgrade_To_2_1_6(),
                new ConfigurationDefaults(),
                new TrackInstallationToOriginServer()
            };
        }

        public string Alias()
        {
            return "NewsletterStudio";
        }
        public System.Xml.XmlNode SampleXml()
        {
            // Gives the package system an example of the XML element that invokes this action.
            return umbraco.cms.businesslogic.packager.standardPackageActions.helper.parseStringToXmlNode("<Action runat=\"install\" undo=\"true/false\" alias=\"NewsletterStudio\"/>");
        }

        public bool Execute(string packageName, System.Xml.XmlNode xmlData)
        {
            foreach (var action in _actions)
            {
                try
                {
                    action.Do();
                }
                catch (Exception e)
                {
                    // The exception is caught per action so that one failure does not stop the
                    // rest. Execute still reports success afterwards.
                    Log.Add(LogTypes.Error, 0, e.Message + e.StackTrace + e.InnerException + e.ToString());
                }
            }

            return true;
        }

        public bool Undo(string packageName, System.Xml.XmlNode xmlData)
        {
            foreach (var action in _actions)
            {
                try
                {
                    action.Undo();
                }
                catch (Exception e)
                {
                    // As in Execute, a failing undo step is only logged, and the loop moves on to
                    // the next action.
                    Log.Add(LogTypes.Error, 0, e.Message + e.StackTrace + e.InnerException + e.ToString());
                }
            }

            return true;
        }
    }
}
