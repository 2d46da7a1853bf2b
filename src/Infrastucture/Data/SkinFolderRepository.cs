/*
 * Keeps newsletter skins as .html files in one folder below the site root, one file per skin. A
 * skin's alias is its file name without the extension, and its name is that alias with underscores
 * and hyphens shown as spaces. Every path goes through GetSkinFilePath, which refuses aliases that
 * resolve outside the folder. Reads and writes go through the shared file-system helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using NewsletterStudio.Core;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Infrastucture.Data
{
    public class SkinFolderRepository : ISkinRepository
    {
        public static readonly string SkinsStoragePath = umbraco.GlobalSettings.FullpathToRoot + @"\app_plugins\newsletterstudio\skins\";
        private IFileSystemHelper _fileSystemHelper;

        public SkinFolderRepository()
        {
            _fileSystemHelper = GlobalFactory.Current.FileSystemHelper;
        }

        public virtual IList<Skin> GetAll(bool includeContent)
        {
            var result = new List<Skin>();
            // The suffix test is case-sensitive, so a file ending in ".HTML" is not listed.
            var files = System.IO.Directory.GetFiles(SkinsStoragePath).Where(x => x.EndsWith(".html"));

            foreach (var file in files)
            {
                // Without includeContent no file is read, and Content is an empty string.
                result.Add(ConvertToSkin(new FileInfo(file), includeContent ? _fileSystemHelper.ReadFileToString(file).Content : string.Empty));
            }

            return result;
        }

        public virtual bool Save(Skin obj)
        {
            // A renamed skin gets a new alias from its name, e.g. "My_skin" gives "My skin", so the
            // file under the old alias is deleted first. Otherwise two files would be left. A skin
            // whose name is unchanged keeps its alias, even one with "_" or "-".
            if (ToAlias(obj.Alias ?? "") != ToAlias(obj.Name))
            {
                Remove(obj.Alias);
                obj.Alias = ToAlias(obj.Name);
            }

            _fileSystemHelper.WriteToFile(GetSkinFilePath(obj.Alias), obj.Content);

            return true;
        }

        public virtual bool Remove(string alias)
        {
            // File.Delete does nothing when the file is missing, so removing an unknown alias
            // still returns true.
            File.Delete(GetSkinFilePath(alias));
            return true;
        }

        private static string GetSkinFilePath(string alias)
        {
            var basePath = Path.GetFullPath(SkinsStoragePath);
            // Both paths are made absolute before the prefix test, so an alias such as "..\other"
            // that climbs out of the folder throws ArgumentException.
            var path = Path.GetFullPath(Path.Combine(basePath, alias + ".html"));
            if (!path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The skin alias does not point to a file in the skins folder.", "alias");
            }
            return path;
        }

        public virtual Skin GetByAlias(string alias)
        {
            var path = GetSkinFilePath(alias);
            var fileInfo = new FileInfo(path);
            var content = _fileSystemHelper.ReadFileToString(path).Content;

            return ConvertToSkin(fileInfo, content);
        }

        private Skin ConvertToSkin(FileInfo fileInfo, string content)
        {
            // For example, the file My_skin-v2.html gives Alias "My_skin-v2" and Name "My skin
            // v2".
            return new Skin()
                {
                    Alias = fileInfo.Name.Replace(fileInfo.Extension, ""),
                    Id = 0,
                    Name = ToAlias(fileInfo.Name, fileInfo.Extension),
                    Content = content
                };
        }

        private string ToAlias(string name, string extention = ".html")
        {
            return name.Replace(extention, "").Replace("_", " ").Replace("-", " ");           
        }
    }
}
