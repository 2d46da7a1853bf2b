/*
 * Provides the legacy settings tree root, which has no children because Render adds nothing. The
 * root is a link that opens the settings page in the content frame, or an empty node with no text,
 * icons, action or menu when settings are admin-only and the current user is not an admin.
 */
using System;
using System.Text;
using System.Web;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture;
using umbraco.cms.presentation.Trees;

namespace NewsletterStudio.Umbraco
{
    public class loadSettings : BaseTree
    {
        public loadSettings(string application)
            : base(application) { }

        protected override void CreateRootNode(ref XmlTreeNode rootNode)
        {
            // Because || short-circuits, the current user is looked up only when the admin-only
            // setting is on.
            if(!ConfigManager.NewsletterStudio.SettingsOnlyForAdmins || umbraco.helper.GetCurrentUmbracoUser().IsAdmin())
            {
                rootNode.NodeID = "rootSettings";
                rootNode.NodeType = "newsletterstudio_settings";
                rootNode.Icon = "settingMasterDatatype.gif";
                rootNode.OpenIcon = "settingMasterDatatype.gif";
                rootNode.Action = string.Format("javascript:UmbClientMgr.contentFrame('{0}');", "/umbraco/NewsletterStudio/Pages/Settings.aspx");
                rootNode.Menu.Clear();
                rootNode.Source = null;
            }
            else
            {
                // The node itself is still produced, but blanking its text, icons and action
                // leaves nothing for the user to see or click.
                rootNode.Menu.Clear();
                rootNode.Text = string.Empty;
                rootNode.Icon = string.Empty;
                rootNode.OpenIcon = string.Empty;
                rootNode.Action = string.Empty;
                rootNode.Source = null;
            }
        }

        public override void Render(ref XmlTree tree) {}

        public override void RenderJS(ref StringBuilder Javascript)
        {
        }
    }
}
