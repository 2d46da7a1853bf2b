/*
 * Adds a key with alias "NewsletterStudio" and text "Newsletter Studio" to the sections area of
 * each XML file in the Umbraco lang folder, which gives the section its display name. Each file is
 * loaded, checked and saved on its own. Files that already have the key are left untouched.
 */
using System;
using System.IO;
using System.Web.Hosting;
using System.Xml;

namespace NewsletterStudio.Bootstrapping
{
    public class AddSectionNameToLangXmlAction
    {
        private XmlDocument _document;
        private string _path;

        public void Do()
        {
            _path = HostingEnvironment.MapPath("/umbraco/config/lang/");
            var files = Directory.GetFiles(_path);
            foreach (var file in files)
            {
                // Any failure is swallowed and the loop moves on to the next file, for example a
                // file that is not XML or has no sections area, where parent is null.
                try
                {
                    _document = new XmlDocument();
                    // With no resolver set, external DTDs or entities that the file references are
                    // not fetched while it loads.
                    _document.XmlResolver = null;
                    _document.Load(file);
                    if (_document.SelectSingleNode("language/area[@alias='sections']/key [@alias='NewsletterStudio']") == null)
                    {
                        var parent = _document.SelectSingleNode("language/area[@alias='sections']");
                        var child = _document.CreateElement("key");
                        var attribute = _document.CreateAttribute("alias");
                        attribute.Value = "NewsletterStudio";
                        child.Attributes.Append(attribute);
                        child.InnerText = "Newsletter Studio";
                        parent.AppendChild(child);
                        _document.Save(file);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
