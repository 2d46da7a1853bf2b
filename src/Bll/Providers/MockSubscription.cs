/*
 * A demonstration subscription provider that returns fixed data instead of reading any store. It
 * offers a single list item, a hard-coded set of receivers for a send-out, and an edit link built
 * from the e-mail and subscription id. Its unsubscribe calls report success without changing
 * anything.
 */
using NewsletterStudio.Bll.Providers.Model;
using System.Collections.Generic;

namespace NewsletterStudio.Bll.Providers
{
    public class MockSubscription : SubscriptionProviderBase
    {
        public override string UniqueName
        {
            get { return "MyDemoProvider"; }
        }

        public override string DisplayName
        {
            get { return "Demo Provider"; }
        }

        /// <summary>
        /// Ignores listItemValue. It returns receivers with DataProviderKey 1, 2 and 3, but leaves
        /// out the first one when the newsletter name is exactly "Test" (case-sensitive).
        /// parameters and its Newsletter must be non-null or the name check throws.
        /// </summary>
        public override List<Receiver> GetSubscribersForSendOut(string listItemValue, SendOutParams parameters)
        {
            var returnList = new List<Receiver>();
            if (parameters.Newsletter.Name != "Test") returnList.Add(new Receiver
                                                                         {
                                                                             Fullname = "Erik Lind",
                                                                             Email = "erik@newsletter-demo.example",
                                                                             DataProviderKey = "1"
                                                                         });
            returnList.Add(new Receiver
                               {
                                   Fullname = "Nils Berg",
                                   Email = "nils@newsletter-demo.example",
                                   DataProviderKey = "2"
                               });
            returnList.Add(new Receiver
                               {
                                   Fullname = "Olof Holm",
                                   Email = "olof@newsletter-demo.example",
                                   DataProviderKey = "3"
                               });
            return returnList;

        }

        public override IEnumerable<ListItem> GetListItems()
        {
            // The only list offered has value 0.
            return new List<ListItem>
                       {
                           new ListItem {Text = "Demo-providern", Value = "0"} 
                       };
        }

        /// <summary>
        /// Example: e-mail x and id 7 give /x/7; neither part is encoded.
        /// </summary>
        public override string GetEditUrl(string subscriptionId, string email)
        {
            //Breaks default loading of edition functionality
            return "/" + email + "/" + subscriptionId;
        }

        /// <summary>
        /// Both overloads report success, so callers treat every unsubscribe as handled even though
        /// nothing is recorded.
        /// </summary>
        public override bool Unsubscribe(string email)
        {
            return true;
        }

        public override bool Unsubscribe(string email, string listItemId)
        {
            return true;
        }

        /// <summary>
        /// True, so callers will use the raw link from GetEditUrl.
        /// </summary>
        public override bool CanEditSubsciber
        {
            get { return true; }
        }
    }
}
