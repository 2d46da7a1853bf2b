/*
 * Exposes an Umbraco surface action that looks up the scheduled newsletters due for sending and
 * starts a background send service for each one that passes validation. Progress and validation
 * messages are appended to a per-instance string field. That string is returned as plain content
 * when the action ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Mvc;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Bll;
using NewsletterStudio.Services;
using Umbraco.Web.Mvc;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Controllers
{    
    [PluginController("NewsletterStudio")]
    public class ActionsController : SurfaceController
    {
        /// <summary>
        /// Collects every message for one request. Output appends to it and the action returns it.
        /// </summary>
        private string output = string.Empty;

        public ActionResult NewsletterCheckForScheduledSendOut()
        {
            var scheduledNewsletters = GlobalFactory.Current.NewsletterRepository.GetScheduledThatShouldBeSent();
            var total = scheduledNewsletters.Count();
            // Counts from 1, so messages read, for example, "2 of 3".
            int i = 1;

            if (scheduledNewsletters.Any())
            {
                foreach(var n in scheduledNewsletters)
                {
                    Output(string.Format("---- Starts sending {0} of {1}  ----", i, total));

                    var validationErrors = new List<string>();
                    var smtpHelper = new SmtpHelper();
                    // Is given the same list as ValidForSending, so any connection errors it adds
                    // are reported together with newsletter errors.
                    smtpHelper.TestAllConfiguredConnections(ref validationErrors);

                    if (n.ValidForSending(ref validationErrors))
                    {
                        //Make sure we do not start the same newsletter twice                        
                        //Check if it exists in our List of NLSendOutService and make sure it's not running
                            if (!SendNewsLetterServiceFactory.HasServiceFor(n.Id))
                            {
                                //begins a new thread that sends the newsletter
                                SendNewsLetterServiceFactory.GetService(n.Id).Start();
                            }
                            // Written even when a service for this newsletter already existed and
                            // nothing new was started.
                            umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.ScheduledTask, 0, string.Format("NewsletterStudio: ScheduledTask. Started thread to send newsletter \"{0}\" (id {1})", n.Name, n.Id));
                    }
                    else
                    {
                        string sbMessage = "";

                        // Errors are joined with no separator between them.
                        foreach (string s in validationErrors){
                            sbMessage += s;
                        }

                        Output("Could not start due to validation errors in message: " + sbMessage);

                        umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Error, 0, string.Format("NewsletterStudio: ScheduledTask sending could not complete due to validation errors for newsletter \"{0}\". Validation error: {1}", n.Name, sbMessage));
					}

					// Advances for rejected newsletters too, so numbering follows position in the
					// list.
					i++;
				}
			}
			else
			{
				Output("Nothing to send, ScheduledThatShouldBeSent returned 0 items");
			}

			// Returns the collected messages, including the nothing-to-send case.
			return Content(output);
		}

		public void Output(string s)
		{
			 // Appends without a line break, so messages run together.
			 output += s;
		}
	}
}
