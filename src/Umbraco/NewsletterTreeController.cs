/*
 * Builds the two-level newsletter tree. The root shows fixed draft, sent and archive folders.
 * Expanding a folder asks the repository for that folder's newsletters and renders each one as a
 * leaf whose icon, route and CSS classes reflect its status and schedule. The repository is taken
 * from GlobalFactory when the controller is constructed, and localized labels come from a
 * LocalizationService. GetMenuForNode tells the root, the folders and numeric newsletter ids apart
 * to choose between create, copy-to-new and delete, and it adds refresh to every menu.
 */
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Web.Http.Controllers;
using Newtonsoft.Json;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using Umbraco.Web.Models.Trees;
using Umbraco.Web.Mvc;
using Umbraco.Web.Trees;
using umbraco.BusinessLogic.Actions;

namespace NewsletterStudio.Umbraco
{
    [PluginController("NewsletterStudio")]
    [Tree("NewsletterStudio", "Newsletter", "Newsletters", "icon-message", "icon-message", true, 5)]
    public class NewsletterTreeController : TreeController
    {
        private INewsletterRepository _newsletterRepository;
        private LocalizationService _localization;

        public NewsletterTreeController()
        {
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
            _localization = new LocalizationService();
        }

        /// <summary>
        /// Keeps the base root node and replaces only its caption with the localized newsletters
        /// label.
        /// </summary>
        protected override TreeNode CreateRootNode(FormDataCollection queryStrings)
        {
            var root = base.CreateRootNode(queryStrings);
            root.Name = _localization.Get("ns_newsletters");
            return root;
        }

        protected override TreeNodeCollection GetTreeNodes(string id, FormDataCollection queryStrings)
        {
            var nodes = new TreeNodeCollection();

            // "-1" is the tree root; the folder ids "draft", "sent" and "archive" created here are
            // the values the switch below matches when a folder is expanded.
            if (id == "-1")
            {
                var draftNode = CreateTreeNode("draft", id, queryStrings, _localization.Get("ns_draft"), "icon-outbox", true);
                // Each folder routes to the section's own path rather than to an editor view.
                draftNode.RoutePath = "NewsletterStudio";
                nodes.Add(draftNode);

                var sentNode = CreateTreeNode("sent", id, queryStrings, _localization.Get("ns_sent"), "icon-mailbox", true);
                sentNode.RoutePath = "NewsletterStudio";
                nodes.Add(sentNode);

                var archiveNode = CreateTreeNode("archive", id, queryStrings, _localization.Get("ns_archive"), "icon-file-cabinet", true);
                archiveNode.RoutePath = "NewsletterStudio";
                nodes.Add(archiveNode);
            }
            else
            {
                IList<Newsletter> newLettersForType;

                switch(id)
                {
                    case "draft":
                        newLettersForType = _newsletterRepository.GetDraft();
                        break;
                    case "sent":
                        newLettersForType = _newsletterRepository.GetSent();
                        break;
                    case "archive":
                        newLettersForType = _newsletterRepository.GetArchived();
                        break;

                    default:
                        //id returned the newsletterId (the current node was a leaf)
                        newLettersForType = new List<Newsletter>();
                        break;
                }
                
                foreach(var newsletter in newLettersForType)
                {
                    // Leaves are keyed by their numeric newsletter id, which GetMenuForNode later
                    // recognises with IsNumeric.
                    var node = CreateTreeNode(newsletter.Id.ToString(), id, queryStrings, newsletter.Name, "icon-message", false);

                    // Sent takes precedence over scheduled: a sent newsletter gets the pie-chart
                    // icon and routes to its analytics view, so id 42 routes to
                    // "NewsletterStudio/Newsletter/analytics/42". Only newsletters that are not
                    // sent can get the scheduled class.
                    if(newsletter.Status == NewsletterStatus.Sent)
                    {
                        node.Icon = "icon-pie-chart";
                        node.RoutePath = string.Format("NewsletterStudio/Newsletter/analytics/{0}", newsletter.Id);
                    }
                    else if(newsletter.ScheduledSendDate.HasValue)
                    {
                        node.CssClasses.Add("ns-is-scheduled");
                    }

                    // Checked separately from the branch above, so an errored newsletter with a
                    // send date carries both the scheduled and the error class.
                    if(newsletter.Status == NewsletterStatus.ErrorWhileSending)
                    {
                        node.CssClasses.Add("ns-has-error");
                    }
                    
                    nodes.Add(node);
                }
            }

            return nodes;
        }

        protected override MenuItemCollection GetMenuForNode(string id, FormDataCollection queryStrings)
        {
            var menu = new MenuItemCollection();

            // The root and the draft folder offer create as the default action. Numeric ids are
            // single newsletters, which offer copy and delete. The sent and archive folders fall
            // through and get only refresh.
            if(id == "-1" || id == "draft")
            {
                menu.DefaultMenuAlias = ActionNew.Instance.Alias;
                menu.Items.Add<ActionNew>(_localization.Get("general_create"));
            }
            else if(id.IsNumeric())
            {
                menu.Items.Add<CopyNewsletterAction>(_localization.Get("ns_copyToNew"));
                menu.Items.Add<ActionDelete>(_localization.Get("general_delete"));
            }

            // Added to every menu, including those of single newsletters and of the sent and
            // archive folders.
            menu.Items.Add<ActionRefresh>(_localization.Get("actions_refreshNode"));


            return menu;
        }
    }
}
