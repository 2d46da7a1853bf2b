// This file stands in for the host CMS (see README): back-office sections, trees, menus and actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Umbraco.Web.Models.Trees;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;
using umbraco.interfaces;

namespace Umbraco.Web.Trees
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TreeAttribute : Attribute
    {
        public string ApplicationAlias { get; private set; }
        public string Title { get; private set; }
        public string IconClosed { get; private set; }

        /// <summary>
        /// Only appAlias, title and iconClosed are kept in this stub. Umbraco's TreeAttribute also
        /// exposes alias, iconOpen, initialize and sortOrder as properties, but here those
        /// arguments are dropped.
        /// </summary>
        public TreeAttribute(string appAlias, string alias, string title, string iconClosed, string iconOpen, bool initialize, int sortOrder)
        {
            ApplicationAlias = appAlias;
            Title = title;
            IconClosed = iconClosed;
        }
    }

    /// <summary>A back-office tree: answers its nodes, root node and menus as JSON actions.</summary>
    public abstract class TreeController : UmbracoAuthorizedApiController
    {
        [HttpGet]
        public TreeNode GetRootNode([ModelBinder(typeof(HttpQueryStringModelBinder))] FormDataCollection queryStrings)
        {
            return CreateRootNode(queryStrings);
        }

        [HttpGet]
        public TreeNodeCollection GetNodes(string id, [ModelBinder(typeof(HttpQueryStringModelBinder))] FormDataCollection queryStrings)
        {
            return GetTreeNodes(id, queryStrings);
        }

        [HttpGet]
        public MenuItemCollection GetMenu(string id, [ModelBinder(typeof(HttpQueryStringModelBinder))] FormDataCollection queryStrings)
        {
            return GetMenuForNode(id, queryStrings);
        }

        protected abstract TreeNodeCollection GetTreeNodes(string id, FormDataCollection queryStrings);

        protected abstract MenuItemCollection GetMenuForNode(string id, FormDataCollection queryStrings);

        protected virtual TreeNode CreateRootNode(FormDataCollection queryStrings)
        {
            var tree = (TreeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TreeAttribute));
            var root = CreateTreeNode("-1", null, queryStrings, tree.Title, tree.IconClosed, true);
            root.RoutePath = tree.ApplicationAlias;
            return root;
        }

        protected TreeNode CreateTreeNode(string id, string parentId, FormDataCollection queryStrings, string title, string icon, bool hasChildren)
        {
            var plugin = (PluginControllerAttribute)Attribute.GetCustomAttribute(GetType(), typeof(PluginControllerAttribute));
            var baseUrl = string.Format("/umbraco/backoffice/{0}/{1}/", plugin == null ? "UmbracoTrees" : plugin.AreaName, GetType().Name.Substring(0, GetType().Name.Length - "Controller".Length));
            return new TreeNode
            {
                Id = id,
                ParentId = parentId,
                Name = title,
                Icon = icon,
                HasChildren = hasChildren,
                ChildNodesUrl = baseUrl + "GetNodes?id=" + Uri.EscapeDataString(id),
                MenuUrl = baseUrl + "GetMenu?id=" + Uri.EscapeDataString(id)
            };
        }
    }
}

namespace Umbraco.Web.Models.Trees
{
    public class TreeNode
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public bool HasChildren { get; set; }
        public string RoutePath { get; set; }
        public string ChildNodesUrl { get; set; }
        public string MenuUrl { get; set; }
        public List<string> CssClasses { get; private set; }

        public TreeNode()
        {
            CssClasses = new List<string>();
        }
    }

    public class TreeNodeCollection : List<TreeNode>
    {
    }

    public class MenuItem
    {
        public string Alias { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }

    public class MenuItemList : List<MenuItem>
    {
        /// <summary>Adds the menu entry of action T under the given caption.</summary>
        public MenuItem Add<T>(string name) where T : IAction, new()
        {
            var action = new T();
            var item = new MenuItem { Alias = action.Alias, Name = name, Icon = action.Icon };
            Add(item);
            return item;
        }
    }

    public class MenuItemCollection
    {
        public string DefaultMenuAlias { get; set; }
        public MenuItemList Items { get; private set; }

        public MenuItemCollection()
        {
            Items = new MenuItemList();
        }
    }
}

namespace umbraco.interfaces
{
    /// <summary>A menu action of the back office.</summary>
    public interface IAction
    {
        string Alias { get; }
        string Icon { get; }
    }

    /// <summary>Marks a class whose ApplicationAttribute declares a back-office section.</summary>
    public interface IApplication
    {
    }

    /// <summary>A step the package installer runs by alias at install and undoes at uninstall.</summary>
    public interface IPackageAction
    {
        string Alias();
        bool Execute(string packageName, System.Xml.XmlNode xmlData);
        bool Undo(string packageName, System.Xml.XmlNode xmlData);
    }
}

namespace umbraco.businesslogic
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        /// <summary>
        /// Every argument is dropped in this stub. Umbraco's ApplicationAttribute keeps alias,
        /// name, icon and sort order as properties.
        /// </summary>
        public ApplicationAttribute(string alias, string name, string icon, int sortOrder)
        {
        }
    }
}

namespace umbraco.BusinessLogic.Actions
{
    public class ActionNew : IAction
    {
        public static readonly ActionNew Instance = new ActionNew();
        public string Alias { get { return "create"; } }
        public string Icon { get { return "add"; } }
    }

    public class ActionDelete : IAction
    {
        public string Alias { get { return "delete"; } }
        public string Icon { get { return "delete"; } }
    }

    public class ActionRefresh : IAction
    {
        public string Alias { get { return "refreshNode"; } }
        public string Icon { get { return "refresh"; } }
    }
}
