/*
 * String constants naming the textbox, rich text editor and dropdown property data types.
 */
namespace NewsletterStudio.Umbraco.Properties
{
    public static class UmbracoDataTypes
    {
        public const string Textbox = "textbox";
        public const string RichTextEditor = "rte";
        public const string DropDown = "dropdown";
    }
}
