namespace NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions
{
    /// <summary>
    /// One column of an index and its sort order.
    /// </summary>
    public class IndexColumnDefinition
    {
        public string Name { get; set; }
        public Direction Direction { get; set; }
    }
}
