/*
 * On a first install, creates the package's database tables through the default schema and then
 * saves one mailing list named Default, so the site starts with a list to use. Upgrades skip both
 * steps.
 */
using System;
using System.Web;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Data.Schema;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.PropertyEditors;
using umbraco;
using umbraco.cms.businesslogic.datatype;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;
using umbraco.DataLayer;
using umbraco.interfaces;
using File = System.IO.File;
using Version = System.Version;

namespace NewsletterStudio.Install.Actions
{
    public class CreateDatabaseTablesAction : InstallActionBase
    {
        public override void Do()
        {
           
            //Only create the db tables on first install
            if (!IsUpgrade)
            {
                var defaultSchema = new DatabaseDefaultSchema();
                defaultSchema.CreateTables();

                var defaultList = new MailingList {Name = "Default"};

                // The list is saved through the repository, which needs the tables just created,
                // so this must follow CreateTables.
                GlobalFactory.Current.MailingListRepository.Save(defaultList);
            }
        }

        public override void Undo()
        {
        }
    }
}
