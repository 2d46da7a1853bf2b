/*
 * Splits and rebuilds a subscription alias made of a provider name, an underscore and a provider
 * data key.
 */
using System;

namespace NewsletterStudio.Bll.Providers
{
    public class SubscriptionAlias
    {

        public SubscriptionAlias()
        {
            
        }

        #region Constructors

        public SubscriptionAlias(string subscriptionAlias)
        {
            LoadFromString(subscriptionAlias);
        }

        #endregion

        #region ParseFromString

        public void LoadFromString(string subscriptionAlias)
        {
            //it should be in the format of
            //subsciptionproviderProviderName_GuidOrIdPointerToSubscriptionList
            //Ex: NewsletterStudioSubscriptionProvider_1
            ProviderName = subscriptionAlias.Substring(0, subscriptionAlias.IndexOf("_"  ));
            // Splits at the first underscore, so a_b_c gives provider a and key b_c. With no
            // underscore, IndexOf returns -1 and Substring throws.
            ProviderDataKey = subscriptionAlias.Substring(ProviderName.Length + 1);
        }

        #endregion
        public override string ToString()
        {
            return ProviderName + "_" + ProviderDataKey;
        }

        public string ProviderName { get; set; }
        public string ProviderDataKey { get; set; }
    }
}
