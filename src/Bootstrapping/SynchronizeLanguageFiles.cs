/*
 * Brings each language file in a folder up to date with the English one. Do reads en.xml into
 * area, key and text items. For each other file in the folder it finds the area and key pairs that
 * file lacks, and AddMissingItemsToFile appends them with the English text. A file is saved only
 * when something was missing, and existing entries are never changed or removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using NewsletterStudio.Infrastucture;

namespace NewsletterStudio.Bootstrapping
{
    public class SynchronizeLanguageFiles
    {
        public void Do(string path)
        {
            // path must end with a separator, because the file name is appended directly.
            string pathToEnglishFile = path + "en.xml";
            List<LanguageFileItem> englishItems = LoadItemsFromLangFile(pathToEnglishFile);

            // The comparison is an exact string match against the built English path. Every other
            // file in the folder is loaded as XML, whatever its extension.
            var files = Directory.GetFiles(path).Where(x => x != pathToEnglishFile);

            foreach (var langFile in files)
            {

                List<LanguageFileItem> missing = new List<LanguageFileItem>();

                var langItems = LoadItemsFromLangFile(langFile);

                foreach (var englItem in englishItems)
                {
                    // A pair counts as present when both area and key match exactly
                    // (case-sensitive). The text is not compared.
                    if (langItems.Where(x => x.Area == englItem.Area && x.Key == englItem.Key).Count() == 0) missing.Add(englItem);
                }

                if (missing.Any()) AddMissingItemsToFile(langFile, missing);

            }
        }

        public void AddMissingItemsToFile(string filePath, List<LanguageFileItem> missingLanguageItems)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(filePath);
            foreach(var missingLanguageItem in missingLanguageItems)
            {
                // A missing key goes into the existing area with the same alias. If there is none,
                // a new area is appended at the end of the language element.
                var areaNode = xDoc.SelectSingleNode(String.Format("language/area[@alias='{0}']", missingLanguageItem.Area));

                if(areaNode == null)
                {
                    var languageNode = xDoc.SelectSingleNode("language");
                    areaNode = xDoc.CreateElement("area");
                    var aliasAttribute = xDoc.CreateAttribute("alias");
                    aliasAttribute.Value = missingLanguageItem.Area;
                    areaNode.Attributes.Append(aliasAttribute);
                    languageNode.AppendChild(areaNode);
                }

                var keyNode = xDoc.CreateElement("key");
                var keyAliasAttribute = xDoc.CreateAttribute("alias");
                keyAliasAttribute.Value = missingLanguageItem.Key;
                keyNode.Attributes.Append(keyAliasAttribute);
                keyNode.InnerText = missingLanguageItem.Value;
                areaNode.AppendChild(keyNode);
            }
            // Saving rewrites the whole file.
            xDoc.Save(filePath);
        }

        public List<LanguageFileItem> LoadItemsFromLangFile(string path)
        {
            var retVal = new List<LanguageFileItem>();

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(path);

            foreach (XmlNode areaNode in xDoc.SelectNodes("language/area"))
            {
                // Every area and key needs an alias attribute; without it Attributes["alias"] is
                // null and this line throws.
                string areaName = areaNode.Attributes["alias"].InnerText;
                foreach (XmlNode langItem in areaNode.SelectNodes("key"))
                {
                    retVal.Add(new LanguageFileItem { Key = langItem.Attributes["alias"].InnerText, Area = areaName, Value = langItem.InnerText });
                }
            }

            return retVal;
        }
    }

    /// <summary>
    /// One translation entry: the key alias, its area alias and the text.
    /// </summary>
    public class LanguageFileItem
    {
        public string Key { get; set; }
        public string Area { get; set; }
        public string Value { get; set; }
    }
}
