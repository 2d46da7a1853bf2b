/*
 * Subscription provider that treats Umbraco member groups as lists and members as subscribers. It
 * uses the member group and member services taken from the current UmbracoContext when
 * constructed. A list item's value is the group name, which GetSubscribersForSendOut passes
 * straight to GetMembersInRole. An optional boolean newsletter property on the member decides
 * inclusion, and unsubscribing sets it to false. Members without that property are included and
 * cannot be unsubscribed here. Editing is not offered, so GetEditUrl returns an empty string.
 */
using NewsletterStudio.Bll.Providers.Model;
using Umbraco.Core.Models;
using Umbraco.Core.Models.EntityBase;
using Umbraco.Core.Models.Membership;
using Umbraco.Core.Services;
using Umbraco.Web;

namespace NewsletterStudio.Bll.Providers
{
    using System.Collections.Generic;

    using ListItem = NewsletterStudio.Bll.Providers.Model.ListItem;

    public class UmbracoNewSubscriptionProvider : SubscriptionProviderBase
    {
        private IMemberGroupService _memberGroupService;
        private IMemberService _memberService;

        public override string UniqueName
        {
            get
            {
                return "UmbracoNewSubscriptionProvider";
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Umbraco members";
            }
        }

        /// <summary>
        /// UmbracoContext.Current must be available when the provider is constructed.
        /// </summary>
        public UmbracoNewSubscriptionProvider()
        {
            _memberGroupService = UmbracoContext.Current.Application.Services.MemberGroupService;
            _memberService = UmbracoContext.Current.Application.Services.MemberService;
        }

        public override IEnumerable<ListItem> GetListItems()
        {
            List<ListItem> returnList = new List<ListItem>();

            IEnumerable<IMemberGroup> memberGroups = this._memberGroupService.GetAll();

            foreach (IMemberGroup memberGroup in memberGroups)
            {
                // The name serves as both text and value because GetSubscribersForSendOut looks
                // the group up by name.
                ListItem item = new ListItem 
                    {
                        Text = memberGroup.Name, 
                        Value = memberGroup.Name
                    };

                returnList.Add(item);
            }
            return returnList;
        }

        public override List<Receiver> GetSubscribersForSendOut(string listItemValue, SendOutParams parameters)
        {
            //Get additional properties if applicable
            bool sendProperties = ConfigManager.NewsletterStudio.ActivateCustomDataCollection;

            List<Receiver> returnList = new List<Receiver>();

            // Get all members within the member group with the specified name
            IEnumerable<IMember> membersInGroup = this._memberService.GetMembersInRole(listItemValue);

            foreach (IMember member in membersInGroup)
            {
                // We cannot access hidden values so we need to check if the member HasNewsletter
                if (this.ShouldHaveNewsletter(member))
                {
                    //kilck out if no email is set
                    if (string.IsNullOrEmpty(member.Email) || string.IsNullOrEmpty(member.Name)) continue;

                    Receiver item = new Receiver
                                        {
                                            Fullname = member.Name,
                                            Email = member.Email,
                                            DataProviderKey = member.Id.ToString(),
                                        };
                    if (sendProperties)
                    {
                        var data = new Dictionary<string, object>();

                        // Fixed keys go in first, with the username stored under three aliases. A
                        // member property whose alias matches one of these keys, such as email, is
                        // skipped by the ContainsKey check; otherwise Add would throw on the
                        // duplicate key.
                        data.Add("email", member.Email);
                        data.Add("username", member.Username);
                        data.Add("loginname", member.Username);
                        data.Add("login", member.Username);
                        data.Add("name", member.Name);

                        foreach (var prop in member.PropertyTypes)
                        {
                            if (!data.ContainsKey(prop.Alias))
                                data.Add(prop.Alias, member.GetValue(prop.Alias));
                        }

                        item.Data = data;
                    }

                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// A null member is excluded. A missing newsletter property means included; otherwise the
        /// stored boolean decides.
        /// </summary>
        private bool ShouldHaveNewsletter(IMember member)
        {
            if (member == null)
            {
                return false;
            }

            if (!member.HasProperty("newsletter"))
            {
                return true;
            }

            return member.GetValue<bool>("newsletter");
        }

        public override bool Unsubscribe(string email)
        {
            // Only the member returned by GetByEmail is changed. False means there is no such
            // member or it lacks the newsletter property.
            var member = this._memberService.GetByEmail(email);
            if (member != null && member.HasProperty("newsletter"))
            {
                member.SetValue("newsletter", false);
                // The second argument tells the member service to raise its save events.
                this._memberService.Save(member, true);
                return true;
            }

            return false;
        }

        public override bool Unsubscribe(string email, string listItemId)
        {
            // The list id is ignored. The flag applies to the whole member, so unsubscribing from
            // one group drops the member from the send-outs of every group.
            return Unsubscribe(email);
        }

        public override bool CanEditSubsciber
        {
            get { return false; }
        }

        public override string GetEditUrl(string subscriptionId, string email)
        {
            return "";
        }

    }
}
