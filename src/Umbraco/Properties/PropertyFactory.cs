/*
 * Builds view models for back-office property editors and attaches editor settings by type. Rich
 * text gets TinyMCE prevalues, dropdown gets the skins as alias-to-name pairs, and textbox gets a
 * character limit of zero. Any other type is returned with no Config.
 */
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using Newtonsoft.Json;
using Umbraco.Core.Models;
using Umbraco.Web;

namespace NewsletterStudio.Umbraco.Properties
{
    public static class PropertyFactory
    {
        public static PropertyValueViewModel GetProperty(string type, string alias, string label, string description, string value)
        {
            var property = new PropertyValueViewModel
            {
                Label = label,
                Description = description,
                Value = value,
                View = type,
                PropertyAlias = alias
            };

            // The rich text editor is shown without its label.
            if (type == "rte") // rte
            {
                property.Config = new { data = GetRteConfigurationData() };
                property.HideLabel = true;
            }

            if (type == "dropdown")
            {
                property.Config = new { items = GetSkinsCollection() };
            }

            if (type == "textbox")
            {
                property.Config = new { maxChars = 0 };
            }

            return property;
        }
        private static object GetSkinsCollection()
        {
            var list = new Dictionary<string, string>();
            foreach (var skin in GlobalFactory.Current.SkinRepository.GetAll(false))
            {
                // Dictionary.Add throws if two skins share an alias.
                list.Add(skin.Alias, skin.Name);
            }
            return list;
        }

        /// <summary>
        /// Picks a TinyMCE data type in this order: the one whose id is configured, else the first
        /// whose name contains "newsletter" (case-sensitive), else the first of any. With no
        /// TinyMCE data types at all, First throws.
        /// </summary>
        private static object GetRteConfigurationData()
        {
            var dtService = UmbracoContext.Current.Application.Services;
            PreValueCollection preValues;
            var rteList = dtService.DataTypeService.GetAllDataTypeDefinitions()
                .Where(x => x.PropertyEditorAlias == "Umbraco.TinyMCEv3");

            if (rteList.Any(x => x.Id == Bll.ConfigManager.NewsletterStudio.TinyMCEDataTypeId))
            {
                preValues = dtService.DataTypeService.GetPreValuesCollectionByDataTypeId(
                Bll.ConfigManager.NewsletterStudio.TinyMCEDataTypeId);
            }
            else if (rteList.Count(x => x.Name.Contains("newsletter")) > 0)
            {
                preValues = dtService.DataTypeService.GetPreValuesCollectionByDataTypeId(
                rteList.Where(x=> x.Name.Contains("newsletter")).First().Id);
            }
            else
            {
                preValues = dtService.DataTypeService.GetPreValuesCollectionByDataTypeId(
                rteList.First().Id);
            }

            // Only the first prevalue is read; its string is parsed as JSON into an untyped object
            // that becomes the editor's data config.
            return JsonConvert.DeserializeObject(preValues.PreValuesAsDictionary.First().Value.Value);
        }
    }
}
