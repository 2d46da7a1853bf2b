using System;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.web;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.IO;
using umbraco.interfaces;
using File = System.IO.File;

namespace NewsletterStudio.Install.Actions
{
    public class AddTinyMceConfig : InstallActionBase
    {
        /// <summary>
        /// Adds the newsletter commands and plugins to the tinymce config file
        /// </summary>
        /// <returns></returns>
        public override void Do()
        {
            // Upgrades return early, so the buttons and plugins are only written on a first
            // install; the helpers below also skip any entry that is already present.
            if (IsUpgrade)
                return;

            // Commands and plugins are added to the document in memory, and the file is written
            // once at the end, so a failure part way through leaves the file on disk unchanged.
            var doc = xmlHelper.OpenAsXmlDocument(SystemFiles.TinyMceConfig);

            // The last argument is the button priority, which sets toolbar order; 1001 to 1003 put
            // these three after the built-in commands. The second and third commands use the same
            // icon.
            AddCommand(doc, "newsletterstudio", "/App_Plugins/NewsletterStudio/assets/images/icon-merge-field.gif", "1001");
            AddCommand(doc, "newsletterstudiourlcontent", "/App_Plugins/NewsletterStudio/assets/images/icon-content-url.gif", "1002");
            AddCommand(doc, "newsletterstudiotemplate", "/App_Plugins/NewsletterStudio/assets/images/icon-content-url.gif", "1003");
            AddPlugin(doc,"newsletterstudio", true);
            AddPlugin(doc, "newsletterstudiourlcontent", true);
            AddPlugin(doc, "newsletterstudiotemplate", true);
            doc.Save(IOHelper.MapPath(SystemFiles.TinyMceConfig));
        }

        private void AddCustomConfiguration(System.Xml.XmlDocument doc)
        {
           
        }

        public override void Undo()
        {
        }

        /// <summary>        
        /// Generic method to add a tinymce command to the tinymce config file if it doesn't already exist
        /// </summary>
        /// <param name="umbracoAlias">The Umbraco alias (eg: mvpimagescaler)</param>
        /// <param name="iconUrl">Relative url to the icon (eg: /umbraco/plugins/moveabletinymcewrappersample/mvpimagescaler.gif)</param>
        /// <param name="priority">Button display order. TinyMCE commands start at 21, Umbraco(2) and UmbracoField(3) go 22,321,24 etc</param>
        private void AddCommand(System.Xml.XmlDocument doc, string umbracoAlias, string iconUrl, string priority)
        {
            if (doc.HasChildNodes && doc.SelectSingleNode("tinymceConfig/commands/command/umbracoAlias [text()='" + umbracoAlias + "']") == null)
            {
                System.Xml.XmlNode tinyMceConfigCommands = doc.SelectSingleNode("/tinymceConfig/commands");

                System.Xml.XmlDocument commandNode = new System.Xml.XmlDocument();
                // Parsed as a separate document and then imported, because a node must belong to
                // the target document before it can be appended to it.
                commandNode.LoadXml(
                    "<command><umbracoAlias>" + umbracoAlias + "</umbracoAlias>" +
                    "<icon>" + iconUrl + "</icon>" +
                    "<tinyMceCommand value=\"\" userInterface=\"true\" frontendCommand=\"" + umbracoAlias + "\">" + umbracoAlias +
                    "</tinyMceCommand><priority>" + priority + "</priority></command>");

                System.Xml.XmlNode commandNodeNode =
                    doc.ImportNode(commandNode.FirstChild, true);
                tinyMceConfigCommands.AppendChild(commandNodeNode);
            }
        }

        /// <summary>
        ///  Generic method to add a tinymce plugin to the config file if it doesn't already exist
        /// </summary>
        /// <param name="name">The plugin name</param>
        /// <param name="loadOnFrontend">If the plugin should be loaded on the frontend, 99% of the time you need this to be true</param>
        private void AddPlugin(System.Xml.XmlDocument doc, string name, bool loadOnFrontend)
        {
            if (doc.HasChildNodes && doc.SelectSingleNode("tinymceConfig/plugins/plugin [text()='" + name + "']") == null)
            {
                System.Xml.XmlNode tinyMceConfigPlugins = doc.SelectSingleNode("/tinymceConfig/plugins");

                System.Xml.XmlDocument pluginNode = new System.Xml.XmlDocument();
                pluginNode.LoadXml("<plugin loadOnFrontend=\"" + loadOnFrontend.ToString().ToLower() + "\">" + name + "</plugin>");

                System.Xml.XmlNode pluginNodeNode =
                    doc.ImportNode(pluginNode.FirstChild, true);
                tinyMceConfigPlugins.AppendChild(pluginNodeNode);
            }
        }
    }
}
