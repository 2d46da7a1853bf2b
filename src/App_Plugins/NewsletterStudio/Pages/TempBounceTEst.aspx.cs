/*
 * On Umbraco 7 up to 7.2.8, when the legacy stylesheet record named kalle is missing, this creates
 * it from the kalle.css file known to the file service and adds four editor styles to it. Every
 * stylesheet the file service lists is written to the response with its id. Button1_Click marks
 * three fixed example addresses as bounced and sets their email tracking items to the error
 * status, using the same repository calls as the bounce handler.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using System;
using System.Collections.Generic;
using System.Web.UI;
using umbraco.cms.businesslogic.web;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages
{
    public class TempBounceTEst : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {

            var umbVersion = global::NewsletterStudio.Infrastucture.GlobalFactory.Current.UmbracoUtilities.CurrentUmbracoVersion();
            // Everything below, including the style properties, sits inside this if, so properties
            // are added only on the run that finds the legacy record missing; later loads find it
            // and do nothing.
            if (umbVersion.Major >= 7 && umbVersion <= new Version(7, 2, 8) && StyleSheet.GetByName("kalle") == null)

            {
                //Old umbraco , this creates default style in database if missing
                foreach (Umbraco.Core.Models.Stylesheet item in Umbraco.Web.UmbracoContext.Current.Application.Services.FileService.GetStylesheets())
                {

                    if (item.Name == "kalle.css")

                    {

                        // The legacy name drops the extension, so kalle.css becomes kalle, the
                        // name that GetByName looks for below.
                        umbraco.cms.businesslogic.web.StyleSheet oldSs = umbraco.cms.businesslogic.web.StyleSheet.MakeNew(new umbraco.BusinessLogic.User(0), item.Name.Replace(".css", string.Empty), item.Path, item.Content);

                        // Copies the new legacy id onto the file service's item, so the id written
                        // below matches it.
                        item.Id = oldSs.Id;

                    }

                    Response.Write("<br/>" + item.Name +", id: " + item.Id);
                }

            umbraco.cms.businesslogic.web.StyleSheet stylesheet = umbraco.cms.businesslogic.web.StyleSheet.GetByName("kalle");

            // Without a kalle.css nothing was created, so no styles are added.
            if (stylesheet == null)
                return;

            // Sizes step down from h1 to h3 as 20px, 18px and 15px, with 13px for normal text.
            umbraco.cms.businesslogic.web.StylesheetProperty normalProperty = stylesheet.AddProperty("MyProp1", new umbraco.BusinessLogic.User(0));

            normalProperty.Text = "Normal";

            normalProperty.Alias = "p";

            normalProperty.value = @"font-family:arial,helvetica,sans-serif; font-size:13px;";

            normalProperty.Save();



            umbraco.cms.businesslogic.web.StylesheetProperty heading1Property = stylesheet.AddProperty("MyProp2", new umbraco.BusinessLogic.User(0));

            heading1Property.Text = "Heading 1";

            heading1Property.Alias = "h1";

            heading1Property.value = @"font-family:arial,helvetica,sans-serif; font-size:20px;";

            heading1Property.Save();



            umbraco.cms.businesslogic.web.StylesheetProperty heading2Property = stylesheet.AddProperty("MyProp3", new umbraco.BusinessLogic.User(0));

            heading2Property.Text = "Heading 2";

            heading2Property.Alias = "h2";

            heading2Property.value = @"font-family:arial,helvetica,sans-serif; font-size:18px;";

            heading2Property.Save();



            umbraco.cms.businesslogic.web.StylesheetProperty heading3Property = stylesheet.AddProperty("MyProp4", new umbraco.BusinessLogic.User(0));

            heading3Property.Text = "Heading 3";

            heading3Property.Alias = "h3";

            heading3Property.value = @"font-family:arial,helvetica,sans-serif; font-size:15px;";

            heading3Property.Save();

            }

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            List<string> email = new List<string>(new string[] { "bounce1@mail.example", "bounce2@mail.example", "bounce3@mail.example" });
            GlobalFactory.Current.SubscriberRepository.SetAsBounced(email);
            GlobalFactory.Current.EmailTrackingItemRepository.SetStatus(email, "Kaos error", (int)EmailTrackingStatus.Error);
        }


    }
}
