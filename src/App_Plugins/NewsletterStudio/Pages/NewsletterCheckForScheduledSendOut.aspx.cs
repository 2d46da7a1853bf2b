/*
 * Starts the send out of every newsletter whose schedule says it is due, and writes a timestamped
 * progress line for each one to the response. For each newsletter, the configured SMTP connections
 * are tested and the newsletter is validated, both filling one shared error list. Only a valid
 * newsletter gets a send service started; for an invalid one the errors are written out and
 * logged.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Services;
using NewsletterStudio.Services.RenderTasks;
using System;
using System.Collections.Generic;
using System.Linq;
using umbraco.BusinessLogic;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages
{
    public class NewsletterCheckForScheduledSendOut : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            var newsletters = GlobalFactory.Current.NewsletterRepository
                .GetScheduledThatShouldBeSent();

            int allNewslettersToSendCount = newsletters.Count();
            // Counts from 1 for the "n of m" progress line.
            int newsletterSendNumber = 1;
            if (newsletters.Any())
            {
                foreach (Newsletter n in newsletters)
                {
                    Output(String.Format("---- Starts sending {0} of {1}  ----", newsletterSendNumber, allNewslettersToSendCount));
                    List<string> validationErrors = new List<string>();

                    // Connection problems go into the same list that ValidForSending receives, so
                    // they appear among the errors shown when validation fails.
                    new SmtpHelper().TestAllConfiguredConnections(ref validationErrors);

                    if (n.ValidForSending(ref validationErrors))
                    {
                        //Don't start the same newsletter multiple times
                        if (!SendNewsLetterServiceFactory.HasServiceFor(n.Id))
                        {
                            SendNewsLetterServiceFactory.GetService(n.Id).Start();
                        }
                        Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "ScheduledTask"), 0, string.Format("NewsletterStudio: ScheduledTask. Started thread to send newsletter \"{0}\" (id {1})", n.Name, n.Id));
                    }
                    else
                    {
                        {
                            string errorsSingleString = "";
                            // Errors are joined with no separator, so ["A", "B"] gives "AB".
                            foreach (var error in validationErrors)
                            {
                                errorsSingleString += error;
                            }
                            Output("Could not start due to validation errors in message: " + errorsSingleString);
                            Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Error"), 0, string.Format("NewsletterStudio: ScheduledTask sending could not complete due to validation errors for newsletter \"{0}\". Validation error: {1}", n.Name,errorsSingleString));
                        }
                    }

                    newsletterSendNumber = newsletterSendNumber + 1;
                }
            }
            else
            {
                Output("Nothing to send, ScheduledThatShouldBeSent returned 0 items");
            }
        }

        public void Output(string message)
        {
            // Writes no line break, so successive messages run together in the response.
            Response.Write(string.Format("{0}: {1}", DateTime.Now, message));
        }
    }
}
