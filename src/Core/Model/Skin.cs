/*
 * Skin record; a newsletter refers to a skin through its Alias, stored in SkinAlias.
 */
namespace NewsletterStudio.Core.Model
{
    public class Skin
    {
        public int Id { get; set; }
        public string Alias { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
