namespace NewsletterStudio.Bll.Providers.Model
{
    /// <summary>
    /// One subscription list that a provider offers.
    /// </summary>
    public class ListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
