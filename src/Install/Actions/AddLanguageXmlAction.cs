/*
 * Removes the package's key from the sections area of the back office's English language file on
 * uninstall, while install changes nothing. The constructor only resolves the path and creates an
 * empty document, and Undo loads, edits and saves that document in one pass.
 */
using System.Web.Hosting;
using System.Xml;
using NewsletterStudio.Bll;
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
    public class AddLanguageXmlAction : InstallActionBase
    {
        private XmlDocument _document;
        private string _path;

        public AddLanguageXmlAction()
        {
            _path = System.Web.Hosting.HostingEnvironment.MapPath("/umbraco/config/lang/en.xml");
            _document = new XmlDocument();
        }

        public override void Do()
        {

        }

        public override void Undo()
        {
            _document.Load(_path);
            // The sections area is selected a second time so the key is removed from its actual
            // parent, which is the node RemoveChild must be called on.
            _document.SelectSingleNode("language/area[@alias='sections']").RemoveChild(_document.SelectSingleNode("language/area[@alias='sections']/key[@alias='newsletterstudio']"));
            _document.Save(_path);

        }
    }
}
