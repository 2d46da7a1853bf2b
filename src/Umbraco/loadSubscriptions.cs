/*
 * Renders the legacy mailing-list tree. The root toggles its own expansion when clicked, and
 * Render adds one leaf per mailing list from the repository. Each leaf opens the subscription page
 * for its list in the content frame.
 */
using System;
using System.Text;
using System.Web;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using Umbraco.Web.Mvc;
using umbraco.cms.presentation.Trees;
using umbraco.interfaces;
using System.Net.Http.Formatting;
using System.Web.Http.Controllers;

namespace NewsletterStudio.Umbraco
{
    public class loadSubscriptions : BaseTree
    {
        public loadSubscriptions(string app) : base(app) { }

        protected override void CreateRootNode(ref XmlTreeNode rootNode)
        {
            rootNode.NodeID = "rootSubscriptions";
            rootNode.NodeType = "newsletterstudio_subscriptions";
            rootNode.Text = "Mailing lists";
            rootNode.Icon = "group.png";
            rootNode.OpenIcon = "group.png";
            rootNode.Action = "javascript:ToggleExpand($('#rootSubscriptions'));";
        }

        public override void Render(ref XmlTree tree)
        {

            
                var mailingLists = GlobalFactory.Current.MailingListRepository.GetAll();

                foreach (var mailingList in mailingLists)
                {
                    var node = XmlTreeNode.Create(this);
                    node.Text = mailingList.Name;
                    node.NodeType = "subscription";
                    // The "mailinglist_" prefix is what SubscriptionTypeTask.Delete strips to
                    // recover the number, so the two formats must change together.
                    node.NodeID = "mailinglist_" + mailingList.Id.ToString();

                    node.OpenIcon = "table.png";
                    node.Icon = "table.png";

                    // For example, list 5 opens Subscription.aspx?id=5.
                    node.Action = string.Format("javascript:UmbClientMgr.contentFrame('/umbraco/NewsletterStudio/Pages/Subscription.aspx?id={0}');", mailingList.Id);
                    tree.Add(node);
                }
            
        }

        public override void RenderJS(ref StringBuilder Javascript)
        {
        }
    }
}
