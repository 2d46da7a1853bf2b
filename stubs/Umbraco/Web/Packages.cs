// This file stands in for the host CMS (see README): the package installer. It runs the package actions named
// in a plug-in's manifest (~/App_Plugins/{name}/package.xml) once, as the CMS does when a package is installed,
// and undoes them and removes the package's files when it is uninstalled. Only an administrator may call it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Xml;
using Umbraco.Core.IO;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;
using umbraco.cms.businesslogic.packager;

namespace Umbraco.Web.Editors
{
    [PluginController("UmbracoApi")]
    public class PackageInstallController : UmbracoAuthorizedApiController
    {
        /// <summary>Installs every package whose manifest lies in App_Plugins and that is not installed yet.</summary>
        [HttpPost]
        public List<string> Install()
        {
            var installed = new List<string>();
            foreach (var manifest in Manifests())
            {
                var name = manifest.SelectSingleNode("//info/package/name").InnerText;
                if (InstalledPackage.GetAllInstalledPackages().Any(p => p.Data.Name == name)) continue;
                InstalledPackage.MakeNew(name);
                foreach (XmlNode action in manifest.SelectNodes("//Actions/Action[@runat='install']"))
                    PackageAction.RunPackageAction(name, action.Attributes["alias"].Value, action);
                installed.Add(name);
            }
            return installed;
        }

        /// <summary>Undoes the package's actions, then deletes its files and its record.</summary>
        [HttpPost]
        public bool Uninstall(string name)
        {
            var package = InstalledPackage.GetAllInstalledPackages().FirstOrDefault(p => p.Data.Name == name);
            var manifest = Manifests().FirstOrDefault(m => m.SelectSingleNode("//info/package/name").InnerText == name);
            if (package == null || manifest == null) return false;
            foreach (XmlNode action in manifest.SelectNodes("//Actions/Action[@undo='true']"))
                PackageAction.UndoPackageAction(name, action.Attributes["alias"].Value, action);
            foreach (XmlNode file in manifest.SelectNodes("//files/file"))
            {
                var path = IOHelper.MapPath("~/" + file.InnerText);
                if (Directory.Exists(path)) Directory.Delete(path, true);
                else if (File.Exists(path)) File.Delete(path);
            }
            package.Delete();
            return true;
        }

        private IEnumerable<XmlDocument> Manifests()
        {
            if (!UmbracoUser.IsAdmin()) throw new HttpResponseException(HttpStatusCode.Forbidden);
            var manifests = new List<XmlDocument>();
            foreach (var file in Directory.GetFiles(IOHelper.MapPath("~/App_Plugins"), "package.xml", SearchOption.AllDirectories))
            {
                var doc = new XmlDocument();
                doc.Load(file);
                manifests.Add(doc);
            }
            return manifests;
        }
    }
}
