/*
 * Looks up Umbraco member data through the older member API and the ASP.NET role provider.
 */
using System.Web.Security;
using umbraco.cms.businesslogic.member;

namespace NewsletterStudio.Bll
{
    public class UmbracoMemberFacade
    {
        public UmbracoMemberFacade()
        {

        }

        public string GetMemberGroupNameById(int memberGroupId)
        {
            // Walks every role and loads each group by name until the id matches, so the cost
            // grows with the number of groups. An unknown id returns an empty string.
            foreach (string role in Roles.GetAllRoles())
            {
                if (MemberGroup.GetByName(role).Id == memberGroupId)
                {
                    return role;
                }
            }

            return string.Empty;
        }

        public Member GetMemberByEmail(string email)
        {
            return Member.GetMemberFromEmail(email);
        }


    }
}
