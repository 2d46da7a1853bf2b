/*
 * Reads newsletter templates from .html files in one fixed folder under the site root and turns
 * each into a Template model. GetAll lists that folder and reads each file's text through the
 * shared file-system helper, but only when includeContent is true. GetByAlias builds a single file
 * path from an alias and always reads its text. Both methods end in ConvertToTemplate, which
 * derives the alias, display name and URL from the file name alone, so Id is always zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NewsletterStudio.Core;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using Umbraco.Core.IO;

namespace NewsletterStudio.Infrastucture.Data
{
    public class TemplateFolderRepository : ITemplateRepository
    {
        public static string RelativeTemplatePath = "\\app_plugins\\newsletterstudio\\templates\\";
        public static readonly string TemplatesStoragePath = umbraco.GlobalSettings.FullpathToRoot + TemplateFolderRepository.RelativeTemplatePath;
        private IFileSystemHelper _fileSystemHelper;

        public TemplateFolderRepository()
        {
            _fileSystemHelper = GlobalFactory.Current.FileSystemHelper;
        }
        public virtual IList<Core.Model.Template> GetAll(bool includeContent)
        {
            var templates = new List<Core.Model.Template>();

            // The filter keeps any path that contains ".html" anywhere, not only paths that end
            // with it.
            var files = Directory.GetFiles(TemplatesStoragePath).Where(x => x.Contains(".html"));
            foreach (var filePath in files)
            {
                templates.Add(ConvertToTemplate(new FileInfo(filePath), 
                    includeContent ? _fileSystemHelper.ReadFileToString(filePath).Content : string.Empty));
            }

            return templates;
        }

        public virtual Core.Model.Template GetByAlias(string alias)
        {
            // The alias passes through MakePathSafe before it is joined with the folder and
            // ".html". There is no existence check before the read.
            var filePath = TemplatesStoragePath + alias.MakePathSafe() + ".html";
            var fileInfo = new FileInfo(filePath);

            return ConvertToTemplate(fileInfo, _fileSystemHelper.ReadFileToString(filePath).Content);
        }

        #region Helpers
        private Core.Model.Template ConvertToTemplate(FileInfo fileInfo, string content)
        {
            // Example: "welcome_mail-v2.html" gives alias "welcome_mail-v2", name "welcome mail
            // v2" and URL "/app_plugins/newsletterstudio/templates/welcome_mail-v2.html". Replace
            // strips every occurrence of the extension text, not just the trailing one.
            return new Core.Model.Template()
            {
                Alias = fileInfo.Name.Replace(fileInfo.Extension, ""),
                Id = 0,
                Name = fileInfo.Name.Replace(fileInfo.Extension, "").Replace("_", " ").Replace("-", " "),
                Content = content,
                Url = RelativeTemplatePath.Replace("\\", "/") + fileInfo.Name
            };
        }
        #endregion   
    }
}
