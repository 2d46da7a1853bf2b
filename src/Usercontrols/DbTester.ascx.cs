/*
 * On page load, makes sure the database holds what the subscribe macro needs. After detecting the
 * server type, it inserts a mailing list picker macro property type if none with that alias
 * exists. It then adds a SubscriptionId parameter of that type to the NewsletterSubscribe macro,
 * but only when the macro exists and lacks one. It writes "Added" to the response whether or not
 * anything changed.
 */
using System;
using System.Linq;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data.Detection;
using umbraco.cms.businesslogic.macro;

namespace NewsletterStudio.Usercontrols
{
    public class DbTester : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Server type detection runs before any database reads or writes on this page.
            DatabaseDetector.DetectServerType();

            // The insert is parameterized and runs only when the alias is absent, so reloading the
            // page does not add a duplicate row.
            if (!MacroPropertyType.GetAll.Any(x => x.Alias == "NewsletterStudioMailinglistsPicker"))
                umbraco.BusinessLogic.Application.SqlHelper.ExecuteNonQuery("INSERT INTO cmsMacroPropertyType (macroPropertyTypeAlias, macroPropertyTypeRenderAssembly, macroPropertyTypeRenderType, macroPropertyTypeBaseType) VALUES(@macroPropertyTypeAlias,@macroPropertyTypeRenderAssembly, @macroPropertyTypeRenderType, @macroPropertyTypeBaseType)",
                    umbraco.BusinessLogic.Application.SqlHelper.CreateParameter("macroPropertyTypeAlias", "NewsletterStudioMailinglistsPicker"),
                    umbraco.BusinessLogic.Application.SqlHelper.CreateParameter("macroPropertyTypeRenderAssembly", "NewsletterStudio"),
                    umbraco.BusinessLogic.Application.SqlHelper.CreateParameter("macroPropertyTypeRenderType", "DataTypes.MailingListMacroPropertyType"),
                    umbraco.BusinessLogic.Application.SqlHelper.CreateParameter("macroPropertyTypeBaseType", "String"));


            var allMacros = Macro.GetAll();

            // Both conditions must hold: the macro must exist, and it must not yet have a
            // SubscriptionId property.
            if (allMacros.Any(x => x.Alias == "NewsletterSubscribe") && !allMacros.First(x => x.Alias == "NewsletterSubscribe").Properties.Any(x => x.Alias == "SubscriptionId"))
            {
                var macro = allMacros.First(x => x.Alias == "NewsletterSubscribe");                
                // The picker type is looked up by alias after the insert step, and First expects
                // that row to be present.
                var macroPropertyType = MacroPropertyType.GetAll.Where(x => x.Alias == "NewsletterStudioMailinglistsPicker").First();
                MacroProperty.MakeNew(macro, true, "SubscriptionId", "Subscription", macroPropertyType);
            }

            // Written on every load, including when both steps were skipped.
            Response.Write("Added");
        }
    }
}
