// This file stands in for the host CMS (see README): the legacy API over templates, stylesheets, data types, members and packages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Umbraco.Core.IO;
using Umbraco.Core.Models;
using Umbraco.Core.Persistence;
using Umbraco.Core.Persistence.Querying;
using Umbraco.Core.Services;
using umbraco.BusinessLogic;

namespace umbraco.cms.businesslogic.template
{
    /// <summary>A template of App_Data/templates.xml: alias, name (Text) and markup (Design).</summary>
    public class Template : ITemplate
    {
        private const string StoreFile = "templates.xml";

        public string Alias { get; private set; }
        public string Text { get; private set; }
        public string Design { get; private set; }

        private Template(XElement e)
        {
            Alias = (string)e.Attribute("alias");
            Text = (string)e.Attribute("name");
            Design = e.Value;
        }

        public static List<Template> GetAllAsList()
        {
            return XmlStore.Load(StoreFile).Root.Elements("template").Select(e => new Template(e)).ToList();
        }

        public static Template GetByAlias(string alias)
        {
            return XmlQuery.Where(StoreFile, "template", "alias", alias).Select(e => new Template(e)).FirstOrDefault();
        }
    }
}

namespace umbraco.cms.businesslogic.web
{
    /// <summary>A stylesheet record of App_Data/stylesheets.xml whose text is the file at its path.</summary>
    public class StyleSheet
    {
        private const string StoreFile = "stylesheets.xml";

        public int Id { get; private set; }
        internal string FilePath { get; private set; }

        private StyleSheet(XElement e)
        {
            Id = (int)e.Attribute("id");
            FilePath = IOHelper.MapPath((string)e.Attribute("path"));
        }

        public static StyleSheet GetByName(string name)
        {
            return XmlQuery.Where(StoreFile, "stylesheet", "name", name).Select(e => new StyleSheet(e)).FirstOrDefault();
        }

        /// <summary>Records a new stylesheet and writes its text to the file at path.</summary>
        public static StyleSheet MakeNew(User user, string name, string path, string content)
        {
            // user is not used in this stub, unlike Umbraco, which records it as the creator of
            // the stylesheet.
            XmlStore.Update(StoreFile, doc => doc.Root.Add(new XElement("stylesheet",
                new XAttribute("id", doc.Root.Elements("stylesheet").Select(e => (int)e.Attribute("id")).DefaultIfEmpty(1000).Max() + 1),
                new XAttribute("name", name), new XAttribute("path", path))));
            var sheet = GetByName(name);
            File.WriteAllText(sheet.FilePath, content);
            return sheet;
        }

        public StylesheetProperty AddProperty(string name, User user)
        {
            return new StylesheetProperty(this) { Text = name };
        }

        public void delete()
        {
            XmlStore.Update(StoreFile, doc => doc.Root.Elements("stylesheet").Where(e => (int)e.Attribute("id") == Id).Remove());
            File.Delete(FilePath);
        }
    }

    /// <summary>A named rule of a stylesheet, written into its file as "/** umb_name:Text */ alias { value }".</summary>
    public class StylesheetProperty
    {
        private readonly StyleSheet _sheet;

        public string Text { get; set; }
        public string Alias { get; set; }
        public string value { get; set; }

        internal StylesheetProperty(StyleSheet sheet)
        {
            _sheet = sheet;
        }

        public void Save()
        {
            File.AppendAllText(_sheet.FilePath, string.Format("{3}/** umb_name:{0} */{3}{1} {{{3}{2}{3}}}{3}", Text, Alias, value, Environment.NewLine));
        }
    }
}

namespace umbraco.cms.businesslogic.datatype
{
    public class DataTypeDefinition
    {
        public int Id { get; private set; }

        /// <summary>Opens the stored data type; throws when there is none with the id.</summary>
        public DataTypeDefinition(int id)
        {
            Id = new DataTypeService().GetAllDataTypeDefinitions().First(d => d.Id == id).Id;
        }

        public void delete()
        {
            XmlStore.Update(DataTypeService.StoreFile, doc => doc.Root.Elements("dataType").Where(e => (int)e.Attribute("id") == Id).Remove());
        }
    }
}

namespace umbraco.cms.businesslogic.member
{
    public class Member
    {
        public int Id { get; private set; }

        public static Member GetMemberFromEmail(string email)
        {
            var member = new MemberService().GetByEmail(email);
            return member == null ? null : new Member { Id = member.Id };
        }
    }

    public class MemberGroup
    {
        public int Id { get; private set; }

