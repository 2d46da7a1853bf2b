// This file stands in for the host CMS (see README): content, members, data types and files, kept in App_Data XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Umbraco.Core.IO;
using Umbraco.Core.Models;
using Umbraco.Core.Models.EntityBase;
using Umbraco.Core.Persistence;
using Umbraco.Core.Persistence.Querying;

namespace Umbraco.Core.Persistence
{
    /// <summary>Reads and writes the stand-in's XML data files in App_Data, one writer at a time.</summary>
    public static class XmlStore
    {
        private static readonly object Lock = new object();

        public static XDocument Load(string file)
        {
            lock (Lock) return XDocument.Load(IOHelper.MapPath("~/App_Data/" + file));
        }

        public static void Update(string file, Action<XDocument> change)
        {
            lock (Lock)
            {
                var path = IOHelper.MapPath("~/App_Data/" + file);
                var doc = XDocument.Load(path);
                change(doc);
                doc.Save(path);
            }
        }
    }
}

namespace Umbraco.Core.Persistence.Querying
{
    public static class XmlQuery
    {
        /// <summary>The elements of a store file with the given name and attribute value.</summary>
        public static IEnumerable<XElement> Where(string file, string element, string attribute, string value)
        {
            return XmlStore.Load(file).Root.Elements(element).Where(e => string.Equals((string)e.Attribute(attribute), value, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Umbraco.Core.Models.EntityBase
{
    public interface IEntity
    {
        int Id { get; }
    }
}

namespace Umbraco.Core.Models
{
    public interface ITemplate
    {
        string Alias { get; }
    }

    public interface IContent : IEntity
    {
        string Name { get; }
        ITemplate Template { get; }
        object GetValue(string propertyTypeAlias);
    }

    public interface IPublishedContent
    {
        string Url { get; }
    }

    /// <summary>A content node of App_Data/content.xml: a page with a template and property values.</summary>
    public class Content : IContent, IPublishedContent
    {
        private readonly XElement _node;

        internal Content(XElement node)
        {
            _node = node;
        }

        public int Id { get { return (int)_node.Attribute("id"); } }
        public Guid Key { get { return (Guid)_node.Attribute("key"); } }
        public int ParentId { get { return (int)_node.Attribute("parentId"); } }
        public string Name { get { return (string)_node.Attribute("name"); } }
        public ITemplate Template { get { return umbraco.cms.businesslogic.template.Template.GetByAlias((string)_node.Attribute("template")); } }

        public object GetValue(string propertyTypeAlias)
        {
            var property = _node.Element(propertyTypeAlias);
            return property == null ? null : property.Value;
        }

        /// <summary>The path of url names from the root, as "/a/b/" or "/a/b.aspx".</summary>
        public string Url
        {
            get
            {
                var path = (string)_node.Attribute("urlName");
                var all = new Services.ContentService().GetAll().ToList();
                for (var parent = all.FirstOrDefault(c => c.Id == ParentId); parent != null; parent = all.FirstOrDefault(c => c.Id == parent.ParentId))
                    path = (string)parent._node.Attribute("urlName") + "/" + path;
                return "/" + path + (umbraco.GlobalSettings.UseDirectoryUrls ? "/" : ".aspx");
            }
        }
    }

    public class PropertyType
    {
        public string Alias { get; internal set; }
    }

    public interface IMember : IEntity
    {
        string Name { get; }
        string Email { get; }
        string Username { get; }
        IEnumerable<PropertyType> PropertyTypes { get; }
        bool HasProperty(string propertyTypeAlias);
        object GetValue(string propertyTypeAlias);
        TValue GetValue<TValue>(string propertyTypeAlias);
        void SetValue(string propertyTypeAlias, object value);
    }

    /// <summary>A site member of App_Data/members.xml with its property values and groups.</summary>
    public class Member : IMember
    {
        internal readonly XElement Element;

        internal Member(XElement element)
        {
            Element = element;
        }

        public int Id { get { return (int)Element.Attribute("id"); } }
        public string Name { get { return (string)Element.Attribute("name"); } }
        public string Email { get { return (string)Element.Attribute("email"); } }
        public string Username { get { return (string)Element.Attribute("username"); } }

        public IEnumerable<PropertyType> PropertyTypes
        {
            get { return Element.Elements("property").Select(p => new PropertyType { Alias = (string)p.Attribute("alias") }).ToList(); }
        }

        public bool HasProperty(string propertyTypeAlias)
        {
            return Property(propertyTypeAlias) != null;
        }

        public object GetValue(string propertyTypeAlias)
        {
            var property = Property(propertyTypeAlias);
            return property == null ? null : property.Value;
        }

        /// <summary>The value converted to TValue; "1" and "0" read as booleans.</summary>
        public TValue GetValue<TValue>(string propertyTypeAlias)
        {
            var value = (string)GetValue(propertyTypeAlias);
            if (string.IsNullOrEmpty(value)) return default(TValue);
            if (typeof(TValue) == typeof(bool) && (value == "1" || value == "0")) return (TValue)(object)(value == "1");
            return (TValue)Convert.ChangeType(value, typeof(TValue));
        }

        public void SetValue(string propertyTypeAlias, object value)
        {
            var text = value is bool ? ((bool)value ? "1" : "0") : Convert.ToString(value);
            var property = Property(propertyTypeAlias);
            if (property == null) Element.Add(new XElement("property", new XAttribute("alias", propertyTypeAlias), text));
            else property.Value = text;
        }

        private XElement Property(string alias)
        {
            return Element.Elements("property").FirstOrDefault(p => (string)p.Attribute("alias") == alias);
        }
    }

    public interface IMemberGroup : IEntity
    {
        string Name { get; }
    }

    public class MemberGroup : IMemberGroup
    {
        public int Id { get; internal set; }
        public string Name { get; internal set; }
    }

    public enum DataTypeDatabaseType
    {
        Integer,
        Nvarchar,
        Ntext
    }

    public interface IDataTypeDefinition : IEntity
    {
        string Name { get; }
        string PropertyEditorAlias { get; }
    }

    public class DataTypeDefinition : IDataTypeDefinition
    {
        public int Id { get; internal set; }
        public string Name { get; set; }
        public string PropertyEditorAlias { get; private set; }
        public DataTypeDatabaseType DatabaseType { get; set; }

        public DataTypeDefinition(int parentId, string propertyEditorAlias)
        {
            // parentId is ignored in this stub, unlike Umbraco, which keeps it as the data type's
            // ParentId.
            PropertyEditorAlias = propertyEditorAlias;
        }
    }

    public class PreValue
    {
        public string Value { get; private set; }

        public PreValue(string value)
        {
            Value = value;
        }
    }

    public class PreValueCollection
    {
        public IDictionary<string, PreValue> PreValuesAsDictionary { get; private set; }

        public PreValueCollection(IEnumerable<PreValue> preValues)
        {
            PreValuesAsDictionary = preValues.Select((p, i) => new { p, i }).ToDictionary(x => x.i.ToString(), x => x.p);
        }

        public PreValueCollection(IDictionary<string, PreValue> preValues)
        {
            PreValuesAsDictionary = preValues;
        }
    }

    /// <summary>A stylesheet file in ~/css.</summary>
    public class Stylesheet
    {
        public int Id { get; set; }
        public string Name { get; internal set; }
        public string Path { get; internal set; }
        public string Content { get; internal set; }
    }
}

namespace Umbraco.Core.Services
{
    public class ServiceContext
    {
        /// <summary>
        /// Each access builds a new service in this stub, unlike Umbraco, whose ServiceContext
        /// hands back the same instance every time.
        /// </summary>
        public ContentService ContentService { get { return new ContentService(); } }
        public IMemberService MemberService { get { return new MemberService(); } }
        public IMemberGroupService MemberGroupService { get { return new MemberGroupService(); } }
        public DataTypeService DataTypeService { get { return new DataTypeService(); } }
        public FileService FileService { get { return new FileService(); } }
    }

    public class ContentService
    {
        internal const string StoreFile = "content.xml";

        public IContent GetById(int id)
        {
            return GetAll().FirstOrDefault(c => c.Id == id);
        }

        internal IEnumerable<Content> GetAll()
        {
            return XmlStore.Load(StoreFile).Root.Elements("node").Select(n => new Content(n)).ToList();
        }
    }

    public interface IMemberService
    {
        IEnumerable<IMember> GetMembersInRole(string roleName);
        IMember GetByEmail(string email);
        void Save(IMember entity, bool raiseEvents = true);
    }

    public class MemberService : IMemberService
    {
        internal const string StoreFile = "members.xml";

        public IEnumerable<IMember> GetMembersInRole(string roleName)
        {
            return XmlStore.Load(StoreFile).Root.Elements("member")
                .Where(m => ((string)m.Attribute("groups") ?? "").Split(',').Contains(roleName))
                .Select(m => new Member(m)).ToList();
        }

        public IMember GetByEmail(string email)
        {
            return XmlQuery.Where(StoreFile, "member", "email", email).Select(m => new Member(m)).FirstOrDefault();
        }

        /// <summary>Writes the member's properties back to the store.</summary>
        public void Save(IMember entity, bool raiseEvents = true)
        {
            // raiseEvents is ignored and no save events are raised in this stub, unlike Umbraco,
            // which raises Saving and Saved when it is true.
            var member = (Member)entity;
            XmlStore.Update(StoreFile, doc =>
                doc.Root.Elements("member").First(m => (int)m.Attribute("id") == member.Id).ReplaceWith(member.Element));
        }
    }

    public interface IMemberGroupService
    {
        IEnumerable<IMemberGroup> GetAll();
    }

    public class MemberGroupService : IMemberGroupService
    {
        public IEnumerable<IMemberGroup> GetAll()
        {
            return XmlStore.Load(MemberService.StoreFile).Root.Elements("group")
                .Select(g => new MemberGroup { Id = (int)g.Attribute("id"), Name = (string)g.Attribute("name") }).ToList();
        }
    }

    /// <summary>Data types with their prevalues in App_Data/datatypes.xml.</summary>
    public class DataTypeService
    {
        internal const string StoreFile = "datatypes.xml";

        public IEnumerable<IDataTypeDefinition> GetAllDataTypeDefinitions()
        {
            return XmlStore.Load(StoreFile).Root.Elements("dataType").Select(d => new DataTypeDefinition(-1, (string)d.Attribute("editor"))
            {
                Id = (int)d.Attribute("id"),
                Name = (string)d.Attribute("name"),
                DatabaseType = (DataTypeDatabaseType)Enum.Parse(typeof(DataTypeDatabaseType), (string)d.Attribute("dbType"))
            }).ToList();
        }

        public PreValueCollection GetPreValuesCollectionByDataTypeId(int id)
        {
            return new PreValueCollection(XmlQuery.Where(StoreFile, "dataType", "id", id.ToString()).Elements("preValue")
                .ToDictionary(p => (string)p.Attribute("alias"), p => new PreValue(p.Value)));
        }

        /// <summary>Stores a new data type (giving it the next id) or replaces a stored one, with its prevalues.</summary>
        public void SaveDataTypeAndPreValues(IDataTypeDefinition dataTypeDefinition, IDictionary<string, PreValue> values)
        {
            var definition = (DataTypeDefinition)dataTypeDefinition;
            XmlStore.Update(StoreFile, doc =>
            {
                if (definition.Id <= 0)
                    definition.Id = doc.Root.Elements("dataType").Select(d => (int)d.Attribute("id")).DefaultIfEmpty(1000).Max() + 1;
                doc.Root.Elements("dataType").Where(d => (int)d.Attribute("id") == definition.Id).Remove();
                doc.Root.Add(new XElement("dataType",
                    new XAttribute("id", definition.Id), new XAttribute("name", definition.Name),
                    new XAttribute("editor", definition.PropertyEditorAlias), new XAttribute("dbType", definition.DatabaseType),
                    values.Select(v => new XElement("preValue", new XAttribute("alias", v.Key), v.Value.Value))));
            });
        }
    }

    public class FileService
    {
        /// <summary>The stylesheets in ~/css, all of them or those named.</summary>
        public IEnumerable<Stylesheet> GetStylesheets(params string[] names)
        {
            var folder = IOHelper.MapPath("~/css");
            if (!Directory.Exists(folder)) return new List<Stylesheet>();
            return Directory.GetFiles(folder, "*.css").Select(f => new Stylesheet
            {
                Name = System.IO.Path.GetFileName(f),
                Path = "/css/" + System.IO.Path.GetFileName(f),
                Content = File.ReadAllText(f)
            }).Where(s => names.Length == 0 || names.Contains(s.Name)).ToList();
        }
    }
}
