using System;

namespace NewsletterStudio.Umbraco.CoreFeatures
{
    public class UmbracoUdi
    {
        public Guid GuidId { get; set; }

        public UmbracoUdiType UdiType { get; set; }

        public static UmbracoUdi Parse(string udi)
        {
            var uri = new Uri(udi);

            var umbracoUdi = new UmbracoUdi();
            // The path minus its leading slash must be a guid, or the Guid constructor throws; a
            // malformed string throws in the Uri constructor.
            umbracoUdi.GuidId = new Guid(uri.AbsolutePath.TrimStart('/'));
            umbracoUdi.UdiType = ParserUdiType(uri.Host);

            return umbracoUdi;
        }

        private static UmbracoUdiType ParserUdiType(string udiType)
        {
            // Case-insensitive; any host other than the three known types maps to Unknown.
            switch (udiType.ToLower())
            {
                case "document":
                    return UmbracoUdiType.Document;
                case "media":
                    return UmbracoUdiType.Media;
                case "member":
                    return UmbracoUdiType.Member;
                default:
                    return UmbracoUdiType.Unknown;
            }
        }
    }
}
