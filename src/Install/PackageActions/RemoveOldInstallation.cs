/*
 * On install, deletes the records of installed packages whose name contains "Newsletter Studio",
 * keeping one of them. Undo does nothing.
 */
using System;
using System.Linq;
using System.Xml;
using umbraco.cms.businesslogic.packager;
using umbraco.cms.businesslogic.packager.standardPackageActions; 
namespace NewsletterStudio.Install.PackageActions
{
    public class RemoveOldInstallation : umbraco.interfaces.IPackageAction
    {
        public string Alias()
        {
            return "RemoveOldInstallation";
        }

        public bool Execute(string packageName, XmlNode xmlData)
        {
            var nlPackages = InstalledPackage.GetAllInstalledPackages().Where(x => x.Data.Name.Contains("Newsletter Studio")).ToList();

            // With zero or one match there is nothing to remove. Otherwise the last entry in the
            // returned list is kept and the rest are deleted; for example, three matches delete
            // the first two. Which entry is last depends on the order GetAllInstalledPackages
            // returns.
            if (nlPackages.Count > 1)
            {
                nlPackages.RemoveAt(nlPackages.Count - 1);

                foreach (var nlPackage in nlPackages)
                {
                    nlPackage.Delete();
                }
            }

            return true;
        }

        public XmlNode SampleXml()
        {
            return helper.parseStringToXmlNode(string.Format("<Action runat=\"install\" alias=\"{0}\"></Action>", Alias()));
        }

        public bool Undo(string packageName, XmlNode xmlData)
        {
            return true;
        }
    }
}
