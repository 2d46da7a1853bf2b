/*
 * Renders the legacy XmlTree for newsletters in two request passes. Without an "action" query
 * parameter, Render emits Draft, Sent and Archive folder nodes, whose counts come from the
 * repository and whose Source URL points back to tree.aspx with action set to the folder name.
 * With that parameter, Render lists the named folder's newsletters with status icons, a
 * content-frame action and the copy menu. The constructor resolves the repository from
 * GlobalFactory, and both passes share it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using umbraco.cms.presentation.Trees;
using umbraco.interfaces;

namespace NewsletterStudio.Umbraco
{
    public class loadNewsletters : BaseTree
    {
        private INewsletterRepository _newsletterRepository;
        public loadNewsletters(string application)
            : base(application) {
            _newsletterRepository = GlobalFactory.Current.NewsletterRepository;
        }

        /// <summary>
        /// Clicking the root calls the client function ExpandNewslettersOnce instead of opening a
        /// page.
        /// </summary>
        protected override void CreateRootNode(ref XmlTreeNode rootNode)
        {
            rootNode.NodeID = "rootNewsletters";
            rootNode.NodeType = "newsletterstudio_newsletters";
            rootNode.Text = "Newsletters";
            rootNode.Icon = "newspaper.png";
            rootNode.OpenIcon = "newspaper.png";
            rootNode.Action = "javascript:ExpandNewslettersOnce();";
        }

        /// <summary>
        /// Builds a folder node for folder identified by name
        /// </summary>
        /// <param name="name">folder identifier</param>
        /// <returns></returns>
        private XmlTreeNode GetFolderNode(string name)
        {
            // The node id is the folder name ("Draft", "Sent" or "Archive"), the same string that
            // is later sent as action and matched by Render and CountForFolder.
            var node = XmlTreeNode.Create(this);
            node.NodeID = name;
            node.NodeType = "init" + name;
            // Gives captions such as "Sent (12)" when CountSent returns 12; the node type and icon
            // file also come from the name, for example "initSent" and "folder-Sent.png".
            node.Text = string.Format("{0} ({1})", name, CountForFolder(name));
            node.Icon = string.Format("folder-{0}.png", name);
            node.OpenIcon = node.Icon;
            // Source is the URL the client loads to expand this folder. action carries the folder
            // name into the next Render call, app and treeType are passed through, and rnd is a
            // new Guid, so the URL differs every time it is built.
            node.Source = string.Concat("/umbraco/tree.aspx?action=", name, "&app=", m_app, "&treeType=", HttpContext.Current.Request.QueryString["treeType"], "&rnd=", Guid.NewGuid());
            node.Action = "javascript:ToggleExpand($('#" + name + "'))"; //note, this is sort of a hack to get around Client-side tree refreshing when tree already expanded/selected.
            // Folder nodes get no context menu.
            node.Menu.Clear();
            return node;
        }

        /// <summary>
        /// Counts newsletters in a folder identified by name.
        /// </summary>
        /// <param name="name">FolderName</param>
        /// <returns>number of newsletters</returns>
        private int CountForFolder(string name)
        {
            // Names are compared case-sensitively, and any other name counts as 0.
            switch (name)
            {
                case "Draft":
                    return _newsletterRepository.CountDraft();
                case "Sent":
                    return _newsletterRepository.CountSent();
                case "Archive":
                    return _newsletterRepository.CountArchive();
                default:
                    return 0;
            }
        }




        // Render the tree
        public override void Render(ref XmlTree tree)
        {
            // Any query string that contains "action=" selects the folder-listing pass. Otherwise
            // only the three folder nodes are added and the method returns.
            bool actionIsQueryString = HttpContext.Current.Request.QueryString.ToString().Contains("action=");
            string folderName;
            if (!actionIsQueryString)
            {
                tree.Add(GetFolderNode("Draft"));
                tree.Add(GetFolderNode("Sent"));
                tree.Add(GetFolderNode("Archive"));
                return;
            }

            folderName = HttpContext.Current.Request.QueryString.Get("action");

            IList<Core.Model.Newsletter> itms;

            // An unrecognised folder name produces an empty list, so no nodes are added.
            switch (folderName)
            {
                case "Draft":
                    itms = new List<Core.Model.Newsletter>(_newsletterRepository.GetDraft());
                    break;
                case "Sent":
                    itms = new List<Core.Model.Newsletter>(_newsletterRepository.GetSent());
                    break;
                case "Archive":
                    itms = new List<Core.Model.Newsletter>(_newsletterRepository.GetArchived());
                    break;
                default:
                    itms = new List<Core.Model.Newsletter>();
                    break;
            }

            foreach (var itm in itms)
            {
                var node = XmlTreeNode.Create(this);
                node.Text = itm.Name;
                node.NodeType = "newsletter";
                node.NodeID = itm.GetUniqueID();

                var icon = "email.png";

                // The icon checks run in order, and each later match overwrites the earlier one.
                // The precedence is therefore error, then sent, then sending, then scheduled, then
                // the plain default, so a scheduled newsletter that is currently sending shows the
                // progress icon.
                if (itm.ScheduledSendDate.HasValue)
                {
                    icon = "email-scheduled.png";
                }

                if (itm.Status == NewsletterStatus.Sending)
                {
                    icon = "email-progress.png";
                }

                if (itm.Status == NewsletterStatus.Sent)
                {
                    icon = "email_confirm.png";
                }

                if (itm.Status == NewsletterStatus.ErrorWhileSending)
                {
                    icon = "email_error.png";
                }

                //Set the icon
                node.OpenIcon = icon;
                node.Icon = icon;

                // Sent newsletters open the analytics page instead of the editor; both pages
                // receive the numeric id, so id 7 gives "?id=7".
                var action = string.Format("javascript:UmbClientMgr.contentFrame('/umbraco/NewsletterStudio/Pages/Newsletter.aspx?id={0}');", itm.Id);

                if (itm.Status == NewsletterStatus.Sent)
                {
                    action = string.Format("javascript:UmbClientMgr.contentFrame('/umbraco/NewsletterStudio/Pages/NewsletterAnalytics.aspx?id={0}&action=showAnalytics');", itm.Id);
                }

                node.Action = action;

                //Add the menu...
                node.Menu.Add(CopyNewsletterAction.Instance);
                tree.Add(node);


            }
        }

        public override void RenderJS(ref StringBuilder Javascript)
        {
        }
    }
}
