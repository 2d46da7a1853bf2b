/*
 * Template record holding an alias, a display name, content text and a URL.
 */
namespace NewsletterStudio.Core.Model
{
    public class Template
    {
        public int Id { get; set; }
        public string Alias { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Url { get; set; }
    }
}
