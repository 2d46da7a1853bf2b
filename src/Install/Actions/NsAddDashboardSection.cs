using System.Xml;
using umbraco;
using umbraco.IO;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions
{
    public class NsAddDashboardSection : IPackageAction
    {
        /// <summary>
        /// Alias of this package action
        /// </summary>
        /// <returns></returns>
        public string Alias()
        {
            return "NsAddDashboardSection";
        }

        /// <summary>
        /// This is the method that executes whenever your package is installed. 
        /// It is run with the given context of the installation process.
        /// </summary>
        /// <param name="packageName">This is the package name of the package installed</param>
        /// <param name="xmlData">
        /// This is the raw xml stored in the package manifest under your action
        /// </param>
        /// <returns>
        /// A boolean value indicating whether or not the action succeeded
        /// </returns>
        public bool Execute(string packageName, XmlNode xmlData)
        {
            if (xmlData.HasChildNodes)
            {
                // Throws if the dashboardAlias attribute is missing.
                var dashboardAlias = xmlData.Attributes["dashboardAlias"].Value;
                var dashboardFile = SystemFiles.DashboardConfig;
                // Takes the first child "section" element of the action XML; this is null if the
                // children hold no such element.
                var sectionNode = xmlData.SelectSingleNode("./section");
                var curDash = xmlHelper.OpenAsXmlDocument(dashboardFile);
                if (curDash.SelectSingleNode("dashBoard/section [@alias='NewsletterStudioDashboard']") == null)
                {
                    var dashContext = curDash.ImportNode(sectionNode, true);
                    var attr = xmlHelper.addAttribute(curDash, "alias", dashboardAlias);
                    dashContext.Attributes.Append(attr);
                    curDash.DocumentElement.AppendChild(dashContext);
                    curDash.Save(IOHelper.MapPath(dashboardFile));
                }
               
                // Also returns true when the section already existed and nothing was written.
                return true;
            }

            // The action xml holds no section to add
            return false;
        }

        /// <summary>
        /// This is for testing purposes only
        /// </summary>
        /// <returns>
        /// Generates the xml that will be stored in the manifest under your action
        /// </returns>
        public XmlNode SampleXml()
        {
            return null;
        }

        /// <summary>
        /// This method is what runs whenever your package is uninstalled
        /// </summary>
        /// <param name="packageName">This is the package name of the package installed</param>
        /// <param name="xmlData">
        /// This is the raw xml stored in the package manifest under your action
        /// </param>
        /// <returns>
        /// A boolean value indicating whether or not the uninstalling of your action succeeded
        /// </returns>
        public bool Undo(string packageName, XmlNode xmlData)
        {
            var dashboardAlias = xmlData.Attributes["dashboardAlias"].Value;
            var dashboardFile = SystemFiles.DashboardConfig;
            var curDash = xmlHelper.OpenAsXmlDocument(dashboardFile);

            // Searches at any depth, but the removal below only works when the section is a direct
            // child of dashBoard.
            var sec = curDash.SelectSingleNode("//section [@alias = '" + dashboardAlias + "']");
            if (sec != null)
            {
                curDash.SelectSingleNode("/dashBoard").RemoveChild(sec);
                curDash.Save(IOHelper.MapPath(dashboardFile));
            }
            return true;
        }
    }
}
