/*
 * Supplies the flat mailing-list tree for the NewsletterStudio section. Expanding the root yields
 * one leaf per mailing list from the repository, and the context menu differs between the root and
 * a single list. Menu labels come from a LocalizationService created with each controller
 * instance.
 */
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using Umbraco.Web.Models.Trees;
using Umbraco.Web.Mvc;
using Umbraco.Web.Trees;
using umbraco.BusinessLogic.Actions;

namespace NewsletterStudio.Umbraco
{
    [PluginController("NewsletterStudio")]
    [Tree("NewsletterStudio", "MailingList", "Mailing lists", "icon-folder", "icon-folder-open", true, 10)]
    public class MailingListTreeController : TreeController
    {
        private LocalizationService _localization;

        public MailingListTreeController()
        {
            _localization = new LocalizationService();
        }

        protected override TreeNodeCollection GetTreeNodes(string id, FormDataCollection queryStrings)
        {
            var nodes = new TreeNodeCollection();

            var mailinglists = GlobalFactory.Current.MailingListRepository.GetAll();

            foreach(var mailinglist in mailinglists)
            {
                // Each list becomes a leaf keyed by its numeric id under the requested parent;
                // with hasChildren false the client never asks to expand it.
                var node = CreateTreeNode(mailinglist.Id.ToString(), id, queryStrings, mailinglist.Name, "icon-users", false);
                nodes.Add(node);
            }

            return nodes;
        }
        protected override MenuItemCollection GetMenuForNode(string id, FormDataCollection queryStrings)
        {
            var menu = new MenuItemCollection();

            // "-1" is the root id, which offers create (the default) and refresh; any other id is
            // a single mailing list whose only action is delete.
            if(id == "-1")
            {
                menu.DefaultMenuAlias = ActionNew.Instance.Alias;
                menu.Items.Add<ActionNew>(_localization.Get("actions_create"));
                menu.Items.Add<ActionRefresh>(_localization.Get("actions_refreshNode"));
            }
            else
            {
                menu.Items.Add<ActionDelete>(_localization.Get("actions_delete"));
            }

            return menu;
        }

    }
}
