/*
 * On a first install, adds data-url to the attributes TinyMCE allows on img tags in
 * tinyMceConfig.config, and Undo takes it out again. Both load the file, edit the validElements
 * text and save it in place after a half-second pause.
 */
using System;
using System.Threading;
using System.Xml;
using umbraco;
using umbraco.BusinessLogic;
using Umbraco.Core;
using Umbraco.Core.PropertyEditors;
using Umbraco.Web.PropertyEditors;
using umbraco.cms.businesslogic.datatype;
using File = System.IO.File;

namespace NewsletterStudio.Install.Actions
{
    public class SetupTinyMceConfigAction : InstallActionBase
    {
        private XmlDocument _document;
        private string _path;

        public SetupTinyMceConfigAction()
        {
            _path = System.Web.Hosting.HostingEnvironment.MapPath("/config/tinyMceConfig.config");
            _document = new XmlDocument();
        }

        public override void Do()
        {
            if (IsUpgrade)
                return;

            Thread.Sleep(500);

            _document.Load(_path);
            var validElementsNode = _document.SelectSingleNode("tinymceConfig/validElements");
            var innerText = validElementsNode.InnerText;
            // IndexOf finds the first img[ and adding 4 skips past it, so img[src|alt becomes
            // img[data-url|src|alt; only that first occurrence changes.
            innerText = innerText.Insert(innerText.IndexOf("img[") + 4, "data-url|");
            validElementsNode.InnerText = innerText;
            _document.Save(_path);
        }

        public override void Undo()
        {
            Thread.Sleep(500);
            _document.Load(_path);
            var validElementsNode = _document.SelectSingleNode("tinymceConfig/validElements");
            // Undo matches the exact text Do inserted directly after img[.
            validElementsNode.InnerText = validElementsNode.InnerText.Replace("img[data-url|", "img[");
            _document.Save(_path);
        }
    }
}
