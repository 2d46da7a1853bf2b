/*
 * Builds the settings tree. The root holds a general-settings leaf and a Skins folder, whose
 * children are the skins from the skin repository, each routed to its editor by alias. When
 * configuration limits settings to admins, the root node gets a "hidden" CSS class for users who
 * are not admins. GetMenuForNode offers create and refresh on the root and the Skins folder,
 * nothing on general settings, and delete on a skin.
 */
using System.Linq;
using System.Net.Http.Formatting;
using System.Web.Http.Controllers;
using Newtonsoft.Json;
using NewsletterStudio.Bll;
using NewsletterStudio.Infrastucture;
using Umbraco.Web.Models.Trees;
using Umbraco.Web.Mvc;
using Umbraco.Web.Trees;
using umbraco.BusinessLogic.Actions;

namespace NewsletterStudio.Umbraco
{
    [PluginController("NewsletterStudio")]
    [Tree("NewsletterStudio", "Settings", "Settings", "icon-settings", "icon-settings", true, 15)]
    public class SettingsTreeController : TreeController
    {
        protected override void Initialize(HttpControllerContext controllerContext)
        {
            base.Initialize(controllerContext);
        }

        protected override TreeNode CreateRootNode(FormDataCollection queryStrings)
        {
            var root = base.CreateRootNode(queryStrings);

            // Both conditions must hold for the class to be added; with the restriction off, or
            // for an admin, the root is returned unchanged. In every case the node is still
            // returned, and only its CSS class differs.
            if(ConfigManager.NewsletterStudio.SettingsOnlyForAdmins)
            {
                if(!umbraco.helper.GetCurrentUmbracoUser().IsAdmin())
                {
                    root.CssClasses.Add("hidden");
                }
            }

            return root;
        }

        protected override TreeNodeCollection GetTreeNodes(string id, FormDataCollection queryStrings)
        {
            var nodes = new TreeNodeCollection();

            // Any id other than "-1" is treated as the Skins folder, so expanding it returns the
            // skin list.
            if(id == "-1")
            {
                var settingsGeneralNode = CreateTreeNode("settingsGeneral", id, queryStrings, "General settings", "icon-settings", false);
                settingsGeneralNode.RoutePath = "NewsletterStudio/Settings/generalsettings/0";
                
                settingsGeneralNode.HasChildren = false;
                nodes.Add(settingsGeneralNode);

                var settingsSkinyNode = CreateTreeNode("settingsSkins", id, queryStrings, "Skins", "icon-documents", true);
                settingsSkinyNode.RoutePath = "NewsletterStudio";
                nodes.Add(settingsSkinyNode);
            }
            else
            {
                var skins = GlobalFactory.Current.SkinRepository.GetAll(false);

                foreach(var skin in skins)
                {
                    // The skin alias serves as both the node id and the route, so alias "basic"
                    // routes to "NewsletterStudio/Settings/editskin/basic".
                    var node = CreateTreeNode(skin.Alias, id, queryStrings, skin.Name, "icon-article", false);
                    node.RoutePath = string.Concat("NewsletterStudio/Settings/editskin/", skin.Alias);
                    nodes.Add(node);
                }
            }

            return nodes;
        }

        protected override MenuItemCollection GetMenuForNode(string id, FormDataCollection queryStrings)
        {
            var menu = new MenuItemCollection();

            if(id == "settingsSkins" || id == "-1")
            {
                menu.DefaultMenuAlias = ActionNew.Instance.Alias;
                menu.Items.Add<ActionNew>("Create");
                menu.Items.Add<ActionRefresh>("Refresh");
            }
            else if(id != "settingsGeneral")
            {
                menu.Items.Add<ActionDelete>("Delete");
            }

            return menu;
        }
    }
}
