/*
 * Raises the version number in ClientDependency.config by one so cached script and style bundles
 * are built anew after install; without the file it does nothing.
 */
using System;
using System.Web.Hosting;
using System.Xml;

namespace NewsletterStudio.Install.Actions
{
    public class ResetClientDependencyAction : InstallActionBase
    {
        /// <summary>
        /// Reset clientdependency to always clear cache on load
        /// </summary>
        /// <returns></returns>
        public override void Do()
        {
            if (System.IO.File.Exists(HostingEnvironment.MapPath("/config/ClientDependency.config")))
            {
                var clientDependencyFile = HostingEnvironment.MapPath("/config/ClientDependency.config");
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(clientDependencyFile);
                // The attribute is read as an integer, so version="3" is saved back as "4".
                var version = Convert.ToInt32(xmlDoc.DocumentElement.GetAttribute("version"));
               version = version + 1;
                xmlDoc.DocumentElement.SetAttribute("version", version.ToString());
                xmlDoc.Save(clientDependencyFile);
            }
        }

        public override void Undo()
        {

        }
    }
}
