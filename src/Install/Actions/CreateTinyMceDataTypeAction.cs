/*
 * On a first install, creates a rich text data type for the package's newsletter editor and stores
 * its new id in the package configuration. The editor settings are a JSON string holding a
 * toolbar, a stylesheet and a height; together with a hide-label flag they go to the rich text
 * property editor's prevalue editor, which turns them into database prevalues, and the data type
 * service saves definition and prevalues together. Undo reads the stored id back and deletes that
 * data type, ignoring any exception.
 */
using System;
using System.Linq;
using NewsletterStudio.Bll;
using Newtonsoft.Json;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using Umbraco.Web.PropertyEditors;
using umbraco;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions
{
    public class CreateTinyMceDataTypeAction : InstallActionBase
    {
        public override void Do()
        {
            if (IsUpgrade)
                return;

            var styleSheet = umbraco.cms.businesslogic.web.StyleSheet.GetByName("newsletterstudio");

            if (styleSheet != null)
            {
                var id = styleSheet.Id;
            }

            

            // The stylesheet named here is the newsletterstudio record the stylesheet action
            // creates, and the three newsletterstudio toolbar entries match the command aliases
            // added to the TinyMCE config.
            var tinyMceSettings = @"{
              ""toolbar"": [
                ""code"",
                ""styleselect"",
                ""bold"",
                ""italic"",
                ""alignleft"",
                ""aligncenter"",
                ""alignright"",
                ""bullist"",
                ""numlist"",
                ""outdent"",
                ""indent"",
                ""link"",
                ""umbmediapicker"",
                ""umbmacro"",
                ""umbembeddialog"",
                ""newsletterstudio"",
                ""newsletterstudiotemplate"",
                ""newsletterstudiourlcontent"",
              ],
              ""stylesheets"": [
                    ""newsletterstudio""
              ],
              ""dimensions"": {
                ""height"": 500
              }
            }";

         
            var dtSave = new global::Umbraco.Web.Models.ContentEditing.DataTypeSave();
            // The -1 is the parent id (the root); the saved id is read back from
            // tinyMceDefinition after the save.
            var tinyMceDefinition = new global::Umbraco.Core.Models.DataTypeDefinition(-1, "Umbraco.TinyMCEv3");
            // Ntext stores the editor's HTML in a large text column.
            tinyMceDefinition.DatabaseType = global::Umbraco.Core.Models.DataTypeDatabaseType.Ntext;
            tinyMceDefinition.Name = "Richtext Editor Newsletter Studio";

            var dataTypeService = global::Umbraco.Core.ApplicationContext.Current.Services.DataTypeService;
            var preValueEditors = new[]
            {
                new global::Umbraco.Web.Models.ContentEditing.PreValueFieldSave
                {
                    Key = "editor",                    
                    Value = tinyMceSettings
                },
                new global::Umbraco.Web.Models.ContentEditing.PreValueFieldSave
                {
                    Key = "hideLabel",
                    Value = true
                }
            };
            // The prevalue editor takes key/value pairs, so the two fields become a dictionary
            // with the keys editor and hideLabel.
            var editorValues = preValueEditors.ToDictionary(x => x.Key, x => x.Value);

            // A new data type has no stored prevalues, so an empty collection stands for the
            // current ones.
            var emptyCollection = new global::Umbraco.Core.Models.PreValueCollection(new global::Umbraco.Core.Models.PreValue[] {   });
            var richTextEditor = new global::Umbraco.Web.PropertyEditors.RichTextPropertyEditor();
            var preValues = richTextEditor.PreValueEditor.ConvertEditorToDb(editorValues, emptyCollection);
            dataTypeService.SaveDataTypeAndPreValues(tinyMceDefinition, preValues);

            var config = ConfigManager.OpenConfiguration();
            var configSection = ConfigManager.GetSection(config);

            // Undo finds the data type only through this stored id; if the save above throws, the
            // id is never written.
            configSection.TinyMCEDataTypeId = tinyMceDefinition.Id;
            config.Save();
        }

        public override void Undo()
        {
            try
            {
                // The legacy definition is built from the stored id; any exception here is caught
                // and the uninstall goes on.
                var newDataType = new global::umbraco.cms.businesslogic.datatype.DataTypeDefinition(ConfigManager.NewsletterStudio.TinyMCEDataTypeId);
                newDataType.delete();
            }
            catch (Exception exc)
            {
                
            }
        }
    }
}
