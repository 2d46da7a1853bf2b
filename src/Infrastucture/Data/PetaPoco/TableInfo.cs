namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    /// <summary>
    /// The table a type maps to, as an IMapper fills it in.
    /// </summary>
    public class TableInfo
    {
        public string TableName { get; set; }
        public string PrimaryKey { get; set; }
    }
}
