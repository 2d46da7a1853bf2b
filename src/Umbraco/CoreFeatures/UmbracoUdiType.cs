/*
 * Kinds of Umbraco entity a UDI can refer to, including an Unknown member.
 */
using Umbraco.Core.Models;

namespace NewsletterStudio.Umbraco.CoreFeatures
{
    public enum UmbracoUdiType
    {
        Media,
        Document,
        Unknown,
        Member,
    }
}