        public static MemberGroup GetByName(string name)
        {
            var group = new MemberGroupService().GetAll().FirstOrDefault(g => g.Name == name);
            return group == null ? null : new MemberGroup { Id = group.Id };
        }
    }
}

namespace umbraco.cms.businesslogic.packager
{
    public class PackageInstance
    {
        public int Id { get; internal set; }
        public string Name { get; internal set; }
    }

    /// <summary>A package recorded as installed in App_Data/packages.xml.</summary>
    public class InstalledPackage
    {
        private const string StoreFile = "packages.xml";

        public PackageInstance Data { get; private set; }

        public static List<InstalledPackage> GetAllInstalledPackages()
        {
            return XmlStore.Load(StoreFile).Root.Elements("package").Select(e => new InstalledPackage
            {
                Data = new PackageInstance { Id = (int)e.Attribute("id"), Name = (string)e.Attribute("name") }
            }).ToList();
        }

        public static InstalledPackage MakeNew(string name)
        {
            var package = new InstalledPackage { Data = new PackageInstance { Name = name } };
            XmlStore.Update(StoreFile, doc =>
            {
                package.Data.Id = doc.Root.Elements("package").Select(e => (int)e.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
                doc.Root.Add(new XElement("package", new XAttribute("id", package.Data.Id), new XAttribute("name", name)));
            });
            return package;
        }

        public void Delete()
        {
            XmlStore.Update(StoreFile, doc => doc.Root.Elements("package").Where(e => (int)e.Attribute("id") == Data.Id).Remove());
        }
    }

    /// <summary>Runs or undoes a package action by alias, as the package installer does.</summary>
    public static class PackageAction
    {
        public static bool RunPackageAction(string packageName, string actionAlias, XmlNode actionXml)
        {
            return Find(actionAlias).Execute(packageName, actionXml);
        }

        public static bool UndoPackageAction(string packageName, string actionAlias, XmlNode actionXml)
        {
            return Find(actionAlias).Undo(packageName, actionXml);
        }

        private static interfaces.IPackageAction Find(string alias)
        {
            return BusinessLogic.Utils.TypeFinder.FindClassesOfType<interfaces.IPackageAction>()
                .Select(t => (interfaces.IPackageAction)Activator.CreateInstance(t)).First(a => a.Alias() == alias);
        }
    }
}

namespace umbraco.cms.businesslogic.packager.standardPackageActions
{
    public static class helper
    {
        public static XmlNode parseStringToXmlNode(string value)
        {
            var doc = new XmlDocument();
            doc.LoadXml(value);
            return doc.DocumentElement;
        }
    }
}

namespace umbraco.NodeFactory
{
    /// <summary>A published page.</summary>
    public class Node
    {
        public string NiceUrl { get; private set; }

        /// <summary>Opens the page; an unknown id gives url "#".</summary>
        public Node(int id)
        {
            var content = (Content)new ContentService().GetById(id);
            NiceUrl = content == null ? "#" : content.Url;
        }
    }
}

namespace umbraco.cms.businesslogic.macro
{
    /// <summary>Finds the &lt;umbraco:Tag attr="..." /&gt; tags of template markup and replaces each with its rendering.</summary>
    public static class MacroTagParser
    {
        private static readonly Regex Tag = new Regex(@"<umbraco:(\w+)((?:\s+[\w:]+\s*=\s*""[^""]*"")*)\s*/>", RegexOptions.IgnoreCase);
        private static readonly Regex Attribute = new Regex(@"([\w:]+)\s*=\s*""([^""]*)""");

        public static string ReplaceTags(string markup, Func<string, IDictionary<string, string>, string> render)
        {
            return Tag.Replace(markup, m => render(m.Groups[1].Value,
                Attribute.Matches(m.Groups[2].Value).Cast<Match>().ToDictionary(a => a.Groups[1].Value.ToLowerInvariant(), a => a.Groups[2].Value)));
        }
    }
}

namespace umbraco.cms.businesslogic.templateControls
{
    /// <summary>The &lt;umbraco:Item field="..." /&gt; of a template: a field of the page ("pageName" is its name).</summary>
    public class Item
    {
        public string Field { get; set; }

        public string Render(IContent page)
        {
            return Field == "pageName" ? page.Name : Convert.ToString(page.GetValue(Field));
        }
    }
}

namespace umbraco.uicontrols
{
    /// <summary>A set of tabs; each TabPage child is one panel.</summary>
    public class TabView : System.Web.UI.WebControls.WebControl
    {
        public List<TabPage> GetPanels()
        {
            return Controls.OfType<TabPage>().ToList();
        }
    }

    public class TabPage : System.Web.UI.WebControls.WebControl
    {
    }
}
