/*
 * On a first install under Umbraco 7.x up to 7.2.8, makes sure a legacy stylesheet record named
 * newsletterstudio exists and gives it editor styles for normal text and three heading levels. If
 * no record exists yet, one is copied from the file service's newsletterstudio.css and then looked
 * up again by name. Upgrades and other Umbraco versions leave everything alone. Undo deletes the
 * record by name if one is found.
 */
using System;
using NewsletterStudio.Infrastucture.Data.Schema;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using Umbraco.Web;
using umbraco;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.IO;
using umbraco.interfaces;
using umbraco.cms.businesslogic.web;

namespace NewsletterStudio.Install.Actions
{
    public class AddStyleSheetProperties : InstallActionBase
    {
        public override void Do()
        {
            Log.Add(LogTypes.Debug, new User(0), 0, "Newsletter Studio: AddStyleSheetProperties: Started");
            // IsFirstInstall comes from UpgradeHelper's cached answer, so it reflects whether the
            // package tables existed when this install run began.
            if (IsFirstInstall)
            {
                Log.Add(LogTypes.Debug, new User(0), 0, "Newsletter Studio: AddStyleSheetProperties: Is first install");
                var version = Infrastucture.GlobalFactory.Current.UmbracoUtilities.CurrentUmbracoVersion();
                // Only on versions 7.0.0 to 7.2.8.
                if (version.Major >= 7 && version <= new Version(7, 2, 8))
                {
                    // Umbraco 7.3.0 fails the upper bound and 6.2.5 fails the major-version test,
                    // so neither gets here.
                    Log.Add(LogTypes.Debug, new User(0), 0, "Newsletter Studio: AddStyleSheetProperties: Is version below 7.2.8");
                    var umbracoStyleSheet = StyleSheet.GetByName("newsletterstudio");
                    if (umbracoStyleSheet == null)
                    {
                        var fileService = global::Umbraco.Web.UmbracoContext.Current.Application.Services.FileService;
                        // The loop below checks the name of every stylesheet this call returns
                        // against the full file name, extension included.
                        var stylesheets = fileService.GetStylesheets(new string[] { });
                        foreach (var stylesheet in stylesheets)
                        {
                            if (stylesheet.Name == "newsletterstudio.css")
                            {
                                // The record is named without the extension, so
                                // newsletterstudio.css becomes newsletterstudio, the name both
                                // lookups here use; path and content are taken from the file.
                                var oldStyleSheet = StyleSheet.MakeNew(new User(0), stylesheet.Name.Replace(".css", string.Empty), stylesheet.Path, stylesheet.Content);
                                stylesheet.Id = oldStyleSheet.Id;
                            }
                        }

                        // Looked up again so the code below works with the record just made, or
                        // gets null when no matching file was found.
                        umbracoStyleSheet = StyleSheet.GetByName("newsletterstudio");
                    }

                    // Without a file named newsletterstudio.css there is no stylesheet to add to.
                    if (umbracoStyleSheet == null)
                        return;

                    // The four properties are added on every run that reaches this point, so
                    // running it twice adds them twice.
                    var createProp1 = umbracoStyleSheet.AddProperty("MyProp1", new User(0));
                    // Each property pairs a display name (Text) with the tag it styles (Alias) and
                    // the CSS applied to it, and is stored by its own Save call.
                    createProp1.Text = "Normal";
                    createProp1.Alias = "p";
                    createProp1.value = "font-family:arial,helvetica,sans-serif; font-size:13px;";
                    createProp1.Save();

                    var createProp2 = umbracoStyleSheet.AddProperty("MyProp2", new User(0));
                    createProp2.Text = "Heading 1";
                    createProp2.Alias = "h1";
                    createProp2.value = "font-family:arial,helvetica,sans-serif; font-size:20px;";
                    createProp2.Save();

                    var createProp3 = umbracoStyleSheet.AddProperty("MyProp3", new User(0));
                    createProp3.Text = "Heading 2";
                    createProp3.Alias = "h2";
                    createProp3.value = "font-family:arial,helvetica,sans-serif; font-size:18px;";
                    createProp3.Save();

                    var createProp4 = umbracoStyleSheet.AddProperty("MyProp4", new User(0));
                    createProp4.Text = "Heading 3";
                    createProp4.Alias = "h3";
                    createProp4.value = "font-family:arial,helvetica,sans-serif; font-size:15px;";
                    createProp4.Save();
                }
            }
        }

        public override void Undo()
        {
            // Nothing to delete when no stylesheet record was made (upgrade or newer version).
            StyleSheet.GetByName("newsletterstudio")?.delete();
        }
    }
}
