namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    /// <summary>
    /// The table a type maps to, as IMapper names it.
    /// </summary>
    public class TableInfo
    {
    }
}
